/*
 * Stand-in for the AppLovin SDK for Unity (class AppLovin): a preloaded interstitial, there when
 * AppLovin.Fills (default true).
 */
using UnityEngine;

public static class AppLovin
{
    #region Private Fields

    private static bool m_HasPreloaded;

    #endregion

    #region Public Methods

    public static bool Fills = true;

    public static void InitializeSdk()
    {
        Engine.Output("[AppLovin] InitializeSdk");
    }

    public static void PreloadInterstitial()
    {
        Engine.Output("[AppLovin] PreloadInterstitial" + (Fills ? string.Empty : " (no fill)"));
        // In the SDK the interstitial loads over the network, so HasPreloadedInterstitial turns
        // true only some time after this call.
        m_HasPreloaded = Fills;
    }

    public static bool HasPreloadedInterstitial()
    {
        return m_HasPreloaded;
    }

    public static void ShowInterstitial()
    {
        Engine.Output("[AppLovin] ShowInterstitial");
        m_HasPreloaded = false;
    }

    public static void Reset()
    {
        Fills = true;
        m_HasPreloaded = false;
    }

    #endregion
}
