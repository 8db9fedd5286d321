/*
 * Stand-in for the StartApp SDK for Unity (StartApp.StartAppWrapper): banners added and removed,
 * and the ad shown on the back button, which shows an ad when StartAppWrapper.Fills (default true).
 */
using UnityEngine;

namespace StartApp
{
    public static class StartAppWrapper
    {
        public enum BannerType
        {
            STANDARD,
            THREED
        }

        public enum BannerPosition
        {
            BOTTOM,
            TOP
        }

        #region Public Methods

        public static bool Fills = true;

        public static void addBanner(BannerType _Type, BannerPosition _Position)
        {
            Engine.Output("[StartApp] addBanner " + _Type + " " + _Position + (Fills ? string.Empty : " (no fill)"));
        }

        public static void removeBanner(BannerPosition _Position)
        {
            Engine.Output("[StartApp] removeBanner " + _Position);
        }

        public static void loadAd()
        {
            Engine.Output("[StartApp] loadAd");
        }

        /// <summary>
        /// Shows an ad when one fills; answers whether it did.
        /// </summary>
        public static bool onBackPressed(string _AdTag)
        {
            Engine.Output("[StartApp] onBackPressed" + (Fills ? " shows an ad" : " (no fill)"));
            return Fills;
        }

        public static void Reset()
        {
            Fills = true;
        }

        #endregion
    }
}
