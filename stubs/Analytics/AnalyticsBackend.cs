// Stand-in for the analytics backend (the SDK that sends events to a server): prints each event on
// one line, "[Analytics] type k=v k=v", and keeps nothing.
using System;
using System.Collections.Generic;
using System.Linq;

namespace BrataRen.Framework.Services.Analytics
{
    public static class AnalyticsBackend
    {
        public static void Send(string i_type, IDictionary<string, string> i_parameters)
        {
            Console.WriteLine("[Analytics] " + i_type + string.Concat((i_parameters ?? new Dictionary<string, string>()).Select(p => " " + p.Key + "=" + p.Value)));
        }
    }
}
