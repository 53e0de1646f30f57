/*
 * Holds one in-memory flag for whether a challenge is being played; it starts false, is never
 * stored, and the lifecycle methods do nothing.
 */
namespace BrataRen.Framework.Services.Game
{
    public class ChallengeService : AbstractService, IService
    {
        private bool _inChallenge;

        public ChallengeService() : base(null) {}

        public void Awake() {}

        public void Start() {}

        public void Destroy() {}

        public bool IsInChallenge()
        {
            return _inChallenge;
        }

        public void SetIsInChallenge(bool inChallenge)
        {
            _inChallenge = inChallenge;
        }
    }
}
