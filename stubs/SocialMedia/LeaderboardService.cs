// Stand-in for the sign-in and leaderboard service: a posted score is printed, nothing is sent.
using System;

namespace BrataRen.Framework.Services.SocialMedia
{
    public class LeaderboardService
    {
        public void postScore(long score)
        {
            Console.WriteLine("[Leaderboard] post " + score);
        }
    }
}
