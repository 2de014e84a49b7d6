/*
 * Names music cues for entering or leaving a battle field and for match results.
 */
namespace UT_Modules
{
    public enum EMusic
    {
        battle_field_out,
        battle_field_in,
        winner,
        loster
    }
}
