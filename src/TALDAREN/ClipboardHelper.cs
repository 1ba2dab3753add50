/*
 * Copies text to the Android clipboard through Unity's Java bridge, using the current activity
 * cached when the class is first used. On any other platform ExportString returns without doing
 * anything. The Android major version decides between the old text-clipboard call and the ClipData
 * API run on the UI thread. The WebGL import _exportString is declared but not called here.
 */
using UnityEngine;
using System.Runtime.InteropServices;

namespace TALDAREN
{
    public class ClipboardHelper
    {
        static AndroidJavaClass unityPlayer;
        static AndroidJavaObject currentActivity;

        // WebGLへの記述
        [DllImport("__Internal")]
        private static extern void _exportString(string exportData);

        /// <summary>
        /// The static constructor runs once, before the first member is used. Off Android both
        /// fields stay null, which is why ExportString returns before it reads them.
        /// </summary>
        static ClipboardHelper()
        {
            if ( Application.platform == RuntimePlatform.Android )
            {
                unityPlayer = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
                currentActivity = unityPlayer.GetStatic<AndroidJavaObject>("currentActivity");
            }
        }

        // Android（Version確認）
        public static int GetAndroidVersion()
        {
            // Example: "Android OS 4.4.2 / API-19" is cut at the first '/' to "Android OS 4.4.2", and
            // its last space-separated word "4.4.2" gives 4. If the string has no number in that
            // place, int.Parse throws.
            string osStr = SystemInfo.operatingSystem;

            string[] aOsStr = osStr.Split( new char[] { '/' } );
            osStr = aOsStr[0].Trim();
            aOsStr = osStr.Split( new char[] { ' ' } );
            osStr = aOsStr[aOsStr.Length - 1];
            int osVer = int.Parse( osStr.Split( new char[] { '.' } )[0] );

            return osVer;
        }

        public static void ExportString( string exportData )
        {
            if ( Application.platform != RuntimePlatform.Android )
            {
                return;
            }

            int osVer = GetAndroidVersion();
            // Below major version 3 the clipboard service's setText is called directly on the
            // calling thread.
            if ( osVer < 3 )
            {
                AndroidJavaObject cManager = currentActivity.Call<AndroidJavaObject>( "getSystemService", "clipboard" );
                cManager.Call( "setText", exportData );
            }
            else
            {
                // The ClipData path is posted through runOnUiThread, so the copy runs on the
                // Android UI thread, possibly after ExportString has returned. exportData is
                // captured by the closure.
                currentActivity.Call( "runOnUiThread", new AndroidJavaRunnable( delegate ()
                {
                    // コピーする
                    AndroidJavaObject cManager = currentActivity.Call<AndroidJavaObject>( "getSystemService", "clipboard" );
                    AndroidJavaClass cData = new AndroidJavaClass( "android.content.ClipData" );
                    // "simple text" is the clip's label; the copied content is exportData.
                    AndroidJavaObject copiedData = cData.CallStatic<AndroidJavaObject>( "newPlainText", "simple text", exportData );
                    cManager.Call( "setPrimaryClip", copiedData );
                } ) );
            }
        }
    }
}
