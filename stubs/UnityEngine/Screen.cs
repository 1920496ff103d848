// Stand-in for UnityEngine's Screen, Resolution and QualitySettings (Unity's engine and the display
// device are not available here). The screen keeps what it is set to and prints it, and the quality
// settings print what is set, as the Wwise stand-in prints what is posted; the screen's modes are
// the device's list.
namespace UnityEngine
{
    public struct Resolution
    {
        public int width;
        public int height;
    }

    public static class Screen
    {
        static Resolution current;
        static bool full;

        public static Resolution[] resolutions { get; } =
        {
            new Resolution { width = 1280, height = 720 },
            new Resolution { width = 1920, height = 1080 },
            new Resolution { width = 2560, height = 1440 },
        };

        public static bool fullScreen
        {
            set
            {
                full = value;
                Report();
            }
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            current = new Resolution { width = width, height = height };
            full = fullscreen;
            Report();
        }

        static void Report() => Debug.Log($"Screen: {current.width}x{current.height} {(full ? "full screen" : "windowed")}");
    }

    public static class QualitySettings
    {
        public static int vSyncCount
        {
            set => Debug.Log("QualitySettings: vSyncCount " + value);
        }

        public static void SetQualityLevel(int index) => Debug.Log("QualitySettings: level " + index);
    }
}
