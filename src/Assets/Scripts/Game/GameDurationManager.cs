/*
 * Measures a game's played time in milliseconds across pauses and app restarts, keeping start
 * time, accumulated total, last activity and state in the GameServices DB. BeginGameDuration moves
 * from NOT_RUNNING or STOPPED to RUNNING, Pause and Continue switch between RUNNING and PAUSED,
 * and CompleteGameDuration returns the total and resets it with state STOPPED. Each running
 * stretch is folded into the stored total only on pause, so the stored total lags while running.
 * On the first begin in a process, a saved RUNNING state lets it recover the stretch up to the
 * last recorded activity.
 */
using BrataRen.Framework.Services;
using BrataRen.Framework.Util;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class GameDurationManager
    {
        /// <summary>
        /// Static, so it is shared by all instances; recovery of a previous run is attempted only
        /// on the first begin since the process started.
        /// </summary>
        private static bool startedAtLeastOnce = false;

        private const string GAME_START_TIME = "GameStartTime";
        private const string GAME_DURATION = "GameDuration";
        private const string GAME_LAST_ACTIVITY = "GameLastActivity";
        private const string GAME_DURATION_LAST_STATE = "GameDurationLastState";

        /// <summary>
        /// Changed only through SetState, which also persists it for GetSavedState.
        /// </summary>
        public DurationState state { get; internal set; }
        public bool isNewGame = false;

        public GameDurationManager()
        {
        }

        public void BeginGameDuration(bool isNewGame)
        {
            this.isNewGame = isNewGame;
            // Calls made while RUNNING or PAUSED are ignored with a warning and change nothing,
            // including isNewGame-driven resets below.
            if (state == DurationState.RUNNING || state == DurationState.PAUSED)
            {
                Debug.LogWarning("[GameDuration] To start new duration state should be NOT_RUNNING or STOPPED.");
                return;
            }

            // A new game starts from no time, whatever total an abandoned game left stored.
            if (this.isNewGame)
            {
                SetTotalGameDuration(0);
            }

            // Recovers the unpaused stretch of a continued game. Example: start 1000, last
            // activity 61000, stored total 30000 gives 61000 - 1000 + 30000 = 90000.
            if (!this.isNewGame && !startedAtLeastOnce && GetSavedState() == DurationState.RUNNING)
            {
                long startTime = GameServices.GetDB().GetLong(GAME_START_TIME, 0);
                if (startTime > 0)
                {
                    long previousDurationMS = GetLastActivity() - startTime + GetTotalGameDuration();
                    SetTotalGameDuration(previousDurationMS);
                    Debug.Log("[GameDuration] Game is loaded from Data. Calculated previous total duration is: " + previousDurationMS);
                }
            }

            // The new start time marks the beginning of the next running stretch.
            GameServices.GetDB().SetLong(GAME_START_TIME, Util.GetUnixTimestampMS(), false);
            Debug.Log("[GameDuration] Game is started at: " + Util.GetUnixTimestampMS());

            SaveLastActivity();

            startedAtLeastOnce = true;
            SetState(DurationState.RUNNING);
        }

        public long CompleteGameDuration()
        {
            if (state == DurationState.NOT_RUNNING || state == DurationState.STOPPED)
            {
                Debug.LogWarning("[GameDuration] To complete current duration state should be RUNNING or PAUSED.");
                return 0L;
            }

            // Pausing folds the current stretch into the total; if already PAUSED, Pause only
            // warns and the stored total is used as is.
            PauseGameDuration();
            long durationMS = GetTotalGameDuration();

            GameServices.GetDB().SetLong(GAME_START_TIME, 0, false);
            SetTotalGameDuration(0);
            Debug.Log("[GameDuration] Game completed at: " + Util.GetUnixTimestampMS() + " Total Duration: " + durationMS);
            SetState(DurationState.STOPPED);

            return durationMS;
        }

        public void PauseGameDuration()
        {
            if (state != DurationState.RUNNING)
            {
                Debug.LogWarning("[GameDuration] To pause current duration state should be RUNNING.");
                return;
            }

            long startTime = GameServices.GetDB().GetLong(GAME_START_TIME, 0);
            // Example: start 10000, now 25000, stored total 5000 gives 25000 - 10000 + 5000 =
            // 20000.
            long totalDurationMS = Util.GetUnixTimestampMS() - startTime + GetTotalGameDuration();
            SetTotalGameDuration(totalDurationMS);

            SaveLastActivity();
            Debug.Log("[GameDuration] Game paused at: " + Util.GetUnixTimestampMS() + " Total Duration: " + totalDurationMS);
            SetState(DurationState.PAUSED);
        }

        public void ContinueGameDuration()
        {
            if (state != DurationState.PAUSED)
            {
                Debug.LogWarning("[GameDuration] To continue current duration state should be PAUSED.");
                return;
            }

            // A fresh start time keeps the paused interval out of the total.
            GameServices.GetDB().SetLong(GAME_START_TIME, Util.GetUnixTimestampMS(), false);
            SaveLastActivity();

            Debug.Log("[GameDuration] Game is continuing at: " + Util.GetUnixTimestampMS());
            SetState(DurationState.RUNNING);
        }

        public void SaveLastActivity()
        {
            GameServices.GetDB().SetLong(GAME_LAST_ACTIVITY, Util.GetUnixTimestampMS(), false);
        }

        public long GetLastActivity()
        {
            return GameServices.GetDB().GetLong(GAME_LAST_ACTIVITY, 0);
        }

        public void SetTotalGameDuration(long duration)
        {
            GameServices.GetDB().SetLong(GAME_DURATION, duration, false);
        }

        public long GetTotalGameDuration()
        {
            return GameServices.GetDB().GetLong(GAME_DURATION, 0);
        }

        private void SetState(DurationState state)
        {
            this.state = state;
            GameServices.GetDB().SetInt(GAME_DURATION_LAST_STATE, (int)state, false);
        }

        private DurationState GetSavedState()
        {
            DurationState savedState = DurationState.NOT_RUNNING;

            // -1 means no state was ever saved, which is read as NOT_RUNNING.
            int stateInt = GameServices.GetDB().GetInt(GAME_DURATION_LAST_STATE, -1);
            if (stateInt != -1)
            {
                savedState = (DurationState)stateInt;
            }

            return savedState;
        }
    }
}
