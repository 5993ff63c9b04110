// Stands in for Final IK (RootMotion.FinalIK): LookAtIK, LimbIK and RotationLimitSpline as plain state. The solvers
// keep their weight and target; Update only raises OnPostUpdate (no IK is solved).
using System;
using UnityEngine;

namespace RootMotion.FinalIK
{
    public class IKSolver
    {
        public float IKPositionWeight;
        public Transform target;
        public Action OnPostUpdate;

        public void Update() { OnPostUpdate?.Invoke(); }
    }

    public class IK : MonoBehaviour
    {
        public IKSolver solver = new IKSolver();

        public void Disable() { enabled = false; } // the owner updates the solver itself
    }

    public class LookAtIK : IK { }

    public class LimbIK : IK { }

    public class RotationLimitSpline : MonoBehaviour
    {
        public void Disable() { enabled = false; }

        public void Apply() { }
    }
}
