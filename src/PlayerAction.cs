/*
 * Values 1, 2 and 4 are single bits, combinable as flags.
 */
namespace behaviac;
public enum PlayerAction
{
    None = 0,
    Fire = 1,
    Sneak = 2,
    Skill = 4,
}
