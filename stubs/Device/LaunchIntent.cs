// Stand-in for the Android device: the intent the app was started with, whose data is the link
// (deep link) that opened it, e.g. "cardgame://open?promo=ABC".
using System;

namespace Device
{
    public static class LaunchIntent
    {
        /// <summary>The environment variable the link is read from when the host has set none.</summary>
        public const string EnvironmentVariable = "GAME_LAUNCH_LINK";

        static string data;
        static bool hostSet;

        /// <summary>The link the program was started with (null when none): what the host set, as a
        /// tapped link would; otherwise the environment variable.</summary>
        public static string Data
        {
            get { return hostSet ? data : Environment.GetEnvironmentVariable(EnvironmentVariable); }
            set { data = value; hostSet = true; }
        }
    }
}
