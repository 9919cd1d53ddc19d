// Stand-in for the camera side of the code tracker: hands the native stand-in (zapparTexturePtr) a pointer that plays
// the engine's UnitySendMessage, and lets the start's `scan CODE` put a code in front of the camera.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using UnityEngine;

namespace Zappar
{
    public static class TrackerStandIn
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        private delegate void SendMessageFn(IntPtr objectName, IntPtr methodName, IntPtr message);

        // Kept in a field so the collector leaves the pointer the native side holds alone.
        private static readonly SendMessageFn sendMessage = DeliverMessage;

        [DllImport("zapparTexturePtr")]
        private static extern void RegisterSendMessage(SendMessageFn fn);

        [DllImport("zapparTexturePtr")]
        private static extern int SeeCode(string code);

        [DllImport("zapparTexturePtr")]
        private static extern void CleanUpUnityTexture();

        [DllImport("zapparTexturePtr")]
        internal static extern void StartCameraTracking(int whichCamera);

        [DllImport("zapparTexturePtr")]
        internal static extern void StopCameraTracking();

        [DllImport("zapparTexturePtr")]
        internal static extern void UpdateCameraOrientation(int orientation);

        private static bool registered;

        /// <summary>Called by the tracker bridge's init: lets the native side send messages (once per process).</summary>
        internal static void Register()
        {
            if (registered)
            {
                return;
            }
            registered = true;
            RegisterSendMessage(sendMessage);
            EngineHost.Resetting += CleanUpUnityTexture;
        }

        /// <summary>The camera sees CODE: the native tracker sends its detection message to the game object it was
        /// initialised with. False when no tracker is initialised with its camera running.</summary>
        public static bool Scan(string code)
        {
            return SeeCode(code) != 0;
        }

        private static void DeliverMessage(IntPtr objectName, IntPtr methodName, IntPtr message)
        {
            string name = Marshal.PtrToStringUTF8(objectName);
            try
            {
                GameObject target = GameObject.Find(name);
                if (target == null)
                {
                    Debug.Log("tracker: no object " + name + " to send to");
                    return;
                }
                target.SendMessage(Marshal.PtrToStringUTF8(methodName), Marshal.PtrToStringUTF8(message));
            }
            catch (Exception e)
            {
                Debug.LogException(e is TargetInvocationException ? e.InnerException : e);
            }
        }
    }
}
