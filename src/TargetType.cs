/*
 * Three sequential codes selecting nearby allies, nearby enemies, or neither.
 */
namespace behaviac;
public enum TargetType
{
    None = 0,
    AllyNearBy = 1,
    EnemyNearBy = 2,
}
