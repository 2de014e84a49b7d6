/*
 * Wraps a new child GameObject that has a MeshFilter and MeshRenderer, and lets one IMesh at a
 * time supply its mesh. Swapping or detaching hands the previous mesh back to its own IMesh to
 * destroy.
 */
using UnityEngine; 
using uLua;
using UT_Utility;

namespace UT_Geometry
{
    public class Geometry
    {
        public GameObject gameObject            = null;             // 获取自定义mesh对象
        private IMesh m_iMesh                   = null;
        private Mesh m_mesh                     = null;
        private MeshFilter m_meshFilter         = null;

        private Geometry() { }

        public static Geometry Create(GameObject goParent, string strName)
        {
            var obj = new Geometry();

            // 游戏对象
            obj.gameObject = Helper.CreateGameObject(goParent, strName);

            // 网格
            obj.m_meshFilter = obj.gameObject.AddComponent<MeshFilter>();

            // 网格渲染
            obj.gameObject.AddComponent<MeshRenderer>();

            return obj;
        }

        // 添加新的Mesh对象, 返回就绑定的对象
        public IMesh AttachMesh(IMesh iTarget)
        {
            // Returns null with nothing changed when there is no game object.
            if (this.gameObject == null) return null;

            var iOldMesh = m_iMesh;
     
            // The old provider destroys its mesh before the new one builds, so m_mesh belongs to
            // the current provider.
            if (m_iMesh != null) {
                m_iMesh.Destroy(gameObject, ref m_mesh);
            }

            this.m_iMesh = iTarget;

            if (m_iMesh != null) {
                m_meshFilter.mesh = m_mesh = m_iMesh.Create(gameObject);
            }
            else {
                m_meshFilter.mesh = m_mesh = null;
            }

            // Returns the provider that was replaced, or null if there was none.
            return iOldMesh;
        }

        // 脱离绑定对象
        public IMesh DetachMesh()
        {
            return AttachMesh(null);
        }       

        // 销毁
        public void Destroy()
        {            
            // Detaching first lets the current IMesh release its mesh before the object goes.
            DetachMesh();

            Helper.DestroyGameObject(ref gameObject);
        }
    }
}
