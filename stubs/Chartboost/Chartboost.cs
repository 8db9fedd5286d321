/*
 * Stand-in for the Chartboost SDK for Unity (ChartboostSDK): interstitials cached and shown per
 * location. cacheInterstitial answers at once: didCacheInterstitial when Chartboost.Fills (default
 * true), else didFailToLoadInterstitial.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ChartboostSDK
{
    public class CBLocation
    {
        public static readonly CBLocation Default = new CBLocation("Default");
        public static readonly CBLocation GameScreen = new CBLocation("GameScreen");

        private string m_Name;

        private CBLocation(string _Name)
        {
            m_Name = _Name;
        }

        public override string ToString()
        {
            return m_Name;
        }
    }

    public enum CBImpressionError
    {
        Internal,
        NoAdFound
    }

    public static class Chartboost
    {
        #region Private Fields

        private static HashSet<CBLocation> m_Cached = new HashSet<CBLocation>();

        #endregion

        #region Public Methods

        public static bool Fills = true;

        public static event Action<CBLocation> didCacheInterstitial;
        public static event Action<CBLocation, CBImpressionError> didFailToLoadInterstitial;

        public static void cacheInterstitial(CBLocation _Location)
        {
            Engine.Output("[Chartboost] cacheInterstitial " + _Location + (Fills ? string.Empty : " (no fill)"));
            // The SDK fires these events later, once its download ends, so they may not have fired
            // when cacheInterstitial returns.
            if (Fills)
            {
                m_Cached.Add(_Location);
                if (didCacheInterstitial != null)
                {
                    didCacheInterstitial(_Location);
                }
            }
            else if (didFailToLoadInterstitial != null)
            {
                didFailToLoadInterstitial(_Location, CBImpressionError.NoAdFound);
            }
        }

        public static bool hasInterstitial(CBLocation _Location)
        {
            return m_Cached.Contains(_Location);
        }

        public static void showInterstitial(CBLocation _Location)
        {
            Engine.Output("[Chartboost] showInterstitial " + _Location);
            m_Cached.Remove(_Location);
        }

        public static void Reset()
        {
            Fills = true;
            m_Cached.Clear();
            didCacheInterstitial = null;
            didFailToLoadInterstitial = null;
        }

        #endregion
    }
}
