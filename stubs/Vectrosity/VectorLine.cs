// Stands in for Vectrosity's VectorLine: the line-of-scrimmage, first-down and route lines, kept as plain state
// (flags) with a GameObject of their own; nothing is drawn.
using System.Collections.Generic;
using UnityEngine;

namespace Vectrosity
{
    public enum EndCap { Back }
    public enum LineType { Continuous }
    public enum Joins { Weld }

    public class VectorLine
    {
        public GameObject vectorObject;
        public bool active = true, isAutoDrawing, continuousTexture;
        public int depth;
        public string endCap;
        public float maxWeldDistance;

        public VectorLine(string name, Vector3[] points, Color color, Material material, float width, LineType lineType)
            : this(name, points, material, width, lineType, Joins.Weld) { }

        /// <summary>
        /// Only the GameObject is made; the points, colour, material, width and joins are dropped,
        /// whereas Vectrosity keeps them to build and draw the line.
        /// </summary>
        public VectorLine(string name, Vector3[] points, Material material, float width, LineType lineType, Joins joins)
        {
            vectorObject = new GameObject(name);
        }

        public static void SetEndCap(string name, EndCap capType, Material material, float offset, Texture2D[] textures) { }

        public static void SetCamera(Camera camera, bool useOrthoCamera) { }

        public void Resize(Vector3[] points) { }

        public void Draw3DAuto() { isAutoDrawing = true; }

        public void StopDrawing3DAuto() { isAutoDrawing = false; }

        public static void Destroy(List<VectorLine> lines)
        {
            foreach (VectorLine line in lines) Object.Destroy(line.vectorObject);
        }
    }
}
