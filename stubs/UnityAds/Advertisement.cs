/*
 * Stand-in for Unity Ads (UnityEngine.Advertisements.Advertisement): an ad is ready when
 * Advertisement.Fills (default true).
 */
namespace UnityEngine.Advertisements
{
    public static class Advertisement
    {
        public static bool Fills = true;

        public static bool IsReady()
        {
            return Fills;
        }

        public static void Show()
        {
            Engine.Output("[UnityAds] Show");
        }

        public static void Reset()
        {
            Fills = true;
        }
    }
}
