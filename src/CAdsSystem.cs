/*
 * Drives the game's ads from provider lists held by CAdsSystemProperties, which must be filled
 * before Init runs. Init turns the configured names into enum lists, wires provider callbacks,
 * picks a banner size, and starts the banner rotation and one start-up interstitial. Rotation
 * positions live in UserManager.Instance as m_BannerIndex, m_InterstitialIndex and m_VideoIndex,
 * and each wraps modulo its list length. Interstitials load asynchronously, so load callbacks call
 * back into ShowInterstitial or TryShowInterstitial. Banners reschedule themselves through a
 * coroutine until Shutdown clears m_NeedChangeBanner.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using admob;
using AudienceNetwork;
using ChartboostSDK;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video providers; VT_Invalid marks a configured name that matched no provider, and Init
/// filters it out.
/// </summary>
public enum EVideoType
{
    VT_Invalid,
    VT_AppLovin,
    VT_UnityAds,
    VT_Chartboost
}

/// <summary>
/// Top banner providers in rotation; BT_Invalid is never stored in m_BannerTypes.
/// </summary>
public enum EBannerType
{
    BT_Invalid,
    BT_AdMob,
    BT_MobFox
}

public enum EInterstitialType
{
    IT_Invalid,
    IT_Chartboost,
    IT_FacebookAds
}


public class CAdsSystem : MonoBehaviour
{

    public Text DebugText;


    /// <summary>
    /// Diagonal in inches at or above which IsTablet picks the larger banner size.
    /// </summary>
    private float TabletDisplayDiagonal = 7.0f;

    public string FacebookAdsID = "YOUR_FACEBOOK_PLACEMENT_ID";

    public string AdMobBannerID = "YOUR_ADMOB_BANNER_ID";
    public string MobFoxBannerID = "YOUR_MOBFOX_INVENTORY_HASH";

    private int PhoneBannerWidth = 320;
    private int PhoneBannerHeight = 50;

    private int TabletBannerWidth = 728;
    private int TabletBannerHeight = 90;


    /// <summary>
    /// Gate for the banner rotation chain: ShowBanner runs and reschedules itself only while this
    /// is true. Shutdown sets it false, which ends the chain at the next timer tick.
    /// </summary>
    private bool m_NeedChangeBanner = false;
    private int m_BannerWidth = 0;
    private int m_BannerHeight = 0;

    private bool m_IsAdsActive = true;
    List<EBannerType> m_BannerTypes = new List<EBannerType>();
    List<EInterstitialType> m_InterstitialTypes = new List<EInterstitialType>();
    List<EVideoType> m_VideoTypes = new List<EVideoType>();

    private InterstitialAd m_FacebookAds;
    /// <summary>
    /// Set by the public ShowInterstitial and cleared by the first private ShowInterstitial. As a
    /// result, only one interstitial is shown per request, even if several providers finish loading
    /// later.
    /// </summary>
    private bool m_CanShowInterstitialAds = false;
    /// <summary>
    /// Interstitial load failures since the last ShowInterstitial; fallback stops once this reaches
    /// the number of configured providers.
    /// </summary>
    private int m_FailedLoadingInterstitialAdCount = 0;

    private int m_FailedLoadingBannerCount = 0;

    private int m_ChangeBannerPeriod = 0;

    private float m_AdmobShowLastTime = 0.0f;

    /// <summary>
    /// Reads the property lists only once, so CAdsSystemProperties must be filled first. Names that
    /// map to no known provider are skipped, so a list of unknown names leaves that ad kind
    /// disabled.
    /// </summary>
    public void Init()
    {
        m_IsAdsActive = CAdsSystemProperties.Instance.IsAdsActive();
        m_ChangeBannerPeriod = CAdsSystemProperties.Instance.GetChangeBannerPeriod();

        List<string> bannerProperties = CAdsSystemProperties.Instance.GetProperties("Banners");
        foreach (string propertyName in bannerProperties)
        {
            EBannerType adsType = GetBannerType(propertyName);
            if (adsType == EBannerType.BT_Invalid) continue;
            m_BannerTypes.Add(adsType);
        }

        List<string> interstitialProperties = CAdsSystemProperties.Instance.GetProperties("StartSlot");
        foreach (string propertyName in interstitialProperties)
        {
            EInterstitialType adsType = GetInterstitialType(propertyName);
            if (adsType == EInterstitialType.IT_Invalid) continue;
            m_InterstitialTypes.Add(adsType);
        }

        List<string> videoProperties = CAdsSystemProperties.Instance.GetProperties("AfterBonus");
        foreach (string propertyName in videoProperties)
        {
            EVideoType adsType = GetVideoType(propertyName);
            if (adsType == EVideoType.VT_Invalid) continue;
            m_VideoTypes.Add(adsType);
        }

        AppLovin.InitializeSdk();
        AppLovin.PreloadInterstitial();

        Chartboost.didCacheInterstitial += OnChartboostLoadComplete;
        Chartboost.didFailToLoadInterstitial += OnChartboostLoadFailed;

        m_FacebookAds = new InterstitialAd(FacebookAdsID);
        m_FacebookAds.Register(gameObject);

        m_FacebookAds.InterstitialAdDidLoad = delegate ()
        {
            ShowInterstitial(EInterstitialType.IT_FacebookAds);
        };
        // On a Facebook load failure, falls back to the provider after the one ShowInterstitial
        // chose; the stored index itself is not advanced. With two providers, the first failure
        // makes the count 1, below 2, so the other provider is tried; a second failure makes it 2
        // and the chain stops.
        m_FacebookAds.InterstitialAdDidFailWithError = delegate (string error)
        {
            if (++m_FailedLoadingInterstitialAdCount < m_InterstitialTypes.Count)
            {
                int _InterstitialIndex = (UserManager.Instance.m_InterstitialIndex + 1) % m_InterstitialTypes.Count;
                SetDebugText("m_FacebookAds.InterstitialAdDidFailWithError : ");
                TryShowInterstitial(m_InterstitialTypes[_InterstitialIndex]);
            }
        };

        // The size must be set before ShowBanners, because CreateBanner reads m_BannerWidth and
        // m_BannerHeight.
        if (IsTablet())
        {
            m_BannerWidth = TabletBannerWidth;
            m_BannerHeight = TabletBannerHeight;
        }
        else
        {
            m_BannerWidth = PhoneBannerWidth;
            m_BannerHeight = PhoneBannerHeight;
        }

        admob.Admob.Instance().initAdmob(AdMobBannerID, string.Empty);

        MobFox.onBannerAdLoadedEvent += OnMobFoxBannerLoaded;
        MobFox.onBannerAdFailedEvent += OnMobFoxBannerFailed;

        ShowBanners();

        ShowInterstitial();
    }

    /// <summary>
    /// Ends the rotation chain and removes every banner type, passing true so the AdMob banner is
    /// removed too. It also unhooks the callbacks Init added.
    /// </summary>
    public void Shutdown()
    {
        m_NeedChangeBanner = false;

        foreach (EBannerType item in m_BannerTypes)
            DestroyBanner(item, true);

        MobFox.onBannerAdLoadedEvent -= OnMobFoxBannerLoaded;
        MobFox.onBannerAdFailedEvent -= OnMobFoxBannerFailed;

        Chartboost.didCacheInterstitial -= OnChartboostLoadComplete;
        Chartboost.didFailToLoadInterstitial -= OnChartboostLoadFailed;
        m_FacebookAds.Dispose();
    }

    /// <summary>
    /// Resets the failure count, reopens the show gate and advances the stored index before trying.
    /// With two providers and a stored index of 1, (1 + 1) % 2 gives 0, so the first provider is
    /// tried.
    /// </summary>
    public void ShowInterstitial()
    {
        if (m_InterstitialTypes.Count == 0) return;

        m_FailedLoadingInterstitialAdCount = 0;

        m_CanShowInterstitialAds = true;
        UserManager.Instance.m_InterstitialIndex = (UserManager.Instance.m_InterstitialIndex + 1) % m_InterstitialTypes.Count;
        SetDebugText("m_InterstitialIndex : " + UserManager.Instance.m_InterstitialIndex);
        TryShowInterstitial(m_InterstitialTypes[UserManager.Instance.m_InterstitialIndex]);
    }

    /// <summary>
    /// Plays one video starting from the stored index, then stores the slot after whichever
    /// provider played. With three providers at index 0, if the first is not ready but the second
    /// is, the helper returns 1 and the index becomes 2. If none is ready, it returns 0 and the
    /// index becomes 1.
    /// </summary>
    public void ShowVideo()
    {
        if (m_VideoTypes.Count == 0) return;
        UserManager.Instance.m_VideoIndex = ShowVideo(UserManager.Instance.m_VideoIndex);
        UserManager.Instance.m_VideoIndex = (UserManager.Instance.m_VideoIndex + 1) % m_VideoTypes.Count;
    }

    public void ShowBanners()
    {
        if (m_BannerTypes.Count == 0) return;
        m_NeedChangeBanner = true;
        ShowBanner(m_BannerTypes[UserManager.Instance.m_BannerIndex]);
    }

    /// <summary>
    /// Only the Default location belongs to interstitials. The video path uses GameScreen, so a
    /// GameScreen cache event must not show an interstitial.
    /// </summary>
    private void OnChartboostLoadComplete(CBLocation _Location)
    {
        if (_Location == CBLocation.Default)
            ShowInterstitial(EInterstitialType.IT_Chartboost);
    }

    private void OnChartboostLoadFailed(CBLocation _Location, CBImpressionError _Error)
    {
        if (_Location == CBLocation.Default)
        {
            if (++m_FailedLoadingInterstitialAdCount < m_InterstitialTypes.Count)
            {
                int _InterstitialIndex = (UserManager.Instance.m_InterstitialIndex + 1) % m_InterstitialTypes.Count;
                SetDebugText("OnChartboostLoadFailed : ");
                TryShowInterstitial(m_InterstitialTypes[_InterstitialIndex]);
            }
        }
    }

    private void OnMobFoxBannerLoaded()
    {
    }

    /// <summary>
    /// Switches to the next banner provider, allowing at most as many switches as there are banner
    /// types. With two types, the first and second failures each switch and the third returns
    /// early. ShowBanner resets the count at the next rotation step.
    /// </summary>
    private void OnMobFoxBannerFailed()
    {
        if (++m_FailedLoadingBannerCount > m_BannerTypes.Count) return;

        DestroyBanner(m_BannerTypes[UserManager.Instance.m_BannerIndex], false);
        UserManager.Instance.m_BannerIndex = (UserManager.Instance.m_BannerIndex + 1) % m_BannerTypes.Count;
        CreateBanner(m_BannerTypes[UserManager.Instance.m_BannerIndex]);
    }

    /// <summary>
    /// Shows the provider's ad at once if one is already cached; otherwise it requests a load, and
    /// the callbacks wired in Init later show it or fall back.
    /// </summary>
    private void TryShowInterstitial(EInterstitialType _InterstitialType)
    {
        SetDebugText("TryShowInterstitial : " + _InterstitialType);

        switch (_InterstitialType)
        {
            case EInterstitialType.IT_Chartboost:
                if (Chartboost.hasInterstitial(CBLocation.Default))
                    ShowInterstitial(EInterstitialType.IT_Chartboost);
                else
                    Chartboost.cacheInterstitial(CBLocation.Default);
                break;

            case EInterstitialType.IT_FacebookAds:
                if (m_FacebookAds.IsValid())
                    ShowInterstitial(EInterstitialType.IT_FacebookAds);
                else
                    m_FacebookAds.LoadAd();
                break;
        }
    }

    /// <summary>
    /// Clears the gate before showing, so later load callbacks for the same request do nothing.
    /// </summary>
    private void ShowInterstitial(EInterstitialType _InterstitialType)
    {
        if (!m_CanShowInterstitialAds) return;
        m_CanShowInterstitialAds = false;

        SetDebugText("ShowInterstitial : " + _InterstitialType);
        switch (_InterstitialType)
        {
            case EInterstitialType.IT_Chartboost:
                Chartboost.showInterstitial(CBLocation.Default);
                break;

            case EInterstitialType.IT_FacebookAds:
                m_FacebookAds.Show();
                break;
        }
    }

    /// <summary>
    /// Walks the list once from _VideoIndex, wrapping with modulo, and returns the index of the
    /// first provider that played. If none played, it returns the starting index unchanged.
    /// </summary>
    private int ShowVideo(int _VideoIndex)
    {
        int _CurrentIndex = _VideoIndex;

        int _VideoCount = m_VideoTypes.Count;
        for (int i = 0; i < _VideoCount; i++)
        {
            bool _Shown = ShowVideoInternal(m_VideoTypes[_CurrentIndex]);
            if (_Shown) return _CurrentIndex;
            _CurrentIndex = (_CurrentIndex + 1) % _VideoCount;
        }

        return _VideoIndex;
    }

    /// <summary>
    /// Returns true only when an ad was shown. A provider with nothing ready starts a preload or
    /// cache and returns false, so the caller moves on and that provider may be ready next time.
    /// </summary>
    private bool ShowVideoInternal(EVideoType _VideoType)
    {
        switch (_VideoType)
        {
            case EVideoType.VT_AppLovin:
                if (!AppLovin.HasPreloadedInterstitial())
                    AppLovin.PreloadInterstitial();
                else
                {
                    AppLovin.ShowInterstitial();
                    return true;
                }
                break;

            case EVideoType.VT_UnityAds:

                if (Advertisement.IsReady())
                {
                    Advertisement.Show();
                    return true;
                }

                break;

            case EVideoType.VT_Chartboost:
                if (Chartboost.hasInterstitial(CBLocation.GameScreen) == false)
                    Chartboost.cacheInterstitial(CBLocation.GameScreen);
                else
                {
                    Chartboost.showInterstitial(CBLocation.GameScreen);
                    return true;
                }

                break;
        }

        return false;
    }

    private void CreateBanner(EBannerType _BannerType)
    {
        switch (_BannerType)
        {
            case EBannerType.BT_MobFox:
                MobFox.createBanner(MobFoxBannerID, MobFox.BannerAlignment.TopCenter, m_BannerWidth, m_BannerHeight);
                break;

            case EBannerType.BT_AdMob:
                SetDebugText("Admob.Instance().showBannerRelative");
                m_AdmobShowLastTime = Time.realtimeSinceStartup;
                admob.Admob.Instance().showBannerRelative(new admob.AdSize(m_BannerWidth, m_BannerHeight), AdPosition.TOP_CENTER, 0, "defaultBanner");
                break;
        }
    }

    /// <summary>
    /// MobFox banners are destroyed at every rotation step. The AdMob banner is removed only when
    /// _IsDestroyAll is true, which only Shutdown passes.
    /// </summary>
    private void DestroyBanner(EBannerType _BannerType, bool _IsDestroyAll)
    {
        switch (_BannerType)
        {
            case EBannerType.BT_MobFox:
                MobFox.destroyBanner();
                break;

            case EBannerType.BT_AdMob:
                if (_IsDestroyAll)
                {
                    SetDebugText("Admob.Instance().removeBanner");
                    admob.Admob.Instance().removeBanner("defaultBanner");
                }
                break;
        }
    }

    /// <summary>
    /// One rotation step: destroy the banner at the stored index, advance the index, create the
    /// next banner and schedule the same step after m_ChangeBannerPeriod seconds. With two types,
    /// index 0 and a period of 30, it creates the banner at index 1, then 30 seconds later the one
    /// at index 0.
    /// </summary>
    private void ShowBanner(EBannerType _BannerType)
    {
        if (!m_NeedChangeBanner) return;

        m_FailedLoadingBannerCount = 0;

        DestroyBanner(m_BannerTypes[UserManager.Instance.m_BannerIndex], false);
        UserManager.Instance.m_BannerIndex = (UserManager.Instance.m_BannerIndex + 1) % m_BannerTypes.Count;
        CreateBanner(m_BannerTypes[UserManager.Instance.m_BannerIndex]);
        StartCoroutine(DelayAction(m_ChangeBannerPeriod, () =>
        {
            ShowBanner(m_BannerTypes[UserManager.Instance.m_BannerIndex]);
        }));
    }

    /// <summary>
    /// WaitForSeconds counts scaled game time, so the delay stretches while Time.timeScale is
    /// lowered and stalls while it is 0.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }




    /// <summary>
    /// Divides the pixel diagonal by dpi to get inches. 1536 by 2048 at 264 dpi gives 2560 / 264,
    /// about 9.7, so a tablet; 1080 by 1920 at 440 dpi gives about 5.0, so a phone. If Screen.dpi
    /// reports 0, the float division gives infinity and the device counts as a tablet.
    /// </summary>
    bool IsTablet()
    {
        float screenDiag = Mathf.Sqrt(
            Mathf.Pow(Screen.width, 2) + Mathf.Pow(Screen.height, 2)) / Screen.dpi;

        return screenDiag >= TabletDisplayDiagonal;
    }

    /// <summary>
    /// Matches by exact, case-sensitive string equality against the CAdsSystemProperties names; any
    /// other name gives BT_Invalid.
    /// </summary>
    private EBannerType GetBannerType(string _BannerID)
    {
        if (_BannerID == CAdsSystemProperties.BannerAdMobID)
        {
            return EBannerType.BT_AdMob;
        }
        else if (_BannerID == CAdsSystemProperties.BannerMobFoxID)
        {
            return EBannerType.BT_MobFox;
        }
        return EBannerType.BT_Invalid;
    }

    private EInterstitialType GetInterstitialType(string _InterstitialID)
    {
        if (_InterstitialID == CAdsSystemProperties.InterChartboostID)
        {
            return EInterstitialType.IT_Chartboost;
        }
        else if (_InterstitialID == CAdsSystemProperties.InterFacebookAdsID)
        {
            return EInterstitialType.IT_FacebookAds;
        }

        return EInterstitialType.IT_Invalid;
    }

    private EVideoType GetVideoType(string _VideoID)
    {
        if (_VideoID == CAdsSystemProperties.VideoAppLovinID)
        {
            return EVideoType.VT_AppLovin;
        }
        else if (_VideoID == CAdsSystemProperties.VideoUnityAdsID)
        {
            return EVideoType.VT_UnityAds;
        }
        else if (_VideoID == CAdsSystemProperties.VideoChartboostID)
        {
            return EVideoType.VT_Chartboost;
        }

        return EVideoType.VT_Invalid;
    }

    /// <summary>
    /// Appends a line to the on-screen log. Once the text passes 560 characters, it restarts with
    /// only the new line, so the label stays bounded.
    /// </summary>
    private void SetDebugText(string _Text)
    {
        if (DebugText.text.Length > 560)
        {
            DebugText.text = _Text + "\n";
        }
        else
        {
            DebugText.text += _Text + "\n";
        }
    }

}
