/// <summary>
/// Integer constants, numbered 1 to 19 with no gaps, that name motion states such as born, idle,
/// walk, firing while moving in four directions, and trick variants; none uses zero, so zero never
/// matches any of them.
/// </summary>
public static class MotionKey
{
    public const int born = 1;
    public const int death = 2;
    public const int idle = 3;
    public const int walk = 4;
    public const int run = 5;
    public const int stand_and_fire = 6;
    public const int move_and_fire_forward = 7;
    public const int move_and_fire_back = 8;
    public const int move_and_fire_left = 9;
    public const int move_and_fire_right = 10;
    public const int hurt = 11;
    public const int ready_sneak = 12;
    public const int run_sneak = 13;
    public const int trick = 14;
    public const int trick_forwad = 15;
    public const int trick_back = 16;
    public const int trick_left = 17;
    public const int trick_right = 18;
    public const int trick_run = 19;
}
