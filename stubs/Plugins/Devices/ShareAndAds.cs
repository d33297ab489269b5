// Stand-in for Ultimate Mobile's share sheet (UM_ShareUtility) and for the ad network
// (UnityEngine.Advertisements): both log and keep what was asked; ads never pay or grant anything.
using UnityEngine;

public static class UM_ShareUtility
{
    /// <summary>Host: the last share asked for (null before any).</summary>
    public static string HostLastCaption, HostLastMessage;
    public static Texture2D HostLastTexture;
    public static int HostShareCount;

    public static void ShareMedia(string caption, string message, Texture2D texture)
    {
        HostLastCaption = caption;
        HostLastMessage = message;
        HostLastTexture = texture;
        HostShareCount++;
        Debug.Log("Share sheet: '" + caption + "' / '" + message + "'" + (texture != null ? " with image" : ""));
    }
}

namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        /// <summary>Host: how many ads were shown.</summary>
        public static int HostShownCount;

        public static bool IsReady() { return true; }

        public static void Show()
        {
            HostShownCount++;
            Debug.Log("Ad shown");
        }
    }
}
