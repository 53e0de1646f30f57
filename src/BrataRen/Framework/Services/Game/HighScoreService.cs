/*
 * Reads and writes the high score in the DB under one key. NewScore overwrites it without
 * comparing to the stored value, and flushes at once.
 */
namespace BrataRen.Framework.Services.Game
{
    public class HighScoreService : AbstractService, IService
    {
        private const string HIGH_SCORE = "HighScore";

        public HighScoreService() : base(null) {}

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        public long GetHighScore()
        {
            return GameServices.GetDB().GetLong(HIGH_SCORE, 0);
        }

        public void NewScore(int score)
        {
            GameServices.GetDB().SetLong(HIGH_SCORE, score, true);
        }
    }
}
