/*
 * Declares sbyte-backed enums for bullets, players, rooms, factions and weapons, so each value
 * fits in one signed byte.
 */
namespace com.chameleon.moba.entitys
{
    public enum BulletDisplay : sbyte
    {
        Default = 0
    }

    /// <summary>
    /// BulletRemoveReason has no 1. Its hit values share their numbers (2, 3, 4) with BulletState,
    /// where 1 is Moving.
    /// </summary>
    public enum BulletRemoveReason : sbyte
    {
        Miss = 0,
        HitPlayer = 2,
        HitGroud = 3,
        HitWall = 4
    }

    public enum BulletState : sbyte
    {
        None = 0,
        Moving = 1,
        HitPlayer = 2,
        HitGroud = 3,
        HitWall = 4
    }

    public enum Faction : sbyte
    {
        None = 0,
        Red = 1,
        Blue = 2
    }

    public enum PlayerDisplay : sbyte
    {
        None = 0,
        Man = 1,
        Woman = 2
    }

    public enum PlayerState : sbyte
    {
        Normal = 0,
        Die = 1,
        Sneak = 2
    }

    public enum RoomState : sbyte
    {
        WATTING_USER_JOIN = 0,
        WATTING_USER_LOADING = 1,
        RUNNING = 2,
        FINISH = 3
    }

    public enum WeaponType : sbyte
    {
        None = 0,
        Gun = 1,
        Brush = 2
    }
}
