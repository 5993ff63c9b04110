// Stands in for the LODSwitcher component: holds the four level-of-detail meshes a player wears; nothing is switched.
using UnityEngine;

public class LODSwitcher : MonoBehaviour
{
    public Mesh[] lodMeshes = new Mesh[4];
}
