/*
 * Stand-in for Facebook's Audience Network SDK for Unity (AudienceNetwork.InterstitialAd).
 * LoadAd answers at once: InterstitialAdDidLoad when InterstitialAd.Fills (default true), else
 * InterstitialAdDidFailWithError.
 */
using System;
using UnityEngine;

namespace AudienceNetwork
{
    public class InterstitialAd : IDisposable
    {
        #region Private Fields

        private string m_PlacementId;
        private bool m_IsLoaded;

        #endregion

        #region Public Methods

        public static bool Fills = true;

        public Action InterstitialAdDidLoad { get; set; }
        public Action<string> InterstitialAdDidFailWithError { get; set; }

        public InterstitialAd(string _PlacementId)
        {
            m_PlacementId = _PlacementId;
        }

        public void Register(GameObject _GameObject)
        {
        }

        public void LoadAd()
        {
            Engine.Output("[AudienceNetwork] LoadAd " + m_PlacementId + (Fills ? string.Empty : " (no fill)"));
            m_IsLoaded = Fills;
            // The SDK raises these callbacks later, after its network request, so they may not
            // have run when LoadAd returns.
            if (Fills && (InterstitialAdDidLoad != null))
            {
                InterstitialAdDidLoad();
            }
            else if (!Fills && (InterstitialAdDidFailWithError != null))
            {
                InterstitialAdDidFailWithError("No fill");
            }
        }

        public bool IsValid()
        {
            return m_IsLoaded;
        }

        public bool Show()
        {
            Engine.Output("[AudienceNetwork] Show " + m_PlacementId);
            bool WasLoaded = m_IsLoaded;
            m_IsLoaded = false;
            return WasLoaded;
        }

        public void Dispose()
        {
            m_IsLoaded = false;
        }

        public static void Reset()
        {
            Fills = true;
        }

        #endregion
    }
}
