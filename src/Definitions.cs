/*
 * Holds compile-time constants for build switches, time slicing, save-format version bounds,
 * quality level count and high-resolution screenshot size.
 */
using UnityEngine;

namespace Planetbase
{
    /// <summary>
    /// Constants class.
    /// </summary>
    public class Definitions
    {
        public const bool Debug = false;
        public const bool Profiling = false;
        public const bool ShowDebugText = true;

        public const string NamespacePrefix = "Planetbase.";
        public const int TimeSlicingFrames = 64;
        /// <summary>
        /// This works only while TimeSlicingFrames is a power of two: 64 - 1 = 63, so frame &amp;
        /// 63 cycles through 0..63 like frame % 64.
        /// </summary>
        public const int TimeSlicingMask = TimeSlicingFrames - 1;

        public const string VersionNumber = "1.2.1";

        public const int QualityLevels = 4;
        public const int FirstSavegameVersion = 8;
        public const int SavegameVersion = 11;

        public const string UnityVersion = "5.0.4";

        public const int HiResScreenshotWidth = 2560;
        public const int HiResScreenshotHeight = 1440;
    }
}
