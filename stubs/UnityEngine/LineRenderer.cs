// Stand-in for Unity's LineRenderer: draws nothing; keeps the line's points.
using System.Collections.Generic;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        readonly List<Vector3> points = new List<Vector3> { Vector3.zero, Vector3.zero };

        public void SetPosition(int index, Vector3 position) { points[index] = position; }
    }
}
