/*
 * Holds the version string and update link read from update-check JSON.
 */
using System;

namespace WebFlashHub
{
    [Serializable]
    public class AppUpdateVersion
    {
        public string version { get; set; }
        public string link_update { get; set; }
    }

}
