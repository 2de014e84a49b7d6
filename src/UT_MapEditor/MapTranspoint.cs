/*
 * Row type for the map_transpoint table: a source cell and map, a destination cell and map, and
 * yaw and pitch angles.
 */
using UnityEngine;
using UT_Config;
using UT_Data;
using UT_Database;
using CyneTra;
using UT_Table;

namespace UT_MapEditor
{
    [TableAttribute("map_transpoint")]
    public class MapTranspoint : Table
    {
        public ushort xFrom;
        public ushort zFrom;
        public uint mapFrom;
        public ushort xTo;
        public ushort zTo;
        public uint mapTo;
        public float yaw;
        public float pitch;
    }
}
