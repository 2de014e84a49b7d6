using UnityEngine;
using UT_Config;
using CyneTra;
using UT_Utility;
using UT_Database;
using UT_Table;

namespace UT_Data
{
    /// <summary>
    /// 资源数据.
    /// </summary>
    [DataAttribute("asset"), ToTable(typeof(TAsset))]
    public class DAsset : Data
    {
        /// <summary>
        /// 路径.
        /// </summary>
        [Field]
        public string path;

        /// <summary>
        /// 缓存数量.
        /// </summary>
        [Field]
        public int cacheCapcity;

        /// <summary>
        /// 销毁时间.
        /// </summary>
        [Field]
        public int delayTime;

        /// <summary>
        /// 缩放.
        /// </summary>
        [Field]
        public Vector3 scale;

        /// <summary>
        /// 描述.
        /// </summary>
        [Field]
        public string description;
    }
}
