/*
 * Opens the official community on Android. If the community app's package has a launch intent, it
 * sends a VIEW intent with a deep link to the category; otherwise it opens the category's web page
 * in the browser. Java objects sit in using blocks so their references are released.
 */
using System;
using UnityEngine;


//Wrapper for official community
//adding os differentiation
public class CommunityBridge 
{
    private static void OpenOfficialCommunity_android()
    {
        using (var player = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
        using (var activity = player.GetStatic<AndroidJavaObject>("currentActivity"))
        using (var packageManager = activity.Call<AndroidJavaObject>("getPackageManager"))
        {
            AndroidJavaObject intentLobi = null;
            // An exception from the package lookup is treated like a missing app and falls through
            // to the web page.
            try
            {
                intentLobi = packageManager.Call<AndroidJavaObject>("getLaunchIntentForPackage", "com.beltelio.nakamap");
            }catch(Exception)
            {
            }

            if (intentLobi == null)
            {
            	Application.OpenURL(String.Format("https://web.lobi.co/category/{0}", "155566"));
            }
            else
            {
                // The launch intent only shows the app is installed and is released at once; a
                // separate VIEW intent carries the deep link.
                intentLobi.Dispose();

                using (var intent = new AndroidJavaObject("android.content.Intent"))
                using (var uri = new AndroidJavaClass("android.net.Uri"))
                {
                    string url = string.Format("lobi://public_groups_tree?category={0}", "155566");
                    intent.Call<AndroidJavaObject>("setAction", "android.intent.action.VIEW");
                    intent.Call<AndroidJavaObject>("setData", uri.CallStatic<AndroidJavaObject>("parse", url));
                    activity.Call("startActivity", intent);
                }
            }
        }
    }

    /// <summary>
    /// Public entry point; it takes the Android path with no platform check.
    /// </summary>
    public static void officialCommunityHandler()
    {
        OpenOfficialCommunity_android();
    }

}
