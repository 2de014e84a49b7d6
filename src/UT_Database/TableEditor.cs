/*
 * Base for editors of one table type T. CreateEditor builds a subclass E, binds the adapter, loads
 * all rows of T into DataList through OnCreate, and stores the editor as the static Instance.
 * Render and DispathWindowEvent forward to that instance. The mouse checks read Unity Input state
 * for the current frame, so a press is seen once per dispatch in that frame. Subclasses fill in
 * the virtual hooks and set m_findData so that GetData and SelectData can find rows.
 */
using System; 
using System.Collections.Generic; 
using UnityEngine; 
using UT_Config;
using CyneTra;
using UT_Utility; 

namespace UT_Database
{
    // 表编辑器
    public class TableEditor<T> where T : Table
    {        
        /// <summary>
        /// Static per closed type TableEditor&lt;T&gt;, so all editor subclasses for the same T
        /// share one slot. The last one created replaces the previous one without its OnDestroy
        /// running.
        /// </summary>
        protected static TableEditor<T> m_instance = null;
        protected IAdapter m_dbAdapter          = null;
        protected bool m_isCreate               = false;
        protected List<T> m_dataList            = null;
        protected T m_editData                  = null;

        protected delegate T FindDataPredicate(params object[] keys);
        protected FindDataPredicate m_findData  = null;

        public static TableEditor<T> Instance { get { return m_instance; } }
        public List<T> DataList { get { return m_dataList; } }
        public T EditData { get { return m_editData; } }

        public static E CreateEditor<E>(IAdapter dbAdapter) where E : TableEditor<T>, new()
        {
            // A null adapter gives null and leaves the current Instance in place.
            if (dbAdapter == null) return null;

            var editor = Activator.CreateInstance<E>();
            editor.m_dbAdapter = dbAdapter;  
            // OnCreate runs before m_isCreate is set, so GetData called from inside OnCreate
            // returns null.
            editor.OnCreate();
            editor.m_isCreate = true;            

            m_instance = editor;
            return editor;
        }

        public static void DestroyEditor<E>()  where E : TableEditor<T>, new()
        {
            if (m_instance != null) {
                m_instance.OnDestroy();              
                m_instance = null;                  
            }
        }

        protected virtual void OnCreate()
        {
            m_dbAdapter.Open();
            m_dataList = Table.GetTables<T>(m_dbAdapter);
            m_dbAdapter.Close();

            // Assigning with = first drops any earlier handlers; the three checks then run in this
            // order on each dispatch.
            windowEvent = LButtonClick;
            windowEvent += LButtonDown;
            windowEvent += RButtonClick;
        }

        protected virtual void OnDestroy()
        {
            m_dbAdapter = null;
            m_isCreate = false;
            m_dataList.Clear();

            windowEvent = null;
        }

        private Action windowEvent;         // 响应事件

        public void SelectData(params object[] keys)
        {
            // GetData may return null and OnSelectData is still called, so overrides must handle a
            // null EditData.
            m_editData = GetData(keys);
            OnSelectData();
        }

        protected virtual void OnSelectData()
        {

        }

        public virtual bool AddData(params object[] args)
        {           
            return false;
        }

        public virtual bool LoadData(T table)
        {            
            return false;
        }

        public bool DeleteData(T table)
        {
            // The row is removed from DataList whenever the adapter opens, whatever count Delete
            // returns.
            if (m_dbAdapter.Open()) {
                table.Delete();
                m_dataList.Remove(table);

                m_dbAdapter.Close();
                return true;
            }
            return false;
        }

        public T GetData(params object[] keys)
        {
            if (m_isCreate && m_findData != null) {
                return m_findData(keys);
            }
            return null;
        }

        public static void Render()
        {
            if (m_instance != null) {
                m_instance.OnRender();
            }
        }

        protected void DrawLine(float x1, float y1, float z1, float x2, float y2, float z2)
        {
            // Emits two vertices; these take effect only between GL.Begin and GL.End, e.g. as one
            // segment in line mode.
            GL.Vertex3(x1, y1, z1);
            GL.Vertex3(x2, y2, z2);
        }

        protected void DrawPane(float x, float y, float z, float width, float height)
        {
            // The pane lies flat at height y with (x, z) as one corner, not the centre. For
            // example, x=2, z=3, width=4, height=1 gives (2,y,3), (2,y,4), (6,y,4), (6,y,3), four
            // vertices suited to quad drawing between GL.Begin and GL.End.
            var cX1 = 0 * width;
            var cX2 = 1 * width;
            var cZ1 = 0 * height;
            var cZ2 = 1 * height;

            GL.Vertex3(x + cX1, y, z + cZ1);
            GL.Vertex3(x + cX1, y, z + cZ2);
            GL.Vertex3(x + cX2, y, z + cZ2);
            GL.Vertex3(x + cX2, y, z + cZ1);
        }

        protected void GetBoundary(int x, int z, int width, int height, int maxWidth, int maxHeight, out int minX, out int maxX, out int minZ, out int maxZ)
        {
            // Half sizes use a right shift, so odd sizes round down. For example, x=1, width=5,
            // maxWidth=10 gives hWidth=2, minX=-1 clamped to 0, and maxX=3; results are clamped
            // into 0..maxWidth-1 and 0..maxHeight-1.
            var hWidth = width >> 1;
            var hHeight = height >> 1;

            minX = Mathf.Clamp(x - hWidth, 0, maxWidth - 1);
            maxX = Mathf.Clamp(x + hWidth, 0, maxWidth - 1);

            minZ = Mathf.Clamp(z - hHeight, 0, maxHeight - 1);
            maxZ = Mathf.Clamp(z + hHeight, 0, maxHeight - 1);
        }

        protected virtual void OnRender()
        {
        }

        public static void DispathWindowEvent()
        {
            if (m_instance != null && m_instance.windowEvent != null) {
                m_instance.windowEvent();
            }
        }

        private void LButtonDown()
        {
            // GetMouseButton is true on every frame the left button is held, so this fires
            // repeatedly, unlike LButtonClick, which fires on the press frame only.
            if (Input.GetMouseButton(0)) {
                OnLButtonDown();
            }
        }

        protected virtual void OnLButtonDown()
        {

        }

        private void LButtonClick()
        {
            if (Input.GetMouseButtonDown(0)) {
                OnLButtonClick();
            }
        }

        protected virtual void OnLButtonClick()
        {
        }

        private void RButtonClick()
        {
            // Button 1 is the right mouse button.
            if (Input.GetMouseButtonDown(1)) {
                OnRButtonClick();
            }
        }

        protected virtual void OnRButtonClick()
        {
        }
    }
}
