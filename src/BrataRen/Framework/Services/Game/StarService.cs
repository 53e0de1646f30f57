namespace BrataRen.Framework.Services.Game
{
    /// <summary>
    /// Stars: the total and the current game's count are kept in the DB; the session's earnings
    /// live only as long as the app runs. The per-game count read by analytics is the one in memory,
    /// reloaded from the DB when a saved game resumes.
    /// </summary>
    public class StarService : AbstractService, IService
    {
        private const string STAR_COUNT = "StarCount";
        private const string STAR_COUNT_PER_GAME = "StarCountPerGame";

        private int _starCountPerGame;
        private int _starEarnPerSession;

        public StarService() : base(null) {}

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        public void EarnStars(int count)
        {
            _starCountPerGame += count;
            _starEarnPerSession += count;
            GameServices.GetDB().SetInt(STAR_COUNT, GetStarCount() + count);
            GameServices.GetDB().SetInt(STAR_COUNT_PER_GAME, _starCountPerGame);
        }

        public int GetStarCount()
        {
            return GameServices.GetDB().GetInt(STAR_COUNT, 0);
        }

        public int GetStarCountPerGame()
        {
            return _starCountPerGame;
        }

        public void ResetStarCountPerGame()
        {
            _starCountPerGame = 0;
        }

        public void LoadStarEarnPerGame()
        {
            _starCountPerGame = GameServices.GetDB().GetInt(STAR_COUNT_PER_GAME, 0);
        }

        public int GetStarEarnPerSession()
        {
            return _starEarnPerSession;
        }

        public void ResetStarEarnPerSession()
        {
            _starEarnPerSession = 0;
        }
    }
}
