// Stand-in for UnityEngine.LineRenderer (headless engine stub: holds the line's points and width, draws nothing).
using System;

namespace UnityEngine
{
    public class LineRenderer : Renderer
    {
        Vector3[] points = { Vector3.zero, new Vector3(0f, 0f, 1f) };

        public float widthMultiplier = 1f;

        public int positionCount
        {
            get { return points.Length; }
            set { Array.Resize(ref points, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.SetPosition index out of bounds!"); return; }
            points[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= points.Length) { Debug.LogError("LineRenderer.GetPosition index out of bounds!"); return Vector3.zero; }
            return points[index];
        }

        /// <summary>Sets the first positionCount points (fewer when the array is shorter), as Unity does.</summary>
        public void SetPositions(Vector3[] positions)
        {
            Array.Copy(positions, points, Math.Min(positions.Length, points.Length));
        }
    }
}
