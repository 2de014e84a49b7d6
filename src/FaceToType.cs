/*
 * Sequential codes 0 to 4 naming facing choices; None is zero.
 */
namespace behaviac;
public enum FaceToType
{
    None = 0,
    EnemyNearby = 1,
    AllyNearby = 2,
    NotMyAreaNearby = 3,
    NotBlocked = 4,
}
