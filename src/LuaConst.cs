using CyneTra;

/// <summary>
/// ToLua settings read at start: the ToLua Lua library folder, the game's Lua folder, and which native Lua libraries open.
/// </summary>
public static class LuaConst
{
    public static string toLuaFolder = Resource.dataFolder + "ToLua/";
    public static string gameFolder = Resource.dataFolder + "Lua/";
    public static bool openLuaJson = true;
    public static bool openLuaSocket = false;
}
