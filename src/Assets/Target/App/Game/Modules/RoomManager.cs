namespace Assets.Target.App.Game.Modules
{
    /// <summary>
    /// Room model and player name entered at the test login.
    /// </summary>
    public static class RoomManager
    {
        public static int Model { get; set; }
        public static string PlayerName { get; set; }
    }
}
