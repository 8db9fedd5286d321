/*
 * Stand-in for the MobFox SDK for Unity (class MobFox): createBanner answers at once with
 * onBannerAdLoadedEvent when MobFox.Fills (default true), else onBannerAdFailedEvent.
 */
using System;
using UnityEngine;

public static class MobFox
{
    public enum BannerAlignment
    {
        TopCenter
    }

    #region Public Methods

    public static bool Fills = true;

    public static event Action onBannerAdLoadedEvent;
    public static event Action onBannerAdFailedEvent;

    public static void createBanner(string _InventoryHash, BannerAlignment _Alignment, int _Width, int _Height)
    {
        Engine.Output("[MobFox] createBanner " + _Width + "x" + _Height + " " + _Alignment + (Fills ? string.Empty : " (no fill)"));
        Action Event = Fills ? onBannerAdLoadedEvent : onBannerAdFailedEvent;
        if (Event != null)
        {
            Event();
        }
    }

    public static void destroyBanner()
    {
        Engine.Output("[MobFox] destroyBanner");
    }

    public static void Reset()
    {
        Fills = true;
        onBannerAdLoadedEvent = null;
        onBannerAdFailedEvent = null;
    }

    #endregion
}
