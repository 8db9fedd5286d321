/*
 * Holds the ad provider names that CAdsSystem reads at Init, grouped as Banners, StartSlot,
 * AfterBonus and ExitApp. SetDefaultProperties fills built-in lists. SetServerProperties can then
 * overwrite them from the GameSparks property Advertisements, using the entry for the app's bundle
 * identifier, or Default when there is none. One of these should finish before CAdsSystem.Init,
 * which reads the lists only once.
 */
using System;
using System.Collections.Generic;
using GameSparks.Api.Requests;
using GameSparks.Core;
using UnityEngine;

public class CAdsSystemProperties : CSingleton<CAdsSystemProperties>
{
    /// <summary>
    /// CAdsSystem's Get*Type methods match these names, and the server data uses them as keys, so a
    /// renamed value must change on both sides.
    /// </summary>
    public static string BannerAdMobID = "AdMob";
    public static string BannerMobFoxID = "MobFox";
    public static string InterChartboostID = "ChartboostDefault";
    public static string InterFacebookAdsID = "Facebook";
    public static string VideoAppLovinID = "AppLovin";
    public static string VideoUnityAdsID = "Unity";
    public static string VideoChartboostID = "ChartboostGameScreen";
    public static string StartAppID = "StartApp";


    private bool IsActive = true;
    private int ChangeBannerPeriod = 30;

    private bool m_IsActive = true;
    private int m_ChangeBannerPeriod = 30;
    private List<string> m_Banners = new List<string>();
    private List<string> m_StartSlot = new List<string>();
    private List<string> m_AfterBonus = new List<string>();
    private List<string> m_ExitApp = new List<string>();

    public event Action OnFinishedLoaded;

    /// <summary>
    /// Appends rather than replaces, so it expects empty lists; the order of the Add calls sets the
    /// default rotation order.
    /// </summary>
    public void SetDefaultProperties()
    {
        m_IsActive = IsActive;
        m_ChangeBannerPeriod = ChangeBannerPeriod;

        m_Banners.Add(BannerAdMobID);
        m_Banners.Add(BannerMobFoxID);
        m_StartSlot.Add(InterChartboostID);
        m_StartSlot.Add(InterFacebookAdsID);
        m_AfterBonus.Add(VideoAppLovinID);
        m_AfterBonus.Add(VideoUnityAdsID);
        m_AfterBonus.Add(VideoChartboostID);
        m_ExitApp.Add(StartAppID);
    }

    /// <summary>
    /// Reports false and leaves the current lists untouched when GameSparks is unavailable or the
    /// request fails. Active is applied before the groups because FillProperties empties every
    /// group when it is false.
    /// </summary>
    public void SetServerProperties(Action<bool> _Callback)
    {
        if (!GS.Available)
        {
            _Callback(false);
            return;
        }

        new GetPropertyRequest().SetPropertyShortCode("Advertisements").Send((PropertyResponse) =>
        {
            if (PropertyResponse.HasErrors)
            {
                _Callback(false);
                return;
            }

            string _BundleIdentifier = Application.bundleIdentifier;
            GSData _AdvertisementsData = PropertyResponse.Property;
            GSData _PropertyData = _AdvertisementsData.ContainsKey(_BundleIdentifier) ? _AdvertisementsData.GetGSData(_BundleIdentifier) : _AdvertisementsData.GetGSData("Default");

            m_IsActive = _PropertyData.GetBoolean("Active").Value;
            m_ChangeBannerPeriod = _PropertyData.GetInt("ChangeBannerPeriod").Value;
            FillProperties(_PropertyData.GetGSData("Banners"), m_Banners);
            FillProperties(_PropertyData.GetGSData("StartSlot"), m_StartSlot);
            FillProperties(_PropertyData.GetGSData("AfterBonus"), m_AfterBonus);
            FillProperties(_PropertyData.GetGSData("ExitApp"), m_ExitApp);

            _Callback(true);
        });
    }

    public bool IsAdsActive()
    {
        return m_IsActive;
    }

    public int GetChangeBannerPeriod()
    {
        return m_ChangeBannerPeriod;
    }

    /// <summary>
    /// Returns the stored list itself, so a caller's edits change these properties. An unknown
    /// group name gives null.
    /// </summary>
    public List<string> GetProperties(string _GroupID)
    {
        switch (_GroupID)
        {
            case "Banners":
                return m_Banners;

            case "StartSlot":
                return m_StartSlot;

            case "AfterBonus":
                return m_AfterBonus;
            case "ExitApp":
                return m_ExitApp;
        }

        return null;
    }

    /// <summary>
    /// A group missing from the server keeps its current list, so defaults survive. Otherwise the
    /// list is rebuilt from keys whose value is boolean true, so a false or non-boolean value drops
    /// that provider. When ads are inactive, the list is left empty.
    /// </summary>
    private void FillProperties(GSData _Data, List<string> _Properties)
    {
        if (_Data == null) return;

        _Properties.Clear();

        if (!m_IsActive) return;

        foreach (var item in _Data.BaseData)
            if ((item.Value.GetType() == typeof(bool)) && ((bool)item.Value))
                _Properties.Add(item.Key);
    }

    private void FinishedLoaded()
    {
        if (OnFinishedLoaded != null)
            OnFinishedLoaded();
    }
}
