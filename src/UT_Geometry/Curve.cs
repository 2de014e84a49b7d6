/*
 * Describes a polyline as a line-strip mesh. The static Create copies the points, indexes them in
 * order and tints them from red toward blue, and the instance Create builds the Unity Mesh from
 * those lists.
 */
using System.Collections.Generic; 
using UnityEngine; 
using uLua;

namespace UT_Geometry
{
    // 曲线
    public class Curve : IMesh
    {
        List<Vector3> m_VertexList                  = new List<Vector3>();        // 顶点列表
        List<Color> m_ColorList                     = new List<Color>();          // 颜色列表
        private int[] m_Indices                     = null;                       // 顶点索引

        private Curve() { }

        [NoToLua]
        public static Curve Create(params Vector3[] vertices)
        {
            var vertexCount = vertices.Length;

            // An empty point list gives null rather than an empty curve.
            if (vertexCount == 0) return null;

            var curve = new Curve();

            curve.m_VertexList.AddRange(vertices);

            curve.m_Indices = new int[vertexCount];

            for (int i = 0; i < vertexCount; ++i) {

                curve.m_Indices[i] = i;

                // The fraction runs from 0 up to (n-1)/n: with 4 points the tints sit at 0, 0.25,
                // 0.5 and 0.75, so the last point never reaches pure blue.
                float frac = i * 1.0f / vertexCount;

                // Calc vertice color
                curve.m_ColorList.Add(Color.Lerp(Color.red, Color.blue, frac));
            }
            return curve;
        }

        public static Curve Create(List<Vector3> vlist)
        {
            return Create(vlist.ToArray());
        }

        public Mesh Create(GameObject gameObject)
        {
            var mesh = new Mesh();
            mesh.SetVertices(m_VertexList);

            // 顶点着色
            mesh.SetColors(m_ColorList);

            // 顶点索引
            mesh.SetIndices(m_Indices, MeshTopology.LineStrip, 0);

            return mesh;
        }

        public void Update(GameObject gameObject, ref Mesh mesh)
        {
        }

        /// <summary>
        /// Clears the mesh and nulls the caller's reference so it is not reused.
        /// </summary>
        public void Destroy(GameObject gameObject, ref Mesh mesh)
        {
            if (mesh != null) {
                mesh.Clear();
                mesh = null;
            }
        }
    }
}
