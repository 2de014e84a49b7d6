/*
 * Extension-method form of Helper.GetComponentByPath, so a GameObject can call it directly, with
 * bAdd passed through.
 */
using UnityEngine;
using UT_Utility;

namespace com.chameleon.moba.util
{
    public static class GameObjectUtil
    {
        public static T GetComponentByPath<T>(this GameObject goTarget, string strPath, bool bAdd = false) where T : MonoBehaviour
        {
            return Helper.GetComponentByPath<T>(goTarget, strPath, bAdd);
        }
    }
}
