// Stand-in for the Standalone File Browser (SFB.StandaloneFileBrowser): stands for the file dialog, which the user cancels (no path is chosen).
using UnityEngine;

namespace SFB
{
    public static class StandaloneFileBrowser
    {
        public static string[] OpenFilePanel(string title, string directory, string extension, bool multiselect)
        {
            Debug.Log("StandaloneFileBrowser: open file \"" + title + "\" -> (cancelled)");
            return new string[0];
        }
    }
}
