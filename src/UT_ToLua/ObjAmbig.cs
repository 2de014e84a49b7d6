/*
 * An enum with None, U3dObj, NetObj and All options, where None is 0.
 */
namespace UT_ToLua
{
    public enum ObjAmbig
    {
        None,
        U3dObj,
        NetObj,
        All
    }
}
