/*
 * States of a game's play-time counter; NOT_RUNNING is the zero default.
 */
namespace Assets.Scripts.Game
{
    public enum DurationState
    {
        NOT_RUNNING = 0,
        RUNNING,
        PAUSED,
        STOPPED
    }
}
