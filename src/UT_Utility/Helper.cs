/*
 * Gathers static helpers for a Unity project: file-system copying and cleaning, a cached wrapper
 * around Resources loading, enum and field reflection, type lookup by name, scene-hierarchy search
 * and creation, raycast height sampling, event-trigger wiring, numeric integration and bit
 * packing. Most methods work only on their arguments. The one static mutable state is the
 * m_mpPrefix dictionary: Load fills it, Find reads it and Unload is the method that removes
 * entries from it. The hierarchy helpers build on each other: the three Create methods parent
 * through MakeParent, and FindGameObjectByPath and DestroyChildren work from the array GetChildren
 * builds with GetChild. ArctoU relies on RomBerg to measure partial integrals while bisecting.
 */
using System;
using System.IO;
using System.Reflection;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace UT_Utility
{
    public class Helper
    {
        /// <summary>
        /// 拷贝文件夹
        /// </summary>
        /// <param name="strSource"></param>
        /// <param name="strTarget"></param>
        public static void CopyFolder(string srcFolder, string dstFolder, params string[] excludeFolders)
        {
            // Destination paths are built by plain concatenation, so dstFolder must end with '/'.
            // CopyFolder("A/", "B/", "Temp") copies A/x.txt to B/x.txt and A/Sub to B/Sub/, and
            // the recursive call supplies the trailing slash itself.
            if (!Directory.Exists(dstFolder))
            {
                Directory.CreateDirectory(dstFolder);
            }

            string[] srcFolderNames = Directory.GetDirectories(srcFolder);
            foreach (string srcFolderName in srcFolderNames)
            {
                string folder = srcFolderName.Replace('\\', '/');
                string strFolder = folder.Substring(folder.LastIndexOf('/') + 1);

                // The flag stays true unless the folder's bare name equals an exclude entry.
                // Matching is exact and by name only, so "Temp" skips a folder called Temp at any
                // depth, not just at the top.
                bool bExclude = true;
                foreach (string excludeFolder in excludeFolders)
                {
                    if (excludeFolder == strFolder)
                    {
                        bExclude = false;
                        break;
                    }
                }

                if (bExclude)
                {
                    // Subfolders are copied before the files of this level, and the excludeFolders
                    // list is passed down unchanged.
                    CopyFolder(folder + '/', dstFolder + strFolder + '/', excludeFolders);
                }
            }

            string[] strFileNames = Directory.GetFiles(srcFolder);
            foreach (string srcFileName in strFileNames)
            {
                string strFileName = srcFileName.Replace('\\', '/');
                string strFile = strFileName.Substring(strFileName.LastIndexOf('/') + 1);

                // File.Copy is called without the overwrite flag, so an existing destination file
                // makes it throw and stops the copy part way.
                File.Copy(strFileName, dstFolder + strFile);
            }
        }

        /// <summary>
        /// 清空文件夹
        /// </summary>
        /// <param name="folderPath"></param>
        public static void CleanFolder(string folderPath)
        {
            // Only the contents are removed; the folder itself stays, and a missing folder is left
            // alone without error.
            if (Directory.Exists(folderPath))
            {
                DirectoryInfo dirInfo = new DirectoryInfo(folderPath);
                FileSystemInfo[] fileInfos = dirInfo.GetFileSystemInfos();

                foreach (FileSystemInfo fileInfo in fileInfos)
                {
                    if (fileInfo is DirectoryInfo)
                    {
                        DirectoryInfo subDir = new DirectoryInfo(fileInfo.FullName);
                        // Delete(true) removes the subfolder together with everything under it.
                        subDir.Delete(true);
                    }
                    else
                    {
                        File.Delete(fileInfo.FullName);
                    }
                }
            }
        }

        /// <summary>
        /// 查找加载对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strPrefix"></param>
        /// <returns></returns>
        private static Dictionary<string, UnityEngine.Object> m_mpPrefix = new Dictionary<string, UnityEngine.Object>();
        /// <summary>
        /// Looks up only the cache filled by Load; it never loads anything itself.
        /// </summary>
        public static T Find<T>(string strPrefix) where T : UnityEngine.Object
        {
            UnityEngine.Object obj;
            if (m_mpPrefix.TryGetValue(strPrefix, out obj))
            {
                // The as cast gives null when the cached object is not a T, so a key stored as one
                // type reads as missing when asked for as another.
                return obj as T;
            }
            return null;
        }
        /// <summary>
        /// 动态创建预制体对象
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strPrefix"></param>
        /// <returns></returns>
        public static T Load<T>(string strPrefix) where T : UnityEngine.Object
        {
            // A cache hit returns at once. Otherwise Resources.Load is tried and only a non-null
            // result is cached, so a missing asset is looked up again on every call.
            T result = Find<T>(strPrefix);
            if (result == null)
            {
                result = Resources.Load<T>(strPrefix);
                if (result != null)
                {
                    // Reached only when Find returned null. A cached key stored under a
                    // different T also gives null here, and its entry is then replaced with
                    // the newly loaded asset.
                    m_mpPrefix[strPrefix] = result;
                }
            }
            return result;
        }
        public static void Unload<T>(string strPrefix) where T : UnityEngine.Object
        {
            // Nothing happens unless the key is cached as a T, so assets loaded outside Load are
            // never unloaded here.
            T result = Find<T>(strPrefix);
            if (result != null)
            {
                // The entry is removed before the asset is unloaded, so the cache never keeps a
                // released object.
                m_mpPrefix.Remove(strPrefix);
                Resources.UnloadAsset(result);
            }
        }

        /// <summary>
        /// 获取枚举所有名字
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static List<string> GetEnumNames<T>()
        {
            Type type = typeof(T);
            // Non-enum types give null rather than an empty list.
            if (!type.IsEnum)
            {
                return null;
            }

            List<string> enumList = new List<string>();
            // GetFields with no flags returns the public fields. For an enum these are its members
            // plus the instance value__ field that holds the underlying value.
            FieldInfo[] infos = type.GetFields();
            for (int i = 0, count = infos.Length; i < count; ++i)
            {
                FieldInfo info = infos[i];
                // value__ is marked special-name, and that is how it is skipped here and in both
                // GetEnumValue overloads.
                if (info.IsSpecialName)
                {
                    continue;
                }
                enumList.Add(info.Name);
            }

            return enumList;
        }
        /// <summary>
        /// 获取枚举公开数量
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <returns></returns>
        public static int GetEnumCount<T>()
        {
            int count = 0;

            Type type = typeof(T);
            if (type.IsEnum)
            {
                // Subtracts one for value__, so an enum with members A, B and C gives 3; non-enum
                // types give 0.
                count = type.GetFields().Length - 1;
            }

            return count;
        }
        /// <summary>
        /// 通过枚举名字获取枚举值
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static T GetEnumValue<T>(string strName)
        {
            // When no member matches, or T is not an enum, the result is default(T), the zero
            // value.
            T result = default(T);

            Type type = typeof(T);
            if (type.IsEnum)
            {
                FieldInfo[] infos = type.GetFields();

                foreach (FieldInfo info in infos)
                {
                    if (info.IsSpecialName)
                    {
                        continue;
                    }
                    // Names compare case-sensitively, and the loop does not stop on a match.
                    if (info.Name == strName)
                    {
                        // GetRawConstantValue returns the boxed underlying value, which is unboxed
                        // straight to T.
                        result = (T)info.GetRawConstantValue();
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// 通过枚举值获取枚举名字
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="nValue"></param>
        /// <returns></returns>
        public static T GetEnumValue<T>(int nValue)
        {
            // Runs the same search as the string overload but matches on the numeric value; no
            // match gives default(T).
            T result = default(T);

            Type type = typeof(T);
            if (type.IsEnum)
            {
                FieldInfo[] infos = type.GetFields();

                foreach (FieldInfo info in infos)
                {
                    if (info.IsSpecialName)
                    {
                        continue;
                    }
                    object outValue = info.GetRawConstantValue();
                    // The value is compared through its text form, so a member declared as 3
                    // prints "3" and parses back to 3, whatever its underlying integer type.
                    if (int.Parse(outValue.ToString()) == nValue)
                    {
                        result = (T)outValue;
                    }
                }
            }

            return result;
        }
        /// <summary>
        /// 获取字段值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="field"></param>
        /// <returns></returns>
        public static object GetFieldValue(object obj, string field, BindingFlags flags)
        {
            Type type = obj.GetType();

            // Returns null both when no field matches the given flags and when the field itself
            // holds null, so the two cases give the same result.
            FieldInfo info = type.GetField(field, flags);
            if (info == null)
            {
                return null;
            }

            return info.GetValue(obj);
        }
        /// <summary>
        /// 设置字段值
        /// </summary>
        /// <param name="obj"></param>
        /// <param name="field"></param>
        /// <param name="value"></param>
        public static void SetFiledValue(object obj, string field, object value, BindingFlags flags)
        {
            // A null value is ignored, and so is a field name not found with the given flags;
            // neither case reports anything.
            if (value != null)
            {
                Type type = obj.GetType();

                FieldInfo info = type.GetField(field, flags);
                if (info != null)
                {
                    info.SetValue(obj, value);
                }
            }
        }
        /// <summary>
        /// 遍历字典关键
        /// </summary>
        /// <typeparam name="K"></typeparam>
        /// <typeparam name="V"></typeparam>
        /// <param name="map"></param>
        /// <param name="action"></param>
        public static void RefreshMapKey<K, V>(Dictionary<K, V> map, Action<K> action)
        {
            Dictionary<K, V>.KeyCollection coll = map.Keys;
            int nCount = coll.Count;

            // The keys are copied to an array first, so action may add or remove dictionary
            // entries without breaking the loop. It still sees every key present at the start,
            // including keys it has already removed.
            K[] keys = new K[nCount];

            coll.CopyTo(keys, 0);

            for (int i = 0; i < nCount; ++i)
            {
                action(keys[i]);
            }
        }
        /// <summary>
        /// 遍历字典值
        /// </summary>
        /// <typeparam name="K"></typeparam>
        /// <typeparam name="V"></typeparam>
        /// <param name="map"></param>
        /// <param name="action"></param>
        public static void RefreshMapValue<K, V>(Dictionary<K, V> map, Action<V> action)
        {
            Dictionary<K, V>.ValueCollection coll = map.Values;
            int nCount = coll.Count;

            V[] values = new V[nCount];

            // Takes the same snapshot as RefreshMapKey, over the values instead of the keys.
            coll.CopyTo(values, 0);

            for (int i = 0; i < nCount; ++i)
            {
                action(values[i]);
            }
        }
        /// <summary>
        /// 通过类名字获取类型
        /// </summary>
        /// <param name="typeName"></param>
        /// <param name="spaces"></param>
        /// <returns></returns>
        public static Type GetType(string typeName, params string[] spaces)
        {
            // Four lookups are tried in order, and the first hit is returned: the plain name, an
            // assembly named after the text before the last dot, each referenced assembly with its
            // own name as prefix, and finally each given namespace.
            Type type = Type.GetType(typeName);
            if (type != null)
            {
                return type;
            }

            if (typeName.Contains("."))
            {
                // For "Game.Player" this loads an assembly called Game and asks it for
                // Game.Player. A load failure is swallowed and the search moves on.
                string assemblyName = typeName.Substring(0, typeName.LastIndexOf('.'));
                Assembly assembily = null;
                try
                {
                    assembily = Assembly.Load(assemblyName);
                }
                catch (Exception)
                {
                }
                if (assembily != null)
                {
                    type = assembily.GetType(typeName);
                    if (type != null)
                    {
                        return type;
                    }
                }
            }

            // Only assemblies that the executing assembly references are searched, each for
            // "<assembly name>.<typeName>". Unlike the load above, these loads are not wrapped in
            // a try.
            Assembly current = Assembly.GetExecutingAssembly();
            AssemblyName[] names = current.GetReferencedAssemblies();
            foreach (AssemblyName name in names)
            {
                Assembly assem = Assembly.Load(name);
                if (assem != null)
                {
                    type = assem.GetType(string.Format("{0}.{1}", name.Name, typeName));
                    if (type != null)
                    {
                        return type;
                    }
                }
            }

            foreach (string space in spaces)
            {
                string name = string.Format("{0}.{1}", space, typeName);
                // Type.GetType with a name that is not assembly-qualified searches only the
                // calling assembly and the core library, so namespaces that live in other
                // assemblies are not found at this stage.
                type = Type.GetType(name);
                if (type != null)
                {
                    return type;
                }
            }

            // Null means every stage failed.
            return null;
        }
        /// <summary>
        /// 获取对象元素
        /// </summary>
        /// <param name="root"></param>
        /// <param name="name"></param>
        /// <returns></returns>
        public static Transform GetChildByName(Transform root, string name)
        {
            if (root == null)
            {
                return null;
            }

            // Names compare case-insensitively through ToLower, and root is checked before its
            // children. The search is therefore depth-first pre-order and returns the first match.
            if (root.name.ToLower() == name.ToLower())
            {
                return root;
            }

            Transform target;
            foreach (Transform child in root)
            {
                target = GetChildByName(child, name);
                if (target != null)
                {
                    return target;
                }
            }

            return null;
        }
        /// <summary>
        /// 通过标签查找GameObject
        /// </summary>
        /// <param name="strTag"></param>
        /// <param name="mpAassignment"></param>
        /// <returns></returns>
        public static GameObject[] FindGameObjectByTag(string strTag, Dictionary<string, uint> mpAassignment)
        {
            // With no mapping, the objects come back in the order FindGameObjectsWithTag returns
            // them.
            GameObject[] goFinds = GameObject.FindGameObjectsWithTag(strTag);
            if (goFinds == null)
            {
                return null;
            }

            if (mpAassignment == null)
            {
                return goFinds;
            }

            int nCount = goFinds.Length;
            // The result has one slot per found object, and mpAassignment maps each object's name
            // to its slot. For example, names a→1 and b→0 reorder [a, b] into [b, a].
            GameObject[] goResults = new GameObject[nCount];
            for (int i = 0; i < nCount; ++i)
            {
                GameObject goFind = goFinds[i];
                // A found name that is missing from the map makes the indexer throw
                // KeyNotFoundException.
                uint pos = mpAassignment[goFind.name];
                // Slots at or beyond the count are dropped, slots that no name points to stay
                // null, and two names mapped to one slot leave the later object there.
                if (pos < nCount)
                {
                    goResults[pos] = goFind;
                }
            }

            return goResults;
        }
        /// <summary>
        /// 通过路径查找GameObject
        /// </summary>
        /// <param name="goTarget"></param>
        /// <param name="strPath"></param>
        /// <returns></returns>
        public static GameObject FindGameObjectByPath(GameObject goTarget, string strPath)
        {
            // An empty path, or one equal to the target's own name, returns the target itself; a
            // null target returns null.
            if (goTarget == null || strPath == goTarget.name || string.IsNullOrEmpty(strPath))
            {
                return goTarget;
            }

            GameObject goResult = null;

            // First every descendant is searched, depth first, for an object whose name equals
            // strPath. Each recursive call also runs the ancestor walk below, so a nested call may
            // return an object found relative to one of its ancestors.
            GameObject[] goChildren = GetChildren(goTarget);
            if (goChildren != null)
            {
                foreach (GameObject goChild in goChildren)
                {
                    goResult = FindGameObjectByPath(goChild, strPath);
                    if (goResult != null)
                    {
                        break;
                    }
                }
            }

            // If nothing matched, each ancestor in turn, nearest first, tries Transform.Find,
            // which accepts a slash-separated relative path such as "Panel/Button". The target
            // itself is never used as the base here.
            if (goResult == null)
            {
                GameObject goFind = goTarget;
                while (goFind != null && goFind.transform.parent != null)
                {
                    goFind = goFind.transform.parent.gameObject;
                    Transform tsfFind = goFind.transform.Find(strPath);
                    if (tsfFind != null)
                    {
                        goResult = tsfFind.gameObject;
                        break;
                    }
                }
            }

            return goResult;
        }
        /// <summary>
        /// 获取根节点
        /// </summary>
        /// <param name="goTarget"></param>
        /// <returns></returns>
        public static GameObject GetRoot(GameObject goTarget)
        {
            GameObject goResult = null;

            if (goTarget != null)
            {
                // transform.root is the topmost ancestor, or the object itself when it has no
                // parent.
                Transform tsfRoot = goTarget.transform.root;

                if (tsfRoot != null)
                {
                    goResult = tsfRoot.gameObject;
                }
            }

            return goResult;
        }
        /// <summary>
        /// 创建GameObject
        /// </summary>
        /// <param name="goParent"></param>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static GameObject CreateGameObject(GameObject goParent, string strName)
        {
            // MakeParent does nothing when goParent is null, which leaves the new object at the
            // scene root.
            GameObject goNew = new GameObject();
            // Unnamed objects get a generated name from CyneTra.Token<GameObject>.Vaule, formatted
            // to at least four digits.
            goNew.name = ((strName == null || string.IsNullOrEmpty(strName)) ? String.Format("Create_{0:0000}", CyneTra.Token<GameObject>.Vaule) : strName);
            MakeParent(goParent, goNew);
            return goNew;
        }
        /// <summary>
        /// 创建一个Primitive
        /// </summary>
        /// <param name="goParent"></param>
        /// <param name="type"></param>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static GameObject CreatePrimitive(GameObject goParent, PrimitiveType type, string strName)
        {
            // Uses the same naming and parenting as CreateGameObject, on a primitive that Unity
            // creates with its mesh, renderer and collider already attached.
            GameObject goNew = GameObject.CreatePrimitive(type);
            goNew.name = ((strName == null || string.IsNullOrEmpty(strName)) ? String.Format("Create_{0:0000}", CyneTra.Token<GameObject>.Vaule) : strName);
            MakeParent(goParent, goNew);
            return goNew;
        }
        /// <summary>
        /// 创建对象载体
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="goParent"></param>
        /// <param name="strName"></param>
        /// <returns></returns>
        public static T CreateCarrier<T>(GameObject goParent, string strName) where T : Component
        {
            GameObject goNew = new GameObject();
            goNew.name = ((strName == null || string.IsNullOrEmpty(strName)) ? String.Format("Carrier{0:0000}", CyneTra.Token<GameObject>.Vaule) : strName);
            MakeParent(goParent, goNew);
            // The component is added after parenting, so its Awake already sees the final parent.
            T goResult = goNew.AddComponent<T>();
            return goResult;
        }
        /// <summary>
        /// 复制GameObject
        /// </summary>
        /// <param name="goTarget"></param>
        /// <param name="strClone"></param>
        /// <returns></returns>
        public static GameObject CloneGameObject(GameObject goTarget, string strClone = null)
        {
            GameObject goNew = null;

            if (goTarget != null)
            {
                // The clone has no parent and sits at the world origin with identity rotation,
                // whatever the source's transform. It is activated even if the source was
                // inactive.
                goNew = UnityEngine.Object.Instantiate<GameObject>(goTarget, Vector3.zero, Quaternion.identity);
                goNew.SetActive(true);
                // Only a null name triggers the generated one; an empty string is used as given.
                goNew.name = strClone != null ? strClone : String.Format("Clone_{0:0000}", CyneTra.Token<GameObject>.Vaule);
            }

            return goNew;
        }
        /// <summary>
        /// 删除GameObject
        /// </summary>
        /// <param name="goTarget"></param>
        public static void DestroyGameObject(ref GameObject goTarget)
        {
            if (goTarget != null)
            {
                // DestroyImmediate removes the object within this call rather than at frame end,
                // and the ref parameter clears the caller's variable too.
                UnityEngine.Object.DestroyImmediate(goTarget);
                goTarget = null;
            }
        }
        /// <summary>
        /// 获取子对象数量
        /// </summary>
        /// <param name="goTarget"></param>
        /// <returns></returns>
        public static int GetChildrenCount(GameObject goTarget)
        {
            int nCount = 0;

            if (goTarget != null)
            {
                nCount = goTarget.transform.childCount;
            }

            return nCount;
        }
        /// <summary>
        /// 获取子对象数组
        /// </summary>
        /// <param name="goTarget"></param>
        /// <returns></returns>
        public static GameObject[] GetChildren(GameObject goTarget)
        {
            if (goTarget == null)
            {
                return null;
            }

            // Children are read into a new array, so callers can reparent or destroy them without
            // shifting the indexes they walk.
            int nCount = goTarget.transform.childCount;
            GameObject[] goChildren = new GameObject[nCount];

            for (int i = 0; i < nCount; ++i)
            {
                goChildren[i] = GetChild(goTarget, i);
            }

            return goChildren;
        }
        /// <summary>
        /// 删除子对象
        /// </summary>
        /// <param name="goTarget"></param>
        public static void DestroyChildren(GameObject goTarget)
        {
            if (goTarget == null)
            {
                return;
            }

            // The children are captured before destruction because DestroyImmediate takes each one
            // out of the transform at once, which would shift the indexes of a live GetChild loop.
            GameObject[] goChildren = GetChildren(goTarget);

            if (goChildren != null)
            {
                for (int i = 0, nChildCount = goChildren.Length; i < nChildCount; ++i)
                {
                    DestroyGameObject(ref goChildren[i]);
                }
            }

            // DetachChildren runs after the loop and unparents anything still attached to
            // goTarget.
            goTarget.transform.DetachChildren();
        }
        /// <summary>
        /// 获取指定的子对象
        /// </summary>
        /// <param name="goTarget"></param>
        /// <param name="nIndex"></param>
        /// <returns></returns>
        public static GameObject GetChild(GameObject goTarget, int nIndex)
        {
            GameObject goChild = null;

            if (goTarget != null)
            {
                // Transform.GetChild throws on an index outside 0..childCount-1, and that
                // exception is not caught here.
                Transform tsfChild = goTarget.transform.GetChild(nIndex);
                if (tsfChild != null)
                {
                    goChild = tsfChild.gameObject;
                }
            }

            return goChild;
        }
        /// <summary>
        /// 设置GameObject父子关系
        /// </summary>
        /// <param name="goParent"></param>
        /// <param name="goChild"></param>
        /// <returns></returns>
        public static bool MakeParent(GameObject goParent, GameObject goChild)
        {
            if (goParent == null || goChild == null)
            {
                return false;
            }

            // worldPositionStays is false, so the child keeps its local position, rotation and
            // scale values, which now apply relative to the new parent.
            goChild.transform.SetParent(goParent.transform, false);

            // For UI objects the offsets are zeroed, so the rect's edges sit exactly on its
            // anchors, and the scale is reset. The rect fills the parent only when its anchors
            // span the parent.
            RectTransform rectTrans = goChild.transform as RectTransform;
            if (rectTrans != null)
            {
                rectTrans.offsetMin = Vector2.zero;
                rectTrans.offsetMax = Vector2.zero;
                rectTrans.localScale = Vector3.one;
            }

            return true;
        }
        /// <summary>
        /// 变换GameObject
        /// </summary>
        /// <param name="goTarget"></param>
        /// <param name="fX"></param>
        /// <param name="fY"></param>
        /// <param name="fZ"></param>
        public static void TransformGameObject(GameObject goTarget, float fX, float fY, float fZ)
        {
            if (null != goTarget)
            {
                // TransformPoint maps the offset from local space, applying rotation and scale.
                // With scale 2 and no rotation, (1, 0, 0) moves the object 2 units along its x
                // axis.
                goTarget.transform.position = goTarget.transform.TransformPoint(fX, fY, fZ);
            }
        }
        /// <summary>
        /// 变换GameObject
        /// </summary>
        /// <param name="goTarget"></param>
        /// <param name="vec3Offset"></param>
        public static void TransformGameObject(GameObject goTarget, Vector3 vec3Offset)
        {
            if (null != goTarget)
            {
                // Vector overload of the same local-space move.
                goTarget.transform.position = goTarget.transform.TransformPoint(vec3Offset.x, vec3Offset.y, vec3Offset.z);
            }
        }
        /// <summary>
        /// 获取类
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="goTarget"></param>
        /// <param name="strPath"></param>
        /// <param name="bAdd"></param>
        /// <returns></returns>
        public static T GetComponentByPath<T>(GameObject goTarget, string strPath, bool bAdd = false) where T : MonoBehaviour
        {
            GameObject goTmp = null;

            // A null or empty path means the component is looked up on goTarget itself.
            if (strPath == null || string.IsNullOrEmpty(strPath))
            {
                goTmp = goTarget;
            }
            else
            {
                goTmp = FindGameObjectByPath(goTarget, strPath);
            }

            T tClass = null;

            if (goTmp != null)
            {
                tClass = goTmp.GetComponent<T>();
                // With bAdd set, a missing component is created. Without it, a missing component
                // gives null, and so does a path that resolves to nothing.
                if (tClass == null && bAdd)
                {
                    tClass = goTmp.AddComponent<T>();
                }
            }

            return tClass;
        }
        /// <summary>
        /// 记录时间
        /// </summary>
        /// <returns></returns>
        public static float BeginTime()
        {
            // realtimeSinceStartup is not affected by Time.timeScale, so EndTime gives wall-clock
            // seconds between the two calls.
            return Time.realtimeSinceStartup;
        }
        /// <summary>
        /// 结算时间
        /// </summary>
        /// <param name="fBegin"></param>
        /// <returns></returns>
        public static float EndTime(float fBegin)
        {
            return Time.realtimeSinceStartup - fBegin;
        }
        public static string GetFileName( string filePath, string fileType = "" )
        {
            // Only '/' is treated as a separator. For "a/b/c.prefab" with ".prefab" the result is
            // "c", and with no fileType it is "c.prefab".
            int index = filePath.LastIndexOf( '/' );
            string file_name = filePath.Substring( index + 1 );

            // The extension is cut at its last occurrence. If fileType does not occur, LastIndexOf
            // gives -1 and Substring throws ArgumentOutOfRangeException.
            index = fileType.Length == 0 ? file_name.Length : file_name.LastIndexOf( fileType );
            file_name = file_name.Substring( 0, index );
            return file_name;
        }
        
        public static string GetFolderPath( string filePath )
        {
            // Falls back to '\\' only when no '/' exists. The separator is kept, so "a/b/c.txt"
            // gives "a/b/", and a path with neither separator gives an empty string.
            int index = filePath.LastIndexOf( '/' );
            if(index == -1)
            {
                index = filePath.LastIndexOf('\\');
            }
            return filePath.Substring( 0, index + 1 );
        }
        /// <summary>
        /// 性能分析
        /// </summary>
        /// <param name="name"></param>
        public static void BeginSample(string name)
        {
        }
        /// <summary>
        /// 性能分析
        /// </summary>
        public static void EndSample()
        {
        }
        /// <summary>
        /// 获取地表高度
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public const string ground = "ground";
        public static float GetHeight(string layer, float x, float z)
        {
            float result = 0;
            RaycastHit hitInfo;
            // The ray starts at y = 1000 and runs 2000 units down, so only surfaces on the named
            // layer between y = 1000 and y = -1000 are hit.
            if(Physics.Raycast(new Vector3(x, 1000, z), Vector3.down, out hitInfo, 2000, 1 << LayerMask.NameToLayer(layer)))
            {
                // Height is the start height minus the hit distance: a hit 990 units down gives
                // 10, and a miss gives 0.
                result = 1000 - hitInfo.distance;
            }
            return result;
        }
        public static Vector3 GetNormal(string layer, float x, float z)
        {
            RaycastHit hitInfo;
            // Casts the same ray as GetHeight; a miss returns straight up.
            if (Physics.Raycast(new Vector3(x, 1000, z), Vector3.down, out hitInfo, 2000, 1 << LayerMask.NameToLayer(layer)))
            {
                return hitInfo.normal;
            }
            return Vector3.up;
        }
        /// <summary>
        /// 获取地表种植坐标
        /// </summary>
        /// <param name="x"></param>
        /// <param name="z"></param>
        /// <returns></returns>
        public const string scene = "scene";
        /// <summary>
        /// String constants of the same form as ground, usable as the layer argument of the raycast
        /// helpers.
        /// </summary>
        public const string role = "role";
        public const string effect = "effect";
        public const string UI = "UI";
        public const string camera = "camera";
        public static Vector3 GetTerrainPosition(string layer, float x, float z)
        {
            // y comes from GetHeight, so a point with no surface below it lands at y = 0.
            float y = GetHeight(layer, x, z);
            return new Vector3(x, y, z);
        }
        /// <summary>
        /// 获取资源名
        /// </summary>
        /// <param name="bundleName"></param>
        /// <returns></returns>
        public static string GetAssetNameFromBundleName(string bundleName)
        {
            // The bundle suffix is cut at its last occurrence, then everything up to the last '/'
            // is dropped, so "ui/login" followed by the suffix gives "login". A name without the
            // suffix only has its directory stripped.
            int pos = bundleName.LastIndexOf(CyneTra.Resource.bundleSuffix);
            string resName = (pos == -1) ? bundleName : bundleName.Substring(0, pos);

            pos = resName.LastIndexOf('/');
            resName = resName.Substring(pos + 1);
            return resName;
        }
        /// <summary>
        /// trigger
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="type"></param>
        /// <param name="function"></param>
        public delegate void trigger(BaseEventData data);
        public static void AddTrigger(GameObject gameObject, EventTriggerType type, trigger function)
        {
            if (gameObject != null)
            {
                // An EventTrigger component is added when the object has none.
                EventTrigger trigger = gameObject.GetComponent<EventTrigger>();
                if (trigger == null)
                {
                    trigger = gameObject.AddComponent<EventTrigger>();
                }

                EventTrigger.Entry entry = trigger.triggers.Find((EventTrigger.Entry target) => { return target.eventID == type; });
                // Only one entry per event type is kept. If an entry already exists, function is
                // not added to it and the call does nothing.
                if (entry == null)
                {
                    UnityEngine.Events.UnityAction<BaseEventData> action = new UnityEngine.Events.UnityAction<BaseEventData>(function);

                    entry = new EventTrigger.Entry();
                    entry.eventID = type;
                    entry.callback = new EventTrigger.TriggerEvent();
                    entry.callback.AddListener(action);

                    trigger.triggers.Add(entry);
                }
            }
        }
        /// <summary>
        /// 移除触发器
        /// </summary>
        /// <param name="gameObject"></param>
        /// <param name="type"></param>
        public static void RemoveTrigger(GameObject gameObject, EventTriggerType type)
        {
            if (gameObject != null)
            {
                EventTrigger trigger = gameObject.GetComponent<EventTrigger>();
                // As in AddTrigger, a missing EventTrigger is added, so the object has one after
                // this call even when there was nothing to remove.
                if (trigger == null)
                {
                    trigger = gameObject.AddComponent<EventTrigger>();
                }

                EventTrigger.Entry entry = trigger.triggers.Find((EventTrigger.Entry target) => { return target.eventID == type; });
                if (entry != null)
                {
                    // Removes the whole entry, so every listener registered for that event type
                    // goes with it.
                    trigger.triggers.Remove(entry);
                }
            }
        }
        /// <summary>
        /// 位置与面相交
        /// </summary>
        /// <param name="point"></param>
        /// <param name="forward"></param>
        /// <param name="origin"></param>
        /// <param name="normal"></param>
        /// <returns></returns>
        public static Vector3 Intersection(Vector3 point, Vector3 forward, Vector3 origin, Vector3 normal)
        {
            // Line–plane intersection: the distance along forward is (n·origin − n·point) /
            // (n·forward). From (0, 5, 0) along (0, −1, 0) toward a plane through the origin with
            // normal up, that is (0 − 5) / −1 = 5, giving (0, 0, 0). A forward parallel to the
            // plane makes the divisor zero.
            return point + (forward * (Vector3.Dot(normal, origin) - Vector3.Dot(normal, point)) / Vector3.Dot(normal, forward));
        }
        /// <summary>
        /// 里奇尔曼外推法
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="n"></param>
        /// <param name="u"></param>
        /// <returns></returns>
        public delegate float integral(float u, params object[] args);
        /// <summary>
        /// Romberg integration of function over [a, b]. T holds trapezoid estimates with halved
        /// steps, and S, C and R hold the successive Richardson extrapolations. It returns once two
        /// consecutive estimates differ by at most precision.
        /// </summary>
        public static float RomBerg(float a, float b, float precision, integral function, params object[] args)
        {
            float d;
            float h, t, t1, x;
            float[] T = new float[100];
            float[] S = new float[100];
            float[] C = new float[100];
            float[] R = new float[100];
            h = (b - a);
            // T[0] is the one-interval trapezoid; for f(u) = 1 on [0, 2] it is 0.5 × 2 × (1 + 1) =
            // 2.
            T[0] = 0.5f * h * (function(a, args) + function(b, args));
            for (int k = 1; ; k++)
            {
                // Step k adds the midpoints of the 2^(k-1) current intervals. For example, k = 1
                // has one interval of width b − a and one midpoint.
                long nk = 1 << (k - 1);
                h = (b - a) / nk;
                T[k] = 0;
                for (long m = 0; m < nk; m++)
                {
                    x = a + h * (m + 0.5f);
                    T[k] = T[k] + function(x, args);
                }
                // Averaging the previous estimate with the midpoint sum gives the trapezoid rule
                // at half the step. For f = 1 on [0, 2], T[1] = (1 × 2 + 2) × 0.5 = 2, which
                // equals T[0], so the loop ends there with 2.
                T[k] = (T[k] * h + T[k - 1]) * 0.5f;
                // S[k−1] = (4T[k] − T[k−1]) / 3 is the Simpson estimate; C and R below apply the
                // 16/15 and 64/63 weights for the next two orders.
                S[k - 1] = (4 * T[k] - T[k - 1]) * 0.333333333f;
                t1 = Mathf.Abs(T[k] - T[k - 1]);
                if (t1 <= precision)
                {
                    d = T[k];
                    break;
                }
                else
                {
                    if (k >= 2)
                    {
                        // Each higher table starts one step later because it needs two entries of
                        // the table below it.
                        C[k - 2] = (16 * S[k - 1] - S[k - 2]) / 15.0f;
                    }
                    if (k >= 3)
                    {
                        R[k - 3] = (64 * C[k - 2] - C[k - 3]) / 63.0f;
                    }
                    // At k = 3 only one R value exists, so R[0] is compared with C[1]; later steps
                    // compare consecutive R values. Before k = 3, only the trapezoid difference
                    // can end the loop.
                    if (k == 3)
                    {
                        t = Mathf.Abs(R[0] - C[1]);
                        if (t <= precision)
                        {
                            d = R[0];
                            break;
                        }
                    }
                    else if (k > 3)
                    {
                        t = Mathf.Abs(R[k - 3] - R[k - 4]);
                        if (t <= precision)
                        {
                            d = R[k - 3];
                            break;
                        }
                    }
                }
            }
            return d;
        }
        /// <summary>
        /// 弧长转换
        /// </summary>
        /// <param name="a"></param>
        /// <param name="b"></param>
        /// <param name="n"></param>
        /// <param name="fd"></param>
        /// <param name="fArcLength"></param>
        /// <param name="fuction"></param>
        /// <returns></returns>
        public static float ArctoU(float a, float b, float fArcLength, integral fuction, float precision, float arcPrecision, params object[] args)
        {
            // Bisects [a, b] for the u at which the integral of the integrand from a reaches
            // fArcLength. An interval narrower than 0.000001 returns b.
            if (Mathf.Abs(a - b) < 0.000001f)
            {
                return b;
            }

            float c = (a + b) * 0.5f;
            // d is the integral from a to the midpoint, measured with RomBerg.
            float d = RomBerg(a, c, precision, fuction, args);

            if (Mathf.Abs(fArcLength - d) < arcPrecision)
            {
                return c;
            }
            else if (fArcLength > d)
            {
                // Past the midpoint, the search continues on the right half with the length
                // already covered subtracted. For a constant integrand of 1 on [0, 4] and length
                // 3, the first step has d = 2 and recurses on [2, 4] with 1, and that step returns
                // 3.
                return ArctoU(c, b, fArcLength - d, fuction, precision, arcPrecision, args);
            }
            else
            {
                // Short of the midpoint, the same length is searched in the left half.
                return ArctoU(a, c, fArcLength, fuction, precision, arcPrecision, args);
            }
        }

        /// <summary>
        /// 查找元素
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="lst"></param>
        /// <param name="match"></param>
        /// <returns></returns>
        public static int Find<T>(ref T[] lst, Predicate<T> match)
        {
            // Linear scan that returns the first index whose element satisfies match, or -1 when
            // none does or match is null. The array is passed by ref but not changed.
            if (match == null)
            {
                return -1;
            }

            for (int i = 0; i < lst.Length; ++i )
            {
                if( match(lst[i]) )
                {
                    return i;
                }
            }
            return -1;
        }
        /// <summary>
        /// 获属性
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="type"></param>
        /// <param name="inherit"></param>
        /// <returns></returns>
        public static T GetAttribute<T>(Type type, bool inherit = false) where T : System.Attribute
        {
            T attr = null;

            Type infoType = typeof(T);
            // Non-inherited attributes are checked first; base classes are searched only when
            // inherit is set and the type itself has none.
            object[] attrs = type.GetCustomAttributes(infoType, false);
            if ( inherit && attrs.Length==0 )
            {
                attrs = type.GetCustomAttributes(infoType, true);
            }
            // A result is returned only for exactly one match; none or several give null.
            if(attrs.Length == 1 )
            {
                attr = attrs[0] as T;
            }

            return attr;
        }
        /// <summary>
        /// 设置数值
        /// </summary>
        /// <param name="high"></param>
        /// <param name="low"></param>
        /// <returns></returns>
        public static uint Make32(ushort high, ushort low)
        {
            // The high half goes in the top 16 bits: Make32(1, 2) = 0x00010002 = 65538, and
            // Fetch32 splits it back into 1 and 2.
            return ((uint)high << 16) | low;
        }
        /// <summary>
        /// 获取数值
        /// </summary>
        /// <param name="data"></param>
        /// <param name="high"></param>
        /// <param name="low"></param>
        public static void Fetch32(uint data, out ushort high, out ushort low)
        {
            high = (ushort)(data >> 16);
            low = (ushort)(data & ((ushort)0xFFFF));
        }
        public static ushort Make16(byte high, byte low)
        {
            // Same packing at 8 bits: Make16(1, 2) = 258, and Fetch16(258) gives back 1 and 2.
            return (ushort)((high << 8) | low);
        }
        public static void Fetch16(ushort data, out byte high, out byte low)
        {
            high = (byte)(data >> 8);
            low = (byte)(data & ((byte)0xFF));
        }
        /// <summary>
        /// 判断区间
        /// </summary>
        /// <param name="value"></param>
        /// <param name="min"></param>
        /// <param name="max"></param>
        /// <returns></returns>
        public static bool Clamp(int value, int min, int max)
        {
            // Tests a half-open range: min is included and max is not, so Clamp(5, 0, 5) is false.
            // Nothing is clamped; the value is only tested.
            return ((value >= min) && (value < max));
        }
        /// <summary>
        /// 无符号整数
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static uint Abs(int value)
        {
            // In the default unchecked context, int.MinValue negates to itself, and the cast to
            // uint then gives 2147483648, its true magnitude.
            return (uint)((value > 0) ? value : -value);
        }
        public static ushort Cell(float value)
        {
            // Truncates toward zero, then rounds up only when the fraction exceeds 0.99: 2.995
            // gives 3 and 2.5 gives 2. A negative result wraps when cast to ushort, so -1 becomes
            // 65535.
            short nValue = (short)value;
            nValue = ((value - nValue)) > 0.99f ? (short)(nValue + 1) : nValue;
            return (ushort)nValue;
        }

        /// <summary>
        /// 设置状态
        /// </summary>
        /// <param name="S"></param>
        /// <param name="V"></param>
        public static int SetState(int S, int V)
        {
            // Sets the bits of V in S: SetState(0b0100, 0b0001) = 0b0101.
            return (S | V);
        }
        /// <summary>
        /// 获取状态
        /// </summary>
        /// <param name="S"></param>
        /// <param name="V"></param>
        /// <returns></returns>
        public static int GetState(int S, int V)
        {
            // Returns the bits of V that are present in S, non-zero when any overlap; HasState
            // below needs all of them.
            return (S & V);
        }
        /// <summary>
        /// 删除状态
        /// </summary>
        /// <param name="S"></param>
        /// <param name="V"></param>
        public static int DelState(int S, int V)
        {
            // Clears the bits of V: DelState(0b0101, 0b0001) = 0b0100.
            return (S & (~V));
        }
        /// <summary>
        /// 是否有状态
        /// </summary>
        /// <param name="S"></param>
        /// <param name="V"></param>
        /// <returns></returns>
        public static bool HasState(int S, int V)
        {
            // True only when every bit of V is set in S, so V = 0 always gives true.
            return V == (S & V);
        }
        /// <summary>
        /// 队列交换
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="list"></param>
        /// <param name="left"></param>
        /// <param name="right"></param>
        public static void Swap<T>(List<T> list, int left, int right) where T : class
        {
            // Indexes are not checked here; the List indexer throws for out-of-range values.
            T temp = list[left];
            list[left] = list[right];
            list[right] = temp;
        }
        /// <summary>
        /// 扫描文件夹
        /// </summary>
        /// <param name="info"></param>
        /// <param name="rootFolder"></param>
        /// <param name="filter"></param>
        /// <param name="call"></param>
        public static void ScanFolder(string folderPath, string rootFolder, Predicate<string> filter, Action<string, string, object[]> call, params object[] args)
        {
            // rootFolder is normalized to '/' so it can be found in the normalized file paths
            // below.
            rootFolder = rootFolder.Replace('\\', '/');

            string[] dirs = Directory.GetDirectories(folderPath);
            foreach (string dir in dirs)
            {
                // filter returns true to skip. A skipped folder's whole subtree is left out, and
                // directories are passed to filter unnormalized, as Directory.GetDirectories
                // returns them.
                if (!filter(dir))
                {
                    ScanFolder(dir, rootFolder, filter, call, args);
                }
            }

            string[] files = Directory.GetFiles(folderPath);
            int rootLength = rootFolder.Length;
            foreach (string s in files)
            {
                if (!filter(s))
                {
                    string tmp = s.Replace('\\', '/');
                    // The relative part is everything after the first occurrence of rootFolder.
                    // With root "Assets/Res", the file "Assets/Res/ui/a.png" yields "/ui/a.png",
                    // leading slash included.
                    int pos = tmp.IndexOf(rootFolder);
                    tmp = tmp.Substring(pos + rootLength);
                    // call receives the normalized root, the relative path and the extra args.
                    // Subfolders are visited before the files of the current folder.
                    call(rootFolder, tmp, args);
                }
            }
        }
    }
}
