// Stand-ins for the Java classes the game calls through AndroidJavaClass/AndroidJavaObject: the localization helper,
// the analytics plug-in's activity hooks and the code tracker's Java bridge.
using System;
using System.Globalization;
using Zappar;

namespace UnityEngine.AndroidStandIns
{
    /// <summary>The device's language, from this machine's culture (an invariant culture reads as English).</summary>
    internal class CuriousLocalization
    {
        public string GetSystemLanguageShort()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            return culture.Name == "" ? "en" : culture.TwoLetterISOLanguageName;
        }

        public string GetSystemLanguage()
        {
            CultureInfo culture = CultureInfo.CurrentUICulture;
            return culture.Name == "" ? "en" : culture.Name;
        }
    }

    /// <summary>The analytics plug-in's Java side: the session closes on pause and opens again on resume.</summary>
    internal class LocalyticsPlugin
    {
        private static readonly LocalyticsPlugin plugin = new LocalyticsPlugin();

        public static LocalyticsPlugin instance()
        {
            return plugin;
        }

        public static void onPause()
        {
            Console.WriteLine("analytics: session closed");
        }

        public static void onResume()
        {
            Console.WriteLine("analytics: session opened");
        }
    }

    /// <summary>The code tracker's Java side: starts and stops the camera of the native tracker.</summary>
    internal class ZapparBridge
    {
        private static readonly ZapparBridge bridge = new ZapparBridge();

        /// <summary>Landscape left, the game's orientation, in the tracker's numbering.</summary>
        private const int LandscapeLeft = 1;

        public static ZapparBridge instance()
        {
            return bridge;
        }

        public void init()
        {
            TrackerStandIn.Register();
        }

        /// <summary>Camera and storage permissions are granted here, so the message is never shown.</summary>
        public bool isZapparAvailable(string message)
        {
            return true;
        }

        public void StartCameraTracking(int whichCamera)
        {
            TrackerStandIn.StartCameraTracking(whichCamera);
        }

        public void StopCameraTracking()
        {
            TrackerStandIn.StopCameraTracking();
        }

        public void UpdateOrientation()
        {
            TrackerStandIn.UpdateCameraOrientation(LandscapeLeft);
        }
    }
}
