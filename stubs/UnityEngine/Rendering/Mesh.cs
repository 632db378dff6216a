// Stand-in for UnityEngine.Mesh (Unity engine): the vertex data as plain arrays, returned and stored as
// copies (as Unity does), so a mesh round-trips exactly what was set; normals and bounds are really computed.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Mesh : Object
    {
        Vector3[] m_Vertices = new Vector3[0];
        Vector3[] m_Normals = new Vector3[0];
        Vector2[] m_Uv = new Vector2[0];
        Color[] m_Colors = new Color[0];
        int[] m_Triangles = new int[0];
        Bounds m_Bounds;

        public Mesh() { }

        public Vector3[] vertices { get { return Copy(m_Vertices); } set { m_Vertices = Copy(value); } }


        public Vector3[] normals { get { return Copy(m_Normals); } set { m_Normals = Copy(value); } }

        public Vector2[] uv { get { return Copy(m_Uv); } set { m_Uv = Copy(value); } }

        public Color[] colors { get { return Copy(m_Colors); } set { m_Colors = Copy(value); } }

        // Setting the triangles recomputes the bounds.
        public int[] triangles
        {
            get { return Copy(m_Triangles); }
            set { m_Triangles = Copy(value); RecalculateBounds(); }
        }

        public Bounds bounds { get { return m_Bounds; } set { m_Bounds = value; } }

        public void SetVertices(List<Vector3> inVertices) { m_Vertices = inVertices == null ? new Vector3[0] : inVertices.ToArray(); }

        // Each vertex gets the normalized sum of the area-weighted normals of the triangles that use it.
        public void RecalculateNormals()
        {
            var normals = new Vector3[m_Vertices.Length];
            for (int i = 0; i + 2 < m_Triangles.Length; i += 3)
            {
                int a = m_Triangles[i], b = m_Triangles[i + 1], c = m_Triangles[i + 2];
                if (a >= normals.Length || b >= normals.Length || c >= normals.Length) continue;
                var face = Vector3.Cross(m_Vertices[b] - m_Vertices[a], m_Vertices[c] - m_Vertices[a]);
                normals[a] += face;
                normals[b] += face;
                normals[c] += face;
            }
            for (int i = 0; i < normals.Length; i++) normals[i] = normals[i].normalized;
            m_Normals = normals;
        }

        // The stand-in keeps no tangents.
        public void RecalculateTangents() { }

        public void RecalculateBounds()
        {
            if (m_Vertices.Length == 0) { m_Bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_Vertices[0], max = m_Vertices[0];
            foreach (var v in m_Vertices)
            {
                min = new Vector3(Mathf.Min(min.x, v.x), Mathf.Min(min.y, v.y), Mathf.Min(min.z, v.z));
                max = new Vector3(System.Math.Max(max.x, v.x), System.Math.Max(max.y, v.y), System.Math.Max(max.z, v.z));
            }
            m_Bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        static T[] Copy<T>(T[] array) { return array == null ? new T[0] : (T[])array.Clone(); }
    }
}
