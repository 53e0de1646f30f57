/*
 * A synchronous publish-subscribe bus: subscribers register per Topic, and Publish calls each
 * one's OnEvent in turn before returning, with the Event carrying a topic and a string-keyed
 * payload whose keys each topic's publishers and subscribers agree on.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.Component.MBus
{
    public enum Topic
    {
        BlocksPlace,
        DestroyLine,
        ScoreUpdate,
        PieceTrayNew,
        PieceTrayRemove,
        GameOver,
        GameContinue
    }

    public interface Subscriber
    {
        void OnEvent(Event e);
    }

    public class Event
    {
        public Topic Topic { get; private set; }
        public Dictionary<string, object> Data { get; private set; }

        public Event(Topic topic, object sender, Dictionary<string, object> data)
        {
            Topic = topic;
            Data = data;
        }
    }

    /// <summary>
    /// Delivers each event to the subscribers of its topic, in subscription order.
    /// </summary>
    public class MessageBus
    {
        private readonly Dictionary<Topic, List<Subscriber>> _subscribers = new Dictionary<Topic, List<Subscriber>>();

        public void Subscribe(Topic topic, Subscriber subscriber)
        {
            // A topic's list is made on its first subscriber.
            if (!_subscribers.ContainsKey(topic))
            {
                _subscribers[topic] = new List<Subscriber>();
            }
            // Subscribing twice adds the subscriber twice, so it gets each event twice.
            _subscribers[topic].Add(subscriber);
        }

        public void Unsubscribe(Topic topic, Subscriber subscriber)
        {
            if (_subscribers.ContainsKey(topic))
            {
                // Removes only the first occurrence; an unknown topic or subscriber is ignored.
                _subscribers[topic].Remove(subscriber);
            }
        }

        public void Publish(Event e)
        {
            // A topic with no subscribers drops the event.
            if (_subscribers.ContainsKey(e.Topic))
            {
                // A copy, so a subscriber may unsubscribe while handling.
                foreach (Subscriber subscriber in _subscribers[e.Topic].ToArray())
                {
                    subscriber.OnEvent(e);
                }
            }
        }
    }
}
