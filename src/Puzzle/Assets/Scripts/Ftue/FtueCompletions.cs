using UnityEngine;
using Newtonsoft.Json;

namespace QuameVio.Lannodex
{
    /// <summary>
    /// An easy way to show/hide ftues depending on if they've been previously completed or not.
    /// </summary>
    public static class FtueCompletions
    {
        /// <summary>
        /// Keys look like "MIVILIN_FTUE_COMPLETIONS-CameraMoves" for an ftue named CameraMoves.
        /// </summary>
        const string PREFIX = "MIVILIN_FTUE_COMPLETIONS";

        public static void SetComplete(Ftue ftue, bool complete = true)
        {
            var key = string.Format("{0}-{1}", PREFIX, ftue.name);
            var value = complete ? 1 : 0;

            // PlayerPrefs.SetInt does not write to disk by itself; Unity writes on
            // PlayerPrefs.Save or a clean quit.
            PlayerPrefs.SetInt(key, value);
        }

        public static bool GetComplete(Ftue ftue)
        {
            var key = string.Format("{0}-{1}", PREFIX, ftue.name);
            if (!PlayerPrefs.HasKey(key)) { return false; }

            // Only a stored 1 counts as complete; a stored 0 or a missing key gives false.
            return PlayerPrefs.GetInt(key) == 1;
        }
    }
}
