/*
 * Row of the "weapon" config, tied to UT_Table.TWeapon, with a single int asset field.
 */
namespace UT_Data
{
    using UT_Config;

    [Data("weapon"), ToTable(typeof(UT_Table.TWeapon))]
    public class DWeapon : Data
    {
        [Field]
        public int asset;
    }
}
