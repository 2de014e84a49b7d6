/*
 * Builds a flat rectangle mesh of the given width and height as two triangles.
 */
using System.Collections.Generic; 
using UnityEngine;

namespace UT_Geometry
{
    // 矩形平面
    public class Rectangle : IMesh
    {
        private float m_fWidth    = 0f;
        private float m_fHeight   = 0f;

        public Rectangle(float fWidth, float fHeight)
        {
            this.m_fWidth = fWidth;
            this.m_fHeight = fHeight;            
        }

        public Mesh Create(GameObject gameObject)
        {
            var mesh = new Mesh();

            // 顶点坐标
            var vertices = new List<Vector3>();
            // Centred on the origin in the XZ plane at y=0, with width along X and height along Z;
            // e.g. 2 by 4 gives corners from (-1,0,-2) to (1,0,2).
            vertices.Add(new Vector3(-m_fWidth * 0.5f, 0, -m_fHeight * 0.5f));
            vertices.Add(new Vector3(m_fWidth * 0.5f, 0, -m_fHeight * 0.5f));
            vertices.Add(new Vector3(m_fWidth * 0.5f, 0, m_fHeight * 0.5f));
            vertices.Add(new Vector3(-m_fWidth * 0.5f, 0, m_fHeight * 0.5f));
            mesh.SetVertices(vertices);

            // Triangles 0-2-1 and 0-3-2 run clockwise seen from +Y, so Unity shows the face from
            // above.
            int[] indices = new int[] { 0, 2, 1, 0, 3, 2 };

            // 顶点索引
            mesh.SetIndices(indices, MeshTopology.Triangles, 0);

            return mesh;
        }

        public void Update(GameObject gameObject, ref Mesh mesh)
        {

        }

        public void Destroy(GameObject gameObject, ref Mesh mesh)
        {
            // Clears the mesh and nulls the caller's reference.
            mesh.Clear();
            mesh = null;
        }
    }
}
