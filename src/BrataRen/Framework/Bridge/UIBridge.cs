/*
 * Maps each UIEvent or GameEvent member to a dispatcher key and forwards adding, removing and
 * publishing straight to EventDispatcher. Both sides therefore share EventDispatcher's single
 * global listener table, so neither needs a reference to the other.
 */
using System;
using System.Collections.Generic;
using BrataRen.Framework.Core.EventSystem;

namespace BrataRen.Framework.Bridge
{
    /// <summary>
    /// The dispatcher key is built from the member name, so renaming a member changes its key, and
    /// any raw-string listener for the old name stops matching.
    /// </summary>
    public enum UIEvent
    {
        BackClicked,
        PauseClicked,
        PauseMenuDismissed,
        PlayClicked,
        UIEnableChanged,
        EndGame,
        LoadFromSave,
        GameCleanStart
    }

    public enum GameEvent
    {
        ScoreUpdate,
        GameStarted,
        GameLost,
        GoHomeFromGameOverPanel,
        HideGameOverPanel
    }

    //
    //  Events between the game and its UI, carried by the EventDispatcher under "UIEvent.X" / "GameEvent.X".
    //
    public static class UIBridge
    {
        /// <summary>
        /// Listeners added through the bridge stay until removed, because i_once is left at its
        /// default of false.
        /// </summary>
        public static void AddListener(UIEvent i_event, EventDispatcher.EventDispatchAction i_handler) { EventDispatcher.AddEventListener(key(i_event), i_handler); }

        public static void AddListener(GameEvent i_event, EventDispatcher.EventDispatchAction i_handler) { EventDispatcher.AddEventListener(key(i_event), i_handler); }

        /// <summary>
        /// RemoveAll drops every registration of an equal delegate under this key, including
        /// duplicates added more than once.
        /// </summary>
        public static void RemoveListener(UIEvent i_event, EventDispatcher.EventDispatchAction i_handler) { EventDispatcher.RemoveEventListener(key(i_event), i_handler); }

        public static void RemoveListener(GameEvent i_event, EventDispatcher.EventDispatchAction i_handler) { EventDispatcher.RemoveEventListener(key(i_event), i_handler); }

        public static void PublishEvent(UIEvent i_event, Dictionary<string, object> i_payload = null) { publish(i_event, i_payload); }

        public static void PublishEvent(GameEvent i_event, Dictionary<string, object> i_payload = null) { publish(i_event, i_payload); }

        // Handlers always get a payload, empty when none was given.
        private static void publish(Enum i_event, Dictionary<string, object> i_payload)
        {
            EventDispatcher.DispatchEvent(key(i_event), i_payload ?? new Dictionary<string, object>());
        }

        private static string key(Enum i_event)
        {
            // For example, UIEvent.PlayClicked gives "UIEvent.PlayClicked". Enum's ToString yields
            // the member name, or a bare number for a value with no member.
            return i_event.GetType().Name + "." + i_event;
        }
    }
}
