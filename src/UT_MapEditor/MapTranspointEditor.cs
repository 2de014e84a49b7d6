/*
 * Editor over jump records, adding nothing to TableEditor<TJump>.
 */
using UnityEngine;
using UT_Config;
using UT_Data;
using UT_Database;
using UT_Table;

namespace UT_MapEditor
{
    public class MapTranspointEditor :  TableEditor<TJump>
    {
    }
}
