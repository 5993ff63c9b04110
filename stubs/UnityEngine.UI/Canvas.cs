// Stand-in for Unity's UnityEngine.Canvas: only `enabled` (from Behaviour) is used; nothing is drawn.
namespace UnityEngine
{
    public class Canvas : Behaviour { }
}
