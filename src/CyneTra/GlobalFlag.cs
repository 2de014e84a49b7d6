/*
 * Holds a compile-time switch for the game's debug mode, set to false.
 */
namespace CyneTra
{
    public class GlobalFlag
    {
        /// <summary>
        /// 标识游戏调试模式
        /// </summary>
        public const bool DEBUG_MODE = false;
    }
}
