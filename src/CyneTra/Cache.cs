/*
 * Keeps pools of inactive GameObjects keyed by bundle name so that loaded objects can be reused.
 * Init must run first, because Retain parents objects under the root node it creates. Retain parks
 * an object in its bundle's queue up to a per-bundle capacity, Utilize hands back the oldest one,
 * and Recovery destroys entries whose hold time has run out. Clean drops all pooled objects at
 * once, and Open and Close only gate Retain.
 */
using System.Collections.Generic;
using UnityEngine;
using UT_Utility;

namespace CyneTra
{
    public class Cache
    {
        /// <summary>
        /// Holds one FIFO queue per bundle name. A queue is created on the first Retain and is kept
        /// even after it empties.
        /// </summary>
        static private Dictionary<string, Queue<Cache>> m_cache = new Dictionary<string, Queue<Cache>>();   //全局缓存
        static private bool m_isCache = true;//是否开启缓存
        static private GameObject m_root;    //根节点

        private GameObject gameObject;   //显示对象
        private FiniteTime timeRecord = new FiniteTime(); //计时
        /// <summary>
        /// Set to false when Retain got a delayTime of zero or less, so Recovery never destroys
        /// that entry.
        /// </summary>
        private bool isRecovery = true;  //是否回收

        static public void Init(GameObject root)
        {
            m_root = root.CreateGameObject("缓存");
        }

        //缓存
        static public bool Retain(string bundleName, GameObject gameObject, int cacheCapcity, float delayTime)
        {
            if (!m_isCache) return false;

            Queue<Cache> queue;

            if (!m_cache.TryGetValue(bundleName, out queue))
            {
                queue = new Queue<Cache>(cacheCapcity);
                m_cache.Add(bundleName, queue);
            }

            // When the queue is full, nothing changes and false is returned, so the object stays
            // with the caller. For example, with capacity 3 and three parked objects, a fourth is
            // rejected.
            if (queue.Count < cacheCapcity)
            {
                m_root.MakeParent(gameObject);
                gameObject.name = bundleName;
                gameObject.transform.position = Vector3.zero;
                gameObject.transform.localScale = Vector3.one;
                gameObject.transform.localRotation = Quaternion.Euler(Vector3.zero);
                // While parked, the object sits at the origin with unit scale and zero rotation
                // and is disabled; Utilize returns it in this state.
                gameObject.SetActive(false);

                var cache = new Cache();
                cache.gameObject = gameObject;

                if (delayTime > 0)
                {
                    // Starts a real-time countdown; once delayTime seconds pass, Recovery may
                    // destroy the entry.
                    cache.timeRecord.Start(delayTime, 0, false);
                }
                else
                {
                    cache.isRecovery = false;
                }


                queue.Enqueue(cache);
                return true;
            }
            return false;
        }

        //拷贝
        static public GameObject Utilize(string bundleName)
        {
            Queue<Cache> queue;
            if (m_cache.TryGetValue(bundleName, out queue))
            {
                if (queue.Count > 0)
                {
                    // Takes the oldest entry first; the object comes back still inactive and still
                    // under the cache root.
                    Cache cache = queue.Dequeue();
                    return cache.gameObject;
                }
            }
            return null;
        }

        //回收
        static public void Recovery()
        {
            Queue<Cache> temp = new Queue<Cache>();
            foreach (var kpv in m_cache)
            {
                var queue = kpv.Value;
                while (queue.Count > 0)
                {
                    var cache = queue.Dequeue();
                    if (cache.isRecovery && cache.timeRecord.isEnd)
                    {
                        Object.DestroyImmediate(cache.gameObject);
                    }
                    else
                    {
                        // Kept entries pass through temp and back, so their order in the queue is
                        // unchanged, and temp is empty again before the next bundle.
                        temp.Enqueue(cache);
                    }
                }

                while (temp.Count > 0)
                {
                    queue.Enqueue(temp.Dequeue());
                }
            }
        }

        //清理
        static public void Clean()
        {
            m_root.DestroyChildren();
            m_cache.Clear();
        }

        //开启缓存
        static public void Open()
        {
            m_isCache = true;
        }

        //关闭缓存
        static public void Close()
        {
            m_isCache = false;
        }
    }
}
