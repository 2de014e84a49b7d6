/*
 * Declares a mesh lifecycle for a GameObject, where update and destroy take the Mesh by ref.
 */
using UnityEngine;

namespace UT_Geometry
{
    public interface IMesh
    {
        Mesh Create(GameObject gameObject);
        void Update(GameObject gameObject, ref Mesh mesh);
        void Destroy(GameObject gameObject, ref Mesh mesh);
    }
}
