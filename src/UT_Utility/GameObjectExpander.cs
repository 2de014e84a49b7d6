/*
 * Extension-method wrappers that let a GameObject call Helper's CreateGameObject, MakeParent and
 * DestroyChildren directly, passing arguments and results through unchanged.
 */
using UnityEngine;

namespace UT_Utility
{
    public static class GameObjectExpander
    {
        public static GameObject CreateGameObject(this GameObject goParent, string strName)
        {
            return Helper.CreateGameObject(goParent, strName);
        }

        public static bool MakeParent(this GameObject goParent, GameObject goChild)
        {
            return Helper.MakeParent(goParent, goChild);
        }

        public static void DestroyChildren(this GameObject goTarget)
        {
            Helper.DestroyChildren(goTarget);
        }
    }
}
