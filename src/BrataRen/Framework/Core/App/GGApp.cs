/*
 * Holds app-wide settings as mutable statics: the app id, the platform name used to fill empty
 * request platforms, and the environment. AppVersion reads Unity's Application.version on each
 * access.
 */
using System;
using UnityEngine;

namespace BrataRen.Framework.Core.App
{
    public enum GGEnvironment
    {
        [Obsolete("Unset environment: use STAGING or PRODUCTION.")]
        UNKNWON,
        STAGING,
        PRODUCTION
    }

    public static class GGApp
    {
        public static string AppID = "blockpuzzle";

        public static string PlatformStr = "android";

        public static GGEnvironment Environment = GGEnvironment.PRODUCTION;

        public static string AppVersion
        {
            get { return Application.version; }
        }
    }
}
