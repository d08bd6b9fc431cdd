// Stand-in for the Standalone File Browser (SFB.StandaloneFileBrowser): stands for the file dialog; the chosen path comes from GAME_FILE_DIALOG.
using System;
using UnityEngine;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        /// <summary>The path the user "picks": the GAME_FILE_DIALOG environment variable, or nothing (cancelled).</summary>
        static string Chosen(string what, string title)
        {
            string path = Environment.GetEnvironmentVariable("GAME_FILE_DIALOG") ?? string.Empty;
            Debug.Log("StandaloneFileBrowser: " + what + " \"" + title + "\" -> " + (path.Length > 0 ? path : "(cancelled)"));
            return path;
        }

        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            string path = Chosen("open file", title);
            return path.Length > 0 ? new[] { path } : new string[0];
        }

        public static string[] OpenFilePanel(string title, string directory, ExtensionFilter[] extensions, bool multiselect)
        {
            return OpenFilePanel(title, directory, string.Empty, multiselect);
        }

        public static string SaveFilePanel(string title, string directory, string defaultName, string extension)
        {
            return Chosen("save file", title);
        }
    }
}
