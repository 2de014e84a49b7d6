namespace CyneTra
{
    /// <summary>
    /// Motion keys the role states play: ids of the motion table, the same as MotionKey's.
    /// </summary>
    public static class PlayID
    {
        public const int Wait = MotionKey.born;
        public const int Death = MotionKey.death;
        public const int Idle = MotionKey.idle;
        public const int Run = MotionKey.run;
        public const int Run_Buff = MotionKey.trick_run;
    }
}
