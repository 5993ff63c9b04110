// Stands in for Particle Playground's PlaygroundParticlesC: the pass and selection effects, kept as plain state
// (emit flag, source transform); no particles.
using UnityEngine;

namespace ParticlePlayground
{
    public class PlaygroundParticlesC
    {
        Transform source;
        public bool emit;

        // The effects are created with `new` in PlayerControls_2m, so the source gets an object of its own when none is set.
        public Transform sourceTransform
        {
            get { if (source == null) source = new GameObject("~PlaygroundSource").transform; return source; }
            set { source = value; }
        }

        public bool IsReady() { return true; }
    }
}
