using System;
using BrataRen.Framework.Services;
using BrataRen.Framework.Services.Database;

namespace Assets.Scripts.Game
{
    /// <summary>
    /// Decides whether the interstitial after a tray batch may show. The variant under test: none in
    /// a game resumed from a save or from the background (until that game is lost), and at most one
    /// every MIN_SECONDS_BETWEEN. Values are kept in the DB.
    /// </summary>
    public class ABTestInterstitialManager
    {
        private const string SHOW_TIME = "ABTestInterstitialShowTime";
        private const string SHOWED = "ABTestInterstitialShowed";
        private const string SAVED_GAME = "ABTestInterstitialSavedGame";
        private const double MIN_SECONDS_BETWEEN = 120;

        public static readonly ABTestInterstitialManager Instance = new ABTestInterstitialManager();

        public bool IsShowInterstitial()
        {
            IPersistencyService db = GameServices.GetDB();
            if (db.GetBool(SAVED_GAME))
            {
                return false;
            }
            return !db.GetBool(SHOWED) || (DateTime.UtcNow - new DateTime(db.GetLong(SHOW_TIME, 0), DateTimeKind.Utc)).TotalSeconds >= MIN_SECONDS_BETWEEN;
        }

        public void SetInterstitialShowTime(DateTime time)
        {
            GameServices.GetDB().SetLong(SHOW_TIME, time.Ticks);
        }

        public void SetInterstitialShowed(bool showed)
        {
            GameServices.GetDB().SetBool(SHOWED, showed);
        }

        public void SetSavedGame(bool savedGame)
        {
            GameServices.GetDB().SetBool(SAVED_GAME, savedGame);
        }
    }
}
