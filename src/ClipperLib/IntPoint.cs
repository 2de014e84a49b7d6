namespace ClipperLib
{
    /// <summary>
    /// A polygon vertex; BattleMapModule only names the type.
    /// </summary>
    public struct IntPoint { }
}
