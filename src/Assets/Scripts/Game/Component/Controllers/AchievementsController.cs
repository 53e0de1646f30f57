/*
 * Turns each DestroyLine event into stars: the number of cleared lines in the event's "strings"
 * list is earned at once, so a move clearing two lines earns two stars.
 */
using System.Collections.Generic;
using Assets.Scripts.Game.Component.Grid;
using Assets.Scripts.Game.Component.MBus;
using BrataRen.Framework.Services;
using Event = Assets.Scripts.Game.Component.MBus.Event;

namespace Assets.Scripts.Game.Component.Controllers
{
    /// <summary>
    /// Earns one star per cleared line.
    /// </summary>
    public class AchievementsController : Subscriber
    {
        public AchievementsController(MessageBus bus)
        {
            bus.Subscribe(Topic.DestroyLine, this);
        }

        public void OnEvent(Event e)
        {
            GameServices.GetStarService().EarnStars(((List<List<GridBlock>>)e.Data["strings"]).Count);
        }
    }
}
