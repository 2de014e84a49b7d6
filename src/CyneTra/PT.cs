/*
 * Integer keys for a role's numeric properties, such as move speed and ammo count, read and
 * written through the role's indexer.
 */
using CyneTra;
using UnityEngine;

namespace CyneTra
{
    public class PT
    {
        public const int MoveSpeed = 0;
        public const int MaxHp = 1;
        public const int MaxMp = 2;
        public const int Hp = 3;
        public const int Mp = 4;
        public const int Count = 5;
        public const int Consume = 6;
        public const int Capacity = 7;
    }
}
