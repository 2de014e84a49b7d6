/*
 * Bits 1, 2, 4 mark Empty, MySide, OtherSide; others combine them, e.g. 7 = All.
 */
namespace behaviac;
public enum TargetFaction
{
    None = 0,
    Empty = 1,
    MySide = 2,
    MySideAndEmptySide = 3,
    OtherSide = 4,
    OtherSideAndEmptySide = 5,
    MySideAndOtherSide = 6,
    All = 7,
}
