/*
 * Delegate type that tests a single byte value and returns a bool.
 */
namespace Assets.Target.App.Game.Modules
{
    public delegate bool FactionFilter(byte value);
}
