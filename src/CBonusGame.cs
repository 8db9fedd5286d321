/*
 * Runs the bonus-round panel that slides over the slot machine in one of three modes chosen by
 * ShowPanel: start (a book picks the bonus icon), active (the already chosen icon is shown again)
 * and finish (the feature win counts up). Update lerps the panel between its hidden and shown
 * positions and ticks the display timers. Reaching the shown position calls OnPanelShowed, which
 * acts by mode; reaching the hidden one calls OnPanelHided, which reports back through
 * m_SlotMachine.OnHidedBonusPanel. In start mode OpenBook shuffles RandomIndex, then Animator
 * events relayed by CBonusSymbolAnim step through the shuffled icons until the last entry becomes
 * the bonus icon. Init must run before ShowPanel or LoadGame, because both rely on m_SlotMachine
 * and the panel slide uses m_Audio.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CBonusGame : MonoBehaviour
{
    public GameObject BaseBackgroundGroup;
    public GameObject BaseUIGroup;
    public GameObject BonusBackgroundGroup;
    public GameObject BonusUIGroup;
    public GameObject Panel;
    public GameObject BookAnim;
    public GameObject FreeGamesText;
    public GameObject FeatureWinText;
    public GameObject MoreFreeGamesText;
    public GameObject SelectedIcon;
    public GameObject PayLabel_x3;
    public GameObject PayLabel_x4;

    public Sprite PanelSelect;
    public Sprite PanelSelected;
    public Sprite PanelEnd;

    public Image            IconImage;
    public TMPro.TextMeshProUGUI  SpinCountText;
    public TMPro.TextMeshProUGUI  WinText;
    public TMPro.TextMeshProUGUI       FeatureWinValueText;
    public List<TMPro.TextMeshProUGUI> PayDataValueTexts;

    public List<CSymbol> AllIcons;

    /// <summary>
    /// Position in RandomIndex of the icon the book is animating; it starts at the field default 0
    /// and is reset to 0 when a finish panel is shown.
    /// </summary>
    private int m_PlayingIconIndex;

    public float MovePanelSpeed = 7.0f;
    public int   SpinCount = 10;

    public float BookTimeout           = 5.25f;
    public float BookFadeInTime        = 1.0f;
    public float BookOpenTime          = 0.75f;
    public float BookAnimPageTime      = 0.5f;
    public float SelectIconTimeout     = 0.3f;
    public float ShowSelectedIconTimeout = 2.0f;
    public float ShowWinTextTimeout    = 7.0f;
    public float HideBonusPanelDelay = 4.0f;

    public AudioClip MovePanel;
    public AudioClip Book;
    public AudioClip Page;
    public AudioClip Finish;
    public AudioClip SelectedIcons;
    public AudioClip BonusBgStart;
    public AudioClip PageSelected;

    private enum ETransType : int {
        PTT_INACTIVE,
        PTT_SHOW,
        PTT_HIDE
    }

    /// <summary>
    /// Direction of the slide that Update is running; PTT_INACTIVE stops all panel movement.
    /// </summary>
    private ETransType   m_TransType;
    /// <summary>
    /// The hidden position sits 4.5 units above the shown one, so the panel slides down into view
    /// and back up to leave.
    /// </summary>
    private Vector3      PanelHidePosition  = new Vector3(0,  4.5f, 1);
    private Vector3      PanelShowPosition  = new Vector3(0,  0,    1);
    private float        MinTransformOffset = 0.0005f;

    private CSlotMachine m_SlotMachine;
    private bool         m_IsNeedOpenBook;
    private float        m_BookTime;
    private bool         m_IsNeedSelectIcon;
    private float        m_SelectIconTime;
    private bool         m_IsNeedShowSelectedIcon;
    private float        m_ShowSelectedIconTime;
    private bool         m_IsNeedShowWinText;
    private float        m_ShowWinTextTime;
    /// <summary>
    /// Index into AllIcons picked by OpenBook; -1 until the first pick.
    /// </summary>
    private int          m_SelectedIconIndex = -1;
    private bool         m_IsActive;
    private bool         m_IsFinish;
    private AudioSource  m_Audio;
    private int          m_TotalWinSum;

    /// <summary>
    /// Shuffled order of AllIcons indices that the book flips through; its last entry is the chosen
    /// icon.
    /// </summary>
    private List<int> RandomIndex = new List<int>();

    public void Init(CSlotMachine _SlotMachine)
    {
        m_SlotMachine = _SlotMachine;
        m_TransType   = ETransType.PTT_INACTIVE;
        m_Audio       = GetComponent<AudioSource>();
    }

    /// <summary>
    /// Both flags false starts the book, _IsActive alone shows an already picked icon again, and
    /// _IsFinish shows the total win; each combination sets which texts and animations are visible
    /// before the slide begins.
    /// </summary>
    public void ShowPanel(bool _IsActive, bool _IsFinish)
    {
        RandomIndex.Clear();
        m_IsActive = _IsActive;
        m_IsFinish = _IsFinish;
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);
        HideUI();
        // BookAnim is visible only in start mode; the finish block below also clears the reel
        // sprite and the book position.
        BookAnim.SetActive(!m_IsFinish && !_IsActive);
        SelectedIcon.SetActive(!m_IsFinish);
        IconImage.gameObject.SetActive(m_IsActive);
        FreeGamesText.SetActive(!m_IsFinish && !m_IsActive);
        MoreFreeGamesText.SetActive(!m_IsFinish && m_IsActive);
        FeatureWinText.SetActive(m_IsFinish);
        if (m_IsFinish)
        {
            BookAnim.SetActive(false);
            SelectedIcon.SetActive(false);
            SelectedIcon.GetComponent<SpriteRenderer>().sprite = null;
            m_PlayingIconIndex = 0;
        }
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());
        ShowPanel();
        // The bonus background music is stopped only when both flags are set.
        if (m_IsActive && m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Stop();
        }
    }

    /// <summary>
    /// Puts the bonus screen straight into its running state with no panel slide: the base UI is
    /// hidden, the slot machine's stored icon is shown and the bonus music starts.
    /// </summary>
    public void LoadGame()
    {
        BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimInvisible");
        BonusBackgroundGroup.SetActive(true);
        BonusUIGroup.SetActive(true);
        HideUI();
        var IconType = m_SlotMachine.GetBonusIconType();
        // A random icon is only the fallback; any entry whose symbol type matches the slot
        // machine's bonus icon type replaces it.
        var Icon = AllIcons[GetRandomBonusIconIndex()];
        foreach (var AllIcon in AllIcons)
        {
            if (AllIcon.GetSymbolType() == IconType)
            {
                Icon = AllIcon;
                break;
            }
        }
        SelectedIcon.GetComponent<SpriteRenderer>().sprite   = Icon.GetBonusIconOnReeel();
        IconImage.sprite                                     = Icon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);
        SetSpinCountText(m_SlotMachine.GetBonusSpinCount());
        SetWinText(m_SlotMachine.GetWinSum());
        BonusBackgroundGroup.GetComponent<AudioSource>().Play();
    }

    public void SetSpinCountText(int _SpinCount)
    {
        SpinCountText.text = _SpinCount.ToString();
    }

    public void SetWinText(int _WinSum)
    {
        WinText.text = _WinSum.ToString();
    }

    /// <summary>
    /// Returns 0 to AllIcons.Count - 1, because the int overload of Random.Range excludes its upper
    /// bound.
    /// </summary>
    public int GetRandomBonusIconIndex()
    {
        return UnityEngine.Random.Range(0, AllIcons.Count);
    }

    void Update()
    {
        // Both display timers tick before the inactive check below, so they keep running while the
        // panel stands still.
        if (m_IsNeedShowSelectedIcon)
        {
            m_ShowSelectedIconTime += Time.deltaTime;
            if (m_ShowSelectedIconTime > ShowSelectedIconTimeout)
            {
                OnShowedSelectedIcon();
            }
        }

        if (m_IsNeedShowWinText)
        {
            m_ShowWinTextTime += Time.deltaTime;
            if (m_ShowWinTextTime > ShowWinTextTimeout)
            {
                OnShowedFeatureWinText();
            }
        }
        
        if (m_TransType == ETransType.PTT_INACTIVE)
        {
            return;
        }
        
        var NeedPosition = m_TransType == ETransType.PTT_SHOW ? PanelShowPosition : PanelHidePosition;
        
        // Moves a fraction of the remaining distance each frame, about 0.117 with MovePanelSpeed 7
        // at 60 fps, capped at 1 so that a long frame cannot overshoot.
        Panel.transform.position = Vector3.Lerp(Panel.transform.position, NeedPosition, Mathf.Min(MovePanelSpeed * Time.deltaTime, 1));
        // Sliding continues while the squared distance is at least 0.0005 (about 0.022 units);
        // after that the panel snaps onto the target and the arrival handler fires once.
        if (Vector3.SqrMagnitude(Panel.transform.position - NeedPosition) >= MinTransformOffset)
        {
            return;
        }
        Panel.transform.position = NeedPosition;
        if (m_TransType == ETransType.PTT_SHOW)
        {
            OnPanelShowed();
        }
        else if (m_TransType == ETransType.PTT_HIDE)
        {
            OnPanelHided();
        }
        m_TransType = ETransType.PTT_INACTIVE;
    }

    /// <summary>
    /// Always starts from the hidden position, so each call replays the full slide down.
    /// </summary>
    private void ShowPanel()
    {
        Panel.transform.position = PanelHidePosition;
        Panel.SetActive(true);
        var Sprite = PanelSelect;
        if (m_IsActive)
        {
            Sprite = PanelSelected;
        }
        // Finish takes priority over active, which takes priority over the default select sprite.
        if (m_IsFinish)
        {
            Sprite = PanelEnd;
        }
        Panel.GetComponent<SpriteRenderer>().sprite = Sprite;
        m_TransType                                 = ETransType.PTT_SHOW;
        m_Audio.PlayOneShot(MovePanel);
        BookAnim.GetComponent<Animator>().PlayInFixedTime("BookAnimStart");
        // Only a fresh bonus fades the background and UI groups; an active re-show keeps the bonus
        // screen that is already on display.
        if (!m_IsActive)
        {
            BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeIn");
            BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeIn");
            BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeOut");
        }
    }

    private void HidePanel()
    {
        HideUI();
        // Clears the pay and win texts first, then slides the panel back up.
        m_TransType = ETransType.PTT_HIDE;
        m_Audio.PlayOneShot(MovePanel);
    }

    /// <summary>
    /// Fills RandomIndex with 0..Count-1, swaps each position with a random one and takes the last
    /// entry as the bonus icon; the book animation starts half a second later.
    /// </summary>
    private void OpenBook()
    {
        m_IsNeedOpenBook = true;
        m_BookTime       = 0.0f;
        var Count = AllIcons.Count;
        RandomIndex.Clear();
        for (int i = 0; i < Count; i++)
        {
            RandomIndex.Add(i);
        }
        for (int i = 0; i < Count; i++)
        {
            var TargetIndex = UnityEngine.Random.Range(0, Count);
            var CachedValue = RandomIndex[i];
            RandomIndex[i] = RandomIndex[TargetIndex];
            RandomIndex[TargetIndex] = CachedValue;
        }
        // For example, with 10 icons, a shuffle that leaves 7 in slot 9 makes AllIcons[7] the
        // chosen icon.
        m_SelectedIconIndex = RandomIndex[Count - 1];
        StartCoroutine(DelayAction(0.5f, () => { AnimOpenFirstIcon(); }));
    }

    private void SelectIcon()
    {
        m_IsNeedSelectIcon    = true;
        m_SelectIconTime      = 0.0f;
    }

    private void ShowSelectedIcon()
    {
        m_IsNeedShowSelectedIcon    = true;
        m_ShowSelectedIconTime      = 0.0f;
    }

    private void ShowFeatureWinText()
    {
        m_Audio.PlayOneShot(Finish);
        m_IsNeedShowWinText  = true;
        m_ShowWinTextTime    = 0.0f;
        FeatureWinValueText.gameObject.SetActive(true);
        m_TotalWinSum        = m_SlotMachine.GetWinSum();
        SetFeatureWinText(0);
    }

    /// <summary>
    /// Counts the shown win up from 0 by rescheduling itself, adding a hundredth of m_TotalWinSum
    /// every ShowWinTextTimeout/200 seconds. With a total of 500 and the default 7 s, it shows 0,
    /// 5, 10 and so on every 0.035 s and lands on the exact total after about 3.5 s.
    /// </summary>
    private void SetFeatureWinText(float _WinSum)
    {
        // This check ends the count at once when the total is 0, and it prints the exact total
        // instead of a truncated float.
        if (_WinSum >= m_TotalWinSum)
        {
            FeatureWinValueText.text = m_TotalWinSum.ToString();
            return;
        }
        var CurrentWinSum        = ((int)_WinSum).ToString();
        FeatureWinValueText.text = CurrentWinSum;
        var DeltaTime            = ShowWinTextTimeout / 200;
        StartCoroutine(DelayAction(DeltaTime, () => { SetFeatureWinText(_WinSum + (m_TotalWinSum / 100.0f)); }));
    }
    
    /// <summary>
    /// Acts by mode once the panel has fully arrived: finish counts the win, active shows the known
    /// icon, and otherwise the book opens.
    /// </summary>
    private void OnPanelShowed()
    {
        if (m_IsFinish)
        {
            ShowFeatureWinText();
            // With the default delays the screens fade back to the base game after 4 s, while the
            // panel itself slides away only when the 7 s win-text timer runs out.
            StartCoroutine(DelayAction(HideBonusPanelDelay, () => {                 
                BaseUIGroup.SetActive(true);
                BonusBackgroundGroup.GetComponent<Animator>().PlayInFixedTime("BackgroungFadeOut");
                BonusUIGroup.GetComponent<Animator>().PlayInFixedTime("BonusUIAnimFadeOut");
                BaseUIGroup.GetComponent<Animator>().PlayInFixedTime("BaseUIAnimFadeIn");
                if (m_SlotMachine.m_IsTournamentActive)
                {
                    m_SlotMachine.m_TournamentGame.SetUIVisible(true, true);
                }
            }));
        }
        else if (m_IsActive)
        {
            ShowSelectedIcon();
        }
        else
        {
            OpenBook();
        }
    }

    /// <summary>
    /// In start mode the bonus music begins only here, after the icon pick; finish mode also turns
    /// the bonus UI off after the slot machine has been notified.
    /// </summary>
    private void OnPanelHided()
    {
        if (!m_IsActive && !m_IsFinish)
        {
            BonusBackgroundGroup.GetComponent<AudioSource>().Play();
        }
        m_SlotMachine.OnHidedBonusPanel(m_IsActive, m_IsFinish);
        if (m_IsFinish)
        {
            BonusUIGroup.SetActive(false);
        }
    }
    
    /// <summary>
    /// Last step of the book sequence: shows the chosen icon on the reel and HUD, stores its symbol
    /// type in the slot machine and starts the timer that hides the panel.
    /// </summary>
    private void OnSelectedIcon()
    {
        m_IsNeedSelectIcon  = false;
        m_SelectIconTime    = 0.0f;
        var Icon = AllIcons[m_SelectedIconIndex];
        SelectedIcon.GetComponent<SpriteRenderer>().sprite   = Icon.GetBonusIconOnReeel();
        IconImage.sprite                                     = Icon.GetBonusIconOnHUD();
        IconImage.gameObject.SetActive(true);
        Panel.GetComponent<SpriteRenderer>().sprite          = PanelSelected;
        m_SlotMachine.SetBonusIconType(Icon.GetSymbolType());
        ShowSelectedIcon();
        m_Audio.PlayOneShot(SelectedIcons);
    }
    
    private void OnShowedSelectedIcon()
    {
        m_IsNeedShowSelectedIcon    = false;
        m_ShowSelectedIconTime      = 0.0f;
        HidePanel();
    }
    
    private void OnShowedFeatureWinText()
    {
        m_IsNeedShowWinText         = false;
        m_ShowWinTextTime           = 0.0f;
        HidePanel();
    }
    
    private void HideUI()
    {
        foreach (var PayDataValueText in PayDataValueTexts)
        {
            PayDataValueText.gameObject.SetActive(false);
        }
        FeatureWinValueText.gameObject.SetActive(false);
        PayLabel_x3.SetActive(false);
        PayLabel_x4.SetActive(false);
    }
    
    /// <summary>
    /// Coroutine helper behind every delayed step here; it runs on this component, so it stops if
    /// the GameObject is deactivated or destroyed.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        yield return new WaitForSeconds(_DeltaTime);
        _Callback();
    }
    
    /// <summary>
    /// Plays the opening page for RandomIndex[0] and advances m_PlayingIconIndex by one; the
    /// Animator needs a state for each icon, for example index 3 plays "AnimShowIcon4".
    /// </summary>
    private void AnimOpenFirstIcon()
    {
        m_Audio.PlayOneShot(BonusBgStart);
        BookAnim.GetComponent<Animator>().speed = 1.0f;
        var Index = RandomIndex[0];
        var AnimationName = "AnimShowIcon" + (Index + 1).ToString();
        BookAnim.GetComponent<Animator>().PlayInFixedTime(AnimationName);
        m_PlayingIconIndex++;
    }

    /// <summary>
    /// Entry points for the animation events that CBonusSymbolAnim relays.
    /// </summary>
    public void AnimationOpenIconStart()
    {
        SetCurrentShowedIcon();
    }

    /// <summary>
    /// Follows the opening page with the AnimIcon state of the same RandomIndex[0] icon.
    /// </summary>
    public void AnimationFirstCompleted()
    {
        var Index = RandomIndex[0];
        var AnimationName = "AnimIcon" + (Index + 1).ToString();
        BookAnim.GetComponent<Animator>().PlayInFixedTime(AnimationName);
    }
    
    /// <summary>
    /// Each call plays the AnimIcon state of RandomIndex[m_PlayingIconIndex] and advances. With 10
    /// icons, at position 8 the Animator runs at double speed and the HUD already shows the chosen
    /// icon, and the call that finds position 9 ends the sequence through OnSelectedIcon.
    /// </summary>
    public void AnimationOpenIconCompleted()
    {
        var Index = RandomIndex[m_PlayingIconIndex];
        if (m_PlayingIconIndex < RandomIndex.Count - 1)
        {
            if (m_PlayingIconIndex == RandomIndex.Count - 2)
            {
                BookAnim.GetComponent<Animator>().speed   = 2.0f;
                m_Audio.PlayOneShot(PageSelected);
                Panel.GetComponent<SpriteRenderer>().sprite         = PanelSelected;
                var Icon = AllIcons[m_SelectedIconIndex];
                IconImage.sprite                                    = Icon.GetBonusIconOnHUD();
                IconImage.gameObject.SetActive(true);
            }
            else
            {
                BookAnim.GetComponent<Animator>().speed = 1.0f;
            }
            var AnimationName = "AnimIcon" + (Index + 1).ToString();
            BookAnim.GetComponent<Animator>().PlayInFixedTime(AnimationName);
            m_PlayingIconIndex++;
        }
        else
        {
            OnSelectedIcon();
        }
    }

    /// <summary>
    /// When a page animation signals its start, puts the icon at the current shuffle position onto
    /// the reel sprite.
    /// </summary>
    private void SetCurrentShowedIcon()
    {
        var Index = RandomIndex[m_PlayingIconIndex];
        var Icon  = AllIcons[Index];
        SelectedIcon.GetComponent<SpriteRenderer>().sprite = Icon.GetBonusIconOnReeel();
    }
}
