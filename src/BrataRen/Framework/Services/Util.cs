using System;
using System.Collections;
using System.Collections.Generic;
using BrataRen.Framework.SceneAttach;
using UnityEngine;

namespace BrataRen.Framework.Services
{
    public static class Util
    {
        // The clock: the Unix time at start-up plus the engine's real time since then (taken again
        // when the engine's time starts over).
        private static long startUnixMS;
        private static float lastRealtime = float.MaxValue;

        // EU members, the other EEA states (IS, LI, NO), and GB and CH, whose rules ask the same consent.
        private static readonly HashSet<string> eeaCountries = new HashSet<string>
        {
            "AT", "BE", "BG", "HR", "CY", "CZ", "DK", "EE", "FI", "FR", "DE", "GR", "HU", "IE", "IT", "LV", "LT",
            "LU", "MT", "NL", "PL", "PT", "RO", "SK", "SI", "ES", "SE", "IS", "LI", "NO", "GB", "CH"
        };

        public static long GetUnixTimestampMS()
        {
            float realtime = Time.realtimeSinceStartup;
            if (realtime < lastRealtime)
            {
                startUnixMS = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() - (long)(realtime * 1000);
            }
            lastRealtime = realtime;
            return startUnixMS + (long)(realtime * 1000);
        }

        // Seconds, same clock.
        public static double GetTime()
        {
            return GetUnixTimestampMS() / 1000.0;
        }

        // Calls the action after the delay in scaled time.
        public static void DelayedCall(float i_delay, Action i_action)
        {
            SceneAttachment.AttachCoroutine(delayed(i_delay, i_action));
        }

        //
        //  @param 'i_locale' - "de_DE" form; the country part decides, a bare language ("de") is not EEA.
        //
        public static bool IsEEAUser(string i_locale)
        {
            string[] parts = (i_locale ?? "").Split('_', '-');
            return parts.Length > 1 && eeaCountries.Contains(parts[parts.Length - 1].ToUpperInvariant());
        }

        private static IEnumerator delayed(float i_delay, Action i_action)
        {
            yield return new WaitForSeconds(i_delay);
            i_action();
        }
    }
}
