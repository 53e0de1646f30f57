namespace Assets.Scripts.Game
{
    public static class NetConfigManager
    {
        /// <summary>
        /// Seconds between the end of a board and its interstitial, so the game-over screen is up first.
        /// </summary>
        public const float INTERSTITIAL_DELAY = 0.25f;
    }
}
