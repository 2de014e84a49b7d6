namespace Assets.Target.App.Game.Network
{
    /// <summary>
    /// Protocol values shared with the server; professions are the DProfession ids (1 man, 2 woman).
    /// </summary>
    public static class Protocol
    {
        public static class Types
        {
            public enum Profession
            {
                NORMAL = 0,
                LIGHT_EJECTOR = 1,
                SHADOW_LIPSTICK = 2
            }
        }
    }
}
