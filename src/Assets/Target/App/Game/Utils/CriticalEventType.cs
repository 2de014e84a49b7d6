/*
 * Non-zero values are distinct single bits, so categories can combine as flags.
 */
namespace Assets.Target.App.Game.Utils
{
    public enum CriticalEventType
    {
        None = 0,
        Network = 2,
        Module = 4,
        BattleState = 8,
        GameEvent = 16,
        Bag = 32,
        HeroCard = 64,
    }
}
