/*
 * Keeps the running score from the bus: placed blocks add their count, cleared lines add a
 * triangular bonus, and every change is published back as ScoreUpdate with the new total.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game.Component.Controllers
{
    /// <summary>
    /// One point per placed block; n lines cleared by one move give 10 * (1 + 2 + ... + n).
    /// </summary>
    public class ScoreController : Subscriber
    {
        private readonly MessageBus _bus;
        private int _score;

        public ScoreController(MessageBus bus, int startingScore)
        {
            _bus = bus;
            // startingScore lets a resumed game go on from its saved score.
            _score = startingScore;
            _bus.Subscribe(Topic.BlocksPlace, this);
            _bus.Subscribe(Topic.DestroyLine, this);
        }

        public int GetScore()
        {
            return _score;
        }

        public void OnEvent(Event e)
        {
            if (e.Topic == Topic.BlocksPlace)
            {
                _score += (int)e.Data["count"];
            }
            else
            {
                int lines = ((List<List<GridBlock>>)e.Data["strings"]).Count;
                // Two lines give 10 * 2 * 3 / 2 = 30; three give 60.
                _score += 10 * lines * (lines + 1) / 2;
            }
            _bus.Publish(new Event(Topic.ScoreUpdate, this, new Dictionary<string, object> { { "score", _score } }));
        }
    }
}
