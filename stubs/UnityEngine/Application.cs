// Stand-in for UnityEngine.Application: the persistent data folder (UNITY_PERSISTENT_DATA_PATH, else
// a folder under the user's local application data) and the requested frame rate.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                    path = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData, Environment.SpecialFolderOption.Create), "GameStandIn");
                Directory.CreateDirectory(path);
                return path;
            }
        }

        /// <summary>Kept only: frames are stepped by the host at 1/60 s of game time.</summary>
        public static int targetFrameRate { get; set; }
    }
}
