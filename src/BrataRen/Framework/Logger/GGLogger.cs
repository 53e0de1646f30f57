/*
 * Builds LogWriter objects that prefix every message with the bracketed short type name, e.g.
 * "[AnalyticsService] ". The messages go to Unity's console at log, warning or error level.
 */
using System;

namespace BrataRen.Framework.Logger
{
    public static class GGLogger
    {
        //
        //  @param 'i_debugEnabled' - If false, Debug lines are dropped; the other levels always print.
        //
        public static LogWriter GetLogWriter(Type i_type, bool i_debugEnabled)
        {
            // Type.Name has no namespace, and for generic types it carries an arity suffix, e.g.
            // List`1.
            return new LogWriter("[" + i_type.Name + "] ", i_debugEnabled);
        }
    }

    public class LogWriter
    {
        private readonly string prefix;
        private readonly bool debugEnabled;

        /// <summary>
        /// The constructor is internal, so code outside the assembly can only obtain writers
        /// through GetLogWriter.
        /// </summary>
        internal LogWriter(string i_prefix, bool i_debugEnabled)
        {
            prefix = i_prefix;
            debugEnabled = i_debugEnabled;
        }

        public void Debug(string i_message)
        {
            if (debugEnabled)
            {
                UnityEngine.Debug.Log(prefix + i_message);
            }
        }

        public void Info(string i_message)
        {
            UnityEngine.Debug.Log(prefix + i_message);
        }

        public void Warning(string i_message)
        {
            UnityEngine.Debug.LogWarning(prefix + i_message);
        }

        public void Critical(string i_message)
        {
            UnityEngine.Debug.LogError(prefix + i_message);
        }
    }
}
