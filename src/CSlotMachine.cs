/*
 * Runs a five-reel slot machine scene. Start loads saved or tournament state and builds pay lines
 * and reels, StartSpin charges the stake and spins the reels, and the reel callbacks
 * OnSymbolFinished and OnSymbolStopped fill a reel-by-row symbol grid until CheckPayLines can
 * score it. Wins are queued as CWonLine entries that Update plays one after another through
 * ShowWonEffect and HideWonEffect. The end of each cycle decides whether to award bonus spins, run
 * the bonus-icon step, auto-spin, or wait for Take or Risk. Credits, bet index, line count, win
 * sum and bonus state are held in obscured types and written by SavePlayerStates, while many steps
 * are chained through DelayAction coroutines that read the fields as they are when they fire.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using UnityEngine.SceneManagement;
using CodeStage.AntiCheat.ObscuredTypes;

/// <summary>
/// Direction in which pay lines are read. Left to right starts at a line's first cell and right to
/// left at its last; StartSpin also uses it to choose which reel gets the shortest start delay.
/// </summary>
public enum ECheckPayLinesType
{
    CPLT_FROM_LEFT_TO_RIGHT,
    CPLT_FROM_RIGHT_TO_LEFT
}

/// <summary>
/// Dimming mode used while wins are shown. In the pay line paths ET_Grayscale greys and darkens the
/// symbols, while ET_Dark skips both and only darkens the pay line labels.
/// </summary>
public enum EEffectType
{
    ET_Grayscale,
    ET_Dark
}

/// <summary>
/// The required AudioSource becomes m_Audio in Start and plays the reel, win, risk and waiting
/// sounds; the buttons and the bonus background each use their own source.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class CSlotMachine : MonoBehaviour
{
    /// <summary>
    /// Read by StartSpin for reel start order and by CheckPayLines for the starting end of each
    /// line.
    /// </summary>
    public ECheckPayLinesType CheckType = ECheckPayLinesType.CPLT_FROM_LEFT_TO_RIGHT;
    public int DefaultBetIndex = 0;
    /// <summary>
    /// Forced onto all four cameras in Start, so the layout keeps this shape whatever the screen
    /// ratio.
    /// </summary>
    public static float DisplayAspect                   = 1.6f;
    /// <summary>
    /// World size of one cell, used by CoordToPos and as the base of the label step in the label
    /// offset methods.
    /// </summary>
    public static Vector2 CellSize                      = new Vector2(1.42f, 1.28f);
    /// <summary>
    /// Reels are columns and SymbolsCount is the number of visible rows; m_Symbols is sized
    /// ReelsCount by SymbolsCount.
    /// </summary>
    public static int ReelsCount                        = 5;
    public static int SymbolsCount                      = 3;
    public static int DefaultLinesCount                 = 15;
    /// <summary>
    /// Number of label slots per cell height, so one label step with the defaults is 1.28 / 5 =
    /// 0.256 units.
    /// </summary>
    public static int LabelOnSymbol                     = 5;
    /// <summary>
    /// Assigned to ObscuredPrefs.CryptoKey in Start before LoadPlayerStates reads any saved value.
    /// </summary>
    public static string AntiCheatCryptoKey             = "ANTI_CHEAT_CRYPTO_KEY";

    public int DefaultCredits               = 1000;
    public float SpinSpeed                  = 0.5f;
    public float SpinTime                   = 2.0f;
    public float ScatterSpinSpeed           = 0.7f;
    public float ScatterSpinTime            = 1.5f;
    /// <summary>
    /// Both bounds are replaced from UserManager in Start; integer Random.Range excludes the upper
    /// bound, so the defaults give offsets from -5 to 4.
    /// </summary>
    public int RandMin                      = -5;
    public int RandMax                      = 5;
    /// <summary>
    /// Percent chance per reel, during a bonus spin, of keeping an offset that may land a scatter.
    /// With 2, a roll of 2 to 99 out of 0 to 99 swaps in a scatter-free offset, which happens 98
    /// times in 100.
    /// </summary>
    public int ChanceGetScatterInBonusGame  = 2;

	/// <summary>
	/// Reel i starts i times this later, so the defaults stagger five reels at 0, 0.4, 0.8, 1.2 and
	/// 1.6 seconds.
	/// </summary>
	public float ReelDelayTime				= 0.4f;
	public float ShowStopSpinButtonTimeOut	= 1.6f;
    /// <summary>
    /// Spins given by a scatter win: HideWonEffect sets the count to this outside a bonus game and
    /// adds it inside one.
    /// </summary>
    public int BonusSpinCount               = 10;

	/// <summary>
	/// Step between icons turned into bonus icons in CheckBonusGameIcon.
	/// </summary>
	public float BonusSetingIconTimeout		= 0.25f;
	/// <summary>
	/// Step between bonus line effects in CheckBonusGameIcon.
	/// </summary>
	public float BonusPlayEffectTimeout		= 0.3f;

    public float AutoSpinTimeout            = 0.5f;
    public float ExitTimeout                = 1.0f;

	public CReel[] BaseReel;
	public CPayLine PayLineBase;
    public CPayLineConfig PayLinesConfig;
    public CMenuInfo m_MenuInfo;
    public Image BaseUIPanelImage;
    public TextMeshProUGUI LinesText;
    public TextMeshProUGUI CreditsText;
    public TextMeshProUGUI BetText;
    public TextMeshProUGUI BetLineText;
    public TextMeshProUGUI WinText;
    public Button InfoButton;
    public Button AutoButton;
    public Button StopAutoButton;
    public Button RiskButton;
    public Button CloseRiskButton;
    public Button DecBetLineButton;
    public Button IncBetLineButton;
    public Button DecLinesButton;
    public Button IncLinesButton;
    public Button TakeButton;
    public Button SpinButton;
    public Button StopSpinButton;
    public Sprite TakeButtonEnabledSprite;
    public Sprite TakeButtonDisabledSprite;
    public Sprite RiskButtonEnabledSprite;
    public Sprite RiskButtonDisabledSprite;
    /// <summary>
    /// Bet per line for each bet index; CheckCredits walks it downward from the current index
    /// looking for a stake the player can still afford.
    /// </summary>
    public int[] BetLineConfig;
    public CBonusGame m_BonusGame;
	public CRiskGame m_RiskGame;

    /// <summary>
    /// A line of at least this many symbols gets the extra effect, its longer time and the long win
    /// sound.
    /// </summary>
    private int ExtraWonEffectIconCount     = 5;
    /// <summary>
    /// Minimum gap between accepted button clicks, enforced by IsButtonClickEnabled together with
    /// m_ButtonDisabledTimeout.
    /// </summary>
    private float ButtonDisabledTime        = 0.3f;
	/// <summary>
	/// Show time for each won line on every pass after the first; the first pass uses each line's
	/// own show time.
	/// </summary>
	private float WonEffectShowSecondTime	= 1.0f;
	private float WonEffectTime				= 2.0f;
    private float ExtraWonEffectTime        = 4.0f;
    private float ScatterEffectTime         = 6.0f;

	private CReel[] m_Reels;
	private CPayLine[] m_PayLines;
	/// <summary>
	/// Visible symbols indexed by reel then row, filled by OnSymbolFinished; entries stay null
	/// until a reel has reported, which is why several loops check for null.
	/// </summary>
	private CSymbol[,] m_Symbols;

    /// <summary>
    /// Number of symbols still moving; StartSpin sums the reels' counts, OnSymbolStopped counts
    /// down, and scoring starts when it reaches zero.
    /// </summary>
    private int m_SpinedSymbolsCount        = 0;
    /// <summary>
    /// Per-reel count of visible rows already reported in the current spin; a reel is complete when
    /// its count equals SymbolsCount.
    /// </summary>
    private int[] m_SpinedReels             = null;
    /// <summary>
    /// Per-row counters that spread pay line labels around a row; they only grow and are set to
    /// zero only in InitPayLines.
    /// </summary>
    private int[] m_LeftLabelPositionYOffsets    = null;
    private int[] m_RightLabelPositionYOffsets   = null;

    /// <summary>
    /// Persisted game values kept in obscured types; they are read and written like plain ints
    /// through implicit conversions.
    /// </summary>
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_Credits                 = 0;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BetLineIndex            = 0;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_ActivePayLinesCount     = 0;
    private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_WinSum                  = 0;

    /// <summary>
    /// Wins found by the last CheckPayLines, played in order; m_WonLinesIndex is the one on screen
    /// now.
    /// </summary>
    private List<CWonLine> m_WonLines       = null;
    private int m_WonLinesIndex             = 0;
	private bool m_IsWonEffectEnabled		= false;
	/// <summary>
	/// True during the first pass through the won lines, which uses each line's own show time and
	/// starts the waiting effect when it ends.
	/// </summary>
	private bool m_IsWonEffectShowFirstTime	= true;
    /// <summary>
    /// Grows in Update up to ButtonDisabledTime and is set back to zero by each accepted click.
    /// </summary>
    private float m_ButtonDisabledTimeout   = 0.0f;
	/// <summary>
	/// Time spent on the current won line, compared with m_EffectTimeout in Update.
	/// </summary>
	private float m_WonEffectTime			= 0.0f;
	private float m_EffectTimeout			= 0.0f;
	private bool m_CanShowStopSpinButton    = false;
	private float m_ShowStopSpinButtonTime  = 0.0f;
	private bool m_IsAutoSpin               = false;
	/// <summary>
	/// Bonus state is persisted, so a bonus game interrupted by leaving the scene resumes in Init.
	/// </summary>
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_IsBonusGameActive          = false;
	/// <summary>
	/// Symbol type number of the current bonus icon, -1 when none has been stored.
	/// </summary>
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BonusIconType               = -1;
	private CodeStage.AntiCheat.ObscuredTypes.ObscuredInt m_BonusSpinCount              = 0;
	/// <summary>
	/// Set when a bonus game ends, and cleared by TryShowVideoAds, which then shows one video.
	/// </summary>
	private bool m_WasBonusGamePlaying      = false;
	private bool m_IsRiskGameActive         = false;
    /// <summary>
    /// Number of ST_WILD symbols landed so far in this spin; the code treats them as scatters.
    /// </summary>
    private int m_ScatterCount              = 0;
    /// <summary>
    /// Allows the scatter slow-down in OnSymbolFinished once per spin; StopSpin clears it so a
    /// manual stop is not extended.
    /// </summary>
    private bool m_CanContinueSpin          = false;
    /// <summary>
    /// Keeps only one waiting effect loop running and lets StopWaitingEffect end it.
    /// </summary>
    private bool m_IsWaitingEnabled         = false;
    /// <summary>
    /// Length of one waiting effect cycle, split into four sprite steps.
    /// </summary>
    private float PlayWaitingEffectTime     = 2.0f;

    private AudioSource m_Audio;
    private AudioSource m_BonusBackAudio;

    [HideInInspector]
    public AudioSource m_ButtonsAudio;
    public AudioClip ReelSpin;
    public AudioClip ReelSpinBonus;
    public AudioClip ReelStop;
    public AudioClip AutoStart;
    public AudioClip AutoStop;
    public AudioClip BackClose;
    public AudioClip Bet;
    public AudioClip InfoClose;
    public AudioClip InfoNext;
    public AudioClip Lines;
    public AudioClip TakeWon;
    public GameObject ButtonsAudio;
    public List<AudioClip> Scatters;
    public List<AudioClip> IconsWonShort;
    public List<AudioClip> IconsWonLong;
    public AudioClip IconsWonScatter;
    public AudioClip IconsWonBonus;
    public AudioClip IconsSetBonus;
    public AudioClip RiskWon;
    public AudioClip RiskLost;
    public AudioClip WaitingTakeWon;
    public GameObject BonusBackgroundGroup;
    public CAdsSystem m_AdsSystem = null;

	/// <summary>
	/// Never reassigned, so every dimming path runs in grayscale mode.
	/// </summary>
	EEffectType m_CheatEffectType = EEffectType.ET_Grayscale;

    public GameObject DebugPanel = null;

    /// <summary>
    /// Read from ObscuredPrefs in LoadPlayerStates; when true, stakes come from m_TournamentBet and
    /// saving goes to the tournament object.
    /// </summary>
    public CodeStage.AntiCheat.ObscuredTypes.ObscuredBool m_IsTournamentActive  = false;
    private int m_TournamentBet                                                 = 10;
    public CTournamentGame m_TournamentGame                                     = null;

    void Start ()
    {
        // The ads system is set up first; every exit path shuts it down before loading another
        // scene.
        m_AdsSystem.Init();

        // A low frame rate during loading; Init raises it to 40 with vsync once everything is
        // built.
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        QualitySettings.vSyncCount = 0;
        Application.targetFrameRate = 10;
        
        // The camera objects are found by name, so renaming any of them in the scene breaks Start.
        GameObject.Find("MainCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;
		GameObject.Find("IconsCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;
		GameObject.Find("LinesCamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;
		GameObject.Find("UICamera").GetComponent<Camera>().aspect = CSlotMachine.DisplayAspect;

        m_Audio = GetComponent<AudioSource>();
        m_BonusBackAudio = BonusBackgroundGroup.GetComponent<AudioSource>();
        m_ButtonsAudio = ButtonsAudio.GetComponent<AudioSource>();

        // Server-tuned spin values replace the inspector values before InitReels uses them for the
        // starting positions.
        RandMin = UserManager.Instance.SlotSpinRandMin;
        RandMax = UserManager.Instance.SlotSpinRandMax;
        ChanceGetScatterInBonusGame = UserManager.Instance.SlotChanceGetScatterInBonusGame;

        // The key has to be set before LoadPlayerStates, whose reads depend on it.
        CodeStage.AntiCheat.ObscuredTypes.ObscuredPrefs.CryptoKey = CSlotMachine.AntiCheatCryptoKey;

        // Loading comes before Init because Init reads the restored bet, lines, win sum and bonus
        // state to rebuild the screen.
        LoadPlayerStates();
        Init();
    }

    private void Init()
    {
		// Pay lines are built first because SetBaseGameControlsVisible and UpdateBetLineControls
		// below walk m_PayLines.
		InitPayLines();
        InitReels();
        InitSymbols();

		m_BonusGame.Init(this);
		m_RiskGame.Init(this);
        m_TournamentGame.Init(this);
        m_MenuInfo.Init(this);

        SetBaseGameControlsVisible(!m_IsTournamentActive);

        // Resumes a saved bonus game with spins left by loading its panel and spinning at once; a
        // saved bonus with no spins left is dropped.
        if (m_IsBonusGameActive)
        {
            if (m_BonusSpinCount > 0)
            {
                m_BonusGame.LoadGame();
                StartSpin();
            }
            else
            {
                m_IsBonusGameActive = false;
            }
        }

        if(m_IsTournamentActive)
        {
            m_TournamentGame.StartGame();
        }

        // A win left untaken in the last session is paid into credits now, except during a bonus
        // game, where it stays in the win total.
        if (!m_IsBonusGameActive && m_WinSum > 0)
        {
            m_Credits += m_WinSum;
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
        }

        WinText.text = m_WinSum.ToString();
        CreditsText.text = m_Credits.ToString();
        BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
        BetLineText.text = GetBet().ToString();
        UpdateBetLineControls();

        m_WonLines = new List<CWonLine>();
        m_IsAutoSpin = false;
        m_ScatterCount = 0;

        // Vsync and the higher frame rate are restored after the heavy setup.
        QualitySettings.vSyncCount = 1;
        Application.targetFrameRate = 40;
    }

    void Update ()
    {
        // Debounce timer for IsButtonClickEnabled; it stops growing once it reaches the limit.
        if (m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            m_ButtonDisabledTimeout += Time.deltaTime;
        }

        // The stop button appears only after the spin has run longer than
        // ShowStopSpinButtonTimeOut, and only once per spin.
        if (m_CanShowStopSpinButton)
        {
            m_ShowStopSpinButtonTime += Time.deltaTime;

            if (m_ShowStopSpinButtonTime > ShowStopSpinButtonTimeOut)
            {
                StopSpinButton.gameObject.SetActive(true);
                m_ShowStopSpinButtonTime = 0.0f;
                m_CanShowStopSpinButton = false;
            }
        }

		// With no won line on screen Update does nothing else; otherwise it calls HideWonEffect
		// once the current line's time is exceeded, which moves on to the next line.
		if (m_IsWonEffectEnabled == false)
        {
            return;
        }

		m_WonEffectTime += Time.deltaTime;

		if (m_WonEffectTime <= m_EffectTimeout)
		{
			return;
		}

		HideWonEffect();
    }
    
    public void StartSpin()
    {
        // Clears the last spin's scatter count and any won line display before new symbols arrive.
        m_ScatterCount = 0;
        m_CanContinueSpin = true;
		m_IsWonEffectEnabled = false;
		m_WonLinesIndex = 0;
		HideAllWonEffects();

        // A bonus spin uses one free spin, a tournament spin is handled by the tournament object,
        // and only a normal spin takes bet times lines from credits. For example bet 2 on 15 lines
        // costs 30.
        if (m_IsBonusGameActive)
        {
            m_BonusSpinCount--;
            m_BonusGame.SetSpinCountText(m_BonusSpinCount);
        }
        else if(m_IsTournamentActive)
        {
            m_TournamentGame.Spin();
        }
        else
        {
        	m_Credits -= GetBet() * m_ActivePayLinesCount;
        	CreditsText.text = m_Credits.ToString();
        	m_WasBonusGamePlaying = false;
        }

		SpinButton.interactable = false;

		// The stop button and auto button are offered only for a manual spin outside the bonus
		// game.
		if (m_IsAutoSpin == false && m_IsBonusGameActive == false)
    	{
        	m_CanShowStopSpinButton = true;
        	m_ShowStopSpinButtonTime = 0.0f;
			AutoButton.gameObject.SetActive(true);
    	}

        // Reset before the loop so the returned per-reel symbol counts add up to the number
        // OnSymbolStopped must count down.
        m_SpinedSymbolsCount = 0;

        int ReelsCount = m_Reels.Length;

		for (int i = 0; i < ReelsCount; i++)
        {
            // Reel i in start order is the i-th from the left, or from the right in right-to-left
            // mode, so the first reel read also stops first.
            int Offset = (CheckType == ECheckPayLinesType.CPLT_FROM_LEFT_TO_RIGHT) ? i : ReelsCount - 1 - i;
            int RandSpinOffset = Random.Range(RandMin, RandMax);
            // In a bonus spin most reels get an offset that shows no scatter; see
            // ChanceGetScatterInBonusGame.
            if (m_IsBonusGameActive && Random.Range(0, 100) >= ChanceGetScatterInBonusGame)
            {
                RandSpinOffset = m_Reels[Offset].GetSpinOffsetWithoutScatter(RandSpinOffset);
            }

			m_SpinedSymbolsCount += m_Reels[Offset].StartSpin(SpinTime, SpinSpeed, ReelDelayTime * i, RandSpinOffset);
            // The loop covers every index, so all reels start the spin at zero reported rows.
            m_SpinedReels[i] = 0;
        }

		UpdateBetLineControls();
        SavePlayerStates();

        // The bonus game has its own background sound, so the spin sound plays only outside it.
        if (m_IsBonusGameActive == false)
        {
            m_Audio.PlayOneShot(ReelSpin);
        }
    }

	/// <summary>
	/// Ends the spin early on every reel and cancels the scatter slow-down; the reels still report
	/// their symbols through the usual callbacks.
	/// </summary>
	public void StopSpin()
    {
        m_Audio.Stop();
        StopSpinButton.gameObject.SetActive(false);
        m_CanShowStopSpinButton = false;
        m_CanContinueSpin = false;

        foreach (CReel reel in m_Reels)
        {
            reel.StopSpin();
        }
    }

    public float GetSpinSpeed()
    {
        return SpinSpeed;
    }

    public Vector2 GetCellSize()
    {
        return CellSize;
    }

	public int GetReelsCount()
    {
        return ReelsCount;
    }

	public int GetWinSum()
    {
        return m_WinSum;
    }

    public int GetBet()
    {
        return GetBetByIndex(m_BetLineIndex);
    }

    /// <summary>
    /// In a tournament the index is ignored and every stake uses the tournament's fixed bet.
    /// </summary>
    public int GetBetByIndex(int BetIndex)
    {
        if(!m_IsTournamentActive)
        {
            return BetLineConfig[BetIndex];
        }

        return m_TournamentBet;
    }

    public bool IsBonusGameActive()
    {
        return m_IsBonusGameActive;
    }

	public void SetBonusIconType(ESymbolType _BonusType)
	{
		m_BonusIconType = (int)_BonusType;
	}

	/// <summary>
	/// Returns ST_INVALID after a finished bonus game and -1 cast to a symbol type if none was ever
	/// stored.
	/// </summary>
	public ESymbolType GetBonusIconType()
	{
		return (ESymbolType)(int)m_BonusIconType;
    }

    public int GetBonusSpinCount()
    {
        return m_BonusSpinCount;
    }

	private void InitReels()
    {
        int ReelsCount = CSlotMachine.ReelsCount;
		m_Reels = new CReel[ReelsCount];
        m_SpinedReels = new int[ReelsCount];

		for (int i = 0; i < ReelsCount; i++)
		{
			// Uses the reels placed in the scene; BaseReel must hold at least ReelsCount entries.
			CReel NewReel = BaseReel[i];
			NewReel.Init(this, i);
			NewReel.GetComponent<Transform>().SetParent(transform);
            // Each reel starts from a random position within RandMin to RandMax so the first
            // screen varies.
            NewReel.MoveOn(Random.Range(RandMin, RandMax));
			m_Reels[i] = NewReel;
		}
    }

    private void InitPayLines()
	{
        // Label counters start at zero for each row; the label offset methods increase them as pay
        // lines place their labels.
        m_LeftLabelPositionYOffsets = new int[SymbolsCount];
        m_RightLabelPositionYOffsets = new int[SymbolsCount];

        for (int i = 0; i < SymbolsCount; i++)
        {
            m_LeftLabelPositionYOffsets[i] = 0;
            m_RightLabelPositionYOffsets[i] = 0;
        }

        int LinesCount = PayLinesConfig.GetLinesCount();
        m_PayLines = new CPayLine[LinesCount];

        for (int i = 0; i < LinesCount; i++)
		{
			CPayLine NewPayLine = Instantiate(PayLineBase);
			// Each pay line gets its index, the total line count, its colour and cells from the
			// config, and the label x positions.
			NewPayLine.Init(this, i, LinesCount, PayLinesConfig.GetLineColor(i), PayLinesConfig.GetLineCells(i), false, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX);
			NewPayLine.GetComponent<Transform>().SetParent(transform);
			m_PayLines[i] = NewPayLine;
		}
    }

    /// <summary>
    /// Builds a new pay line through the given cells, marked as a scatter line and coloured with
    /// the scatter colour, for a scatter win that is not on a fixed pay line.
    /// </summary>
    private CPayLine CreateScatterLine(List<Vector2> _Cells)
	{
        CPayLine NewScatterLine = Instantiate(PayLineBase);
		NewScatterLine.Init(this, 0, 0, PayLinesConfig.GetScatterColor(), _Cells.ToArray(), true, PayLinesConfig.LeftLabelX, PayLinesConfig.RighLabelX);
		NewScatterLine.GetComponent<Transform>().SetParent(transform);
        return NewScatterLine;
    }

    private void InitSymbols()
	{
        m_Symbols = new CSymbol[ReelsCount, SymbolsCount];
    }

    /// <summary>
    /// Called by a reel for each symbol it settles; indices outside the visible rows are ignored,
    /// so only the grid cells count towards completing the reel.
    /// </summary>
    public void OnSymbolFinished(int _ReelIndex, int _SymbolIndex, CSymbol _Symbol)
    {
        if (_SymbolIndex < 0 || _SymbolIndex >= SymbolsCount)
		{
			return;
		}

        m_Symbols[_ReelIndex, _SymbolIndex] = _Symbol;
        m_SpinedReels[_ReelIndex]++;

        // ST_WILD symbols are counted as scatters here and in CheckPayLines.
        if(_Symbol.GetSymbolType() == ESymbolType.ST_WILD)
        {
            m_ScatterCount++;
        }

        int ReelsCount = m_Reels.Length;

        // Runs once per reel, when its last visible row has been reported.
        if (m_SpinedReels[_ReelIndex] == SymbolsCount)
        {
            bool IsScatterFound = false;

            for (int i = 0; i < SymbolsCount; i++)
            {
                if (m_Symbols[_ReelIndex, i].GetSymbolType() == ESymbolType.ST_WILD)
                {
                    IsScatterFound = true;
                    break;
                }
            }

            // The scatter sound plays only if this reel has one and a three-scatter result is
            // still possible. With one scatter on reel index 1: 1 + 5 - 1 - 1 = 4, so yes; on reel
            // index 3: 1 + 5 - 3 - 1 = 2, so the normal stop sound plays.
            bool CanGetScatters = IsScatterFound && (m_ScatterCount + ReelsCount - _ReelIndex - 1 >= 3);
            // Scatters is indexed by scatter count minus one; the condition above ensures the
            // count is at least one.
            AudioClip Clip = CanGetScatters ? Scatters[m_ScatterCount - 1] : ReelStop;

            m_Audio.PlayOneShot(Clip);

            // Once two scatters are down and later reels remain, those reels keep spinning, once
            // per spin.
            if(m_CanContinueSpin && m_ScatterCount >= 2 && _ReelIndex < ReelsCount - 1)
            {
                StartCoroutine(DelayAction(Clip.length,
                () =>
                {
                    m_Audio.Stop();
                    m_Audio.PlayOneShot(ReelSpinBonus);
                }));

                // Each later reel spins longer than the one before: with 1.5 seconds the next
                // reels get 1.5, 2.25, 3.0 and so on.
                float DelayTime = ScatterSpinTime;
                for (int i = _ReelIndex; i < ReelsCount - 1; i++)
                {
                    m_Reels[i + 1].ContinueSpin(DelayTime, ScatterSpinSpeed);
                    DelayTime += ScatterSpinTime / 2.0f;
                }

                m_CanContinueSpin = false;
            }
        }
    }

    /// <summary>
    /// Scoring waits until every spinning symbol has stopped, then gives the stop sound its length
    /// before CheckPayLines runs.
    /// </summary>
    public void OnSymbolStopped(int _ReelIndex, int _SymbolIndex, CSymbol _Symbol)
    {
        m_SpinedSymbolsCount--;

        if (m_SpinedSymbolsCount > 0)
        {
            return;
        }

        m_Audio.Stop();

        StartCoroutine(DelayAction(ReelStop.length,
        () =>
        {
            CheckPayLines();
            StopSpinButton.gameObject.SetActive(false);
            m_CanShowStopSpinButton = false;
        }));        
    }

    /// <summary>
    /// The bonus panel reports whether the bonus game is over. When it is, the win waits for Take
    /// or Risk; otherwise the next spin starts, after the bonus-icon step if one is due.
    /// </summary>
    public void OnHidedBonusPanel(bool _IsBonusGameActive, bool _IsBonusGameFinished)
    {
    	// The flag is set from the finished argument, not the active one, and saved at once.
    	m_IsBonusGameActive = _IsBonusGameFinished == false;
		SavePlayerStates();
		m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
    	m_IsAutoSpin = false;

		if (_IsBonusGameFinished)
		{
            // Marks the completed bonus so the next Take or risk close shows a video.
            m_WasBonusGamePlaying = true;
			SetBonusIconType(ESymbolType.ST_INVALID);
    		PlayWaitingTakeWon();
			return;
		}

		if (_IsBonusGameActive)
        {
            float DelayTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DelayTime,
            () =>
            {
                StartSpin();
            }));
        }
        else
        {
            StartSpin();
        }
	}

	/// <summary>
	/// Take and Risk are locked while a risk card is resolved.
	/// </summary>
	public void OnRiskGameCardSelected()
	{
		TakeButton.interactable = false;
		RiskButton.interactable = false;
	}

	/// <summary>
	/// Settles a risk round: a loss clears the win and leaves only the close button, a draw keeps
	/// the win, and a win doubles it, so 50 becomes 100.
	/// </summary>
	public void OnRiskGameFinished(ERiskResult _Result)
	{
		RiskButton.interactable = true;

		if(_Result == ERiskResult.RR_Lost)
		{
			TakeButton.interactable = false;
			RiskButton.gameObject.SetActive(false);
			CloseRiskButton.gameObject.SetActive(true);
            m_WinSum = 0;
			WinText.text = m_WinSum.ToString();
            SetTournamentsWin(m_WinSum);
			m_Audio.PlayOneShot(RiskLost);
			return;
		}

		TakeButton.interactable = true;
		PlayWaitingTakeWon();

		if (_Result == ERiskResult.RR_DeadHeat)
		{
			return;
		}

		m_WinSum *= 2;
		WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
		m_Audio.PlayOneShot(RiskWon);
	}

	/// <summary>
	/// After the risk panel closes, stakes are fitted to the remaining credits and the tournament
	/// is checked for an end.
	/// </summary>
	public void OnRiskGameHided()
    {
        CheckCredits();
        CheckTournamentsGame();
    }

    /// <summary>
    /// Each exit plays the close sound and waits ExitTimeout before shutting down ads and loading
    /// the next scene.
    /// </summary>
    public void ExitToLobby()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout,
        () =>
        {
            m_AdsSystem.Shutdown();
            SceneManager.LoadScene("Lobby");
        }));
    }

    public void ExitToFreeCredits()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout,
        () =>
        {
            m_AdsSystem.Shutdown();
            // The free credits scene is told which scene to return to.
            UserManager.Instance.SetPreviousScene("Slot1");
            SceneManager.LoadScene("FreeCredits");
        }));
    }

    public void ExitToTournaments()
    {
        m_ButtonsAudio.PlayOneShot(BackClose);

        StartCoroutine(DelayAction(ExitTimeout,
        () =>
        {
            m_AdsSystem.Shutdown();
            SceneManager.LoadScene("TournamentsMenu");
        }));
    }

    /// <summary>
    /// The step buttons pass the new value to the setters, which check the range and the click
    /// debounce.
    /// </summary>
    public void IncActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount + 1);
    }

    public void DecActivePayLines()
    {
        SetActivePayLinesCount(m_ActivePayLinesCount - 1);
    }

    public void IncBetLine()
    {
        SetBetLineIndex(m_BetLineIndex + 1);
    }

    public void DecBetLine()
    {
        SetBetLineIndex(m_BetLineIndex - 1);
    }

    /// <summary>
    /// Debug action that grants five bonus spins and shows the bonus panel; the tournament UI is
    /// hidden only when a bonus game was not already running.
    /// </summary>
    public void OnCheatBonusButtonClick()
    {
        m_BonusSpinCount = 5;
        m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
        if(m_IsTournamentActive && !m_IsBonusGameActive)
        {
            m_TournamentGame.SetUIVisible(false, true);
        }
        m_IsBonusGameActive = true;
    }

    /// <summary>
    /// Toggles the debug panel.
    /// </summary>
    public void OnCheatSwitchEffectButtonClick()
    {
        DebugPanel.SetActive(!DebugPanel.activeSelf);
    }

    /// <summary>
    /// Clears the win display before opening the info menu, then fills its pay table for the
    /// current bet and line count.
    /// </summary>
    public void OnInfoButtonClick()
	{
		if (IsButtonClickEnabled() == false)
		{
			return;
		}

        m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
		HideAllWonEffects();

		m_MenuInfo.ShowInfoMenu();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(InfoClose);
	}

	/// <summary>
	/// Turns on auto play: the spin button is locked and CheckPayLines and HideWonEffect then start
	/// each next spin themselves.
	/// </summary>
	public void OnAutoButtonClick()
	{
		if (IsButtonClickEnabled() == false)
		{
			return;
		}

		m_IsAutoSpin = true;
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(true);
		SpinButton.interactable = false;
		StopSpinButton.gameObject.SetActive(false);
		m_CanShowStopSpinButton = false;
		m_ButtonsAudio.PlayOneShot(AutoStart);
	}

	/// <summary>
	/// Ends auto play. If wins are being shown, Take and Risk come back because the auto path would
	/// otherwise have collected the win.
	/// </summary>
	public void OnStopAutoButtonClick()
	{
		if (IsButtonClickEnabled() == false)
		{
			return;
		}

		m_IsAutoSpin = false;

		if (m_IsWonEffectEnabled)
		{
			AutoButton.gameObject.SetActive(false);
			TakeButton.gameObject.SetActive(true);
			RiskButton.gameObject.SetActive(true);
			SpinButton.interactable = true;
		}
		else
		{
			AutoButton.gameObject.SetActive(true);
		}

		StopAutoButton.gameObject.SetActive(false);
		m_ButtonsAudio.PlayOneShot(AutoStop);
	}

	/// <summary>
	/// Take closes an open risk round first, so a doubled win is collected.
	/// </summary>
	public void OnTakeButtonClick()
	{
		if (IsButtonClickEnabled() == false)
		{
			return;
		}

		if (m_IsRiskGameActive)
		{
			OnCloseRiskButtonClick();
		}

		StopWaitingEffect();
		TakeButton.gameObject.SetActive(false);
		RiskButton.gameObject.SetActive(false);
		TakeWin();
        TryShowVideoAds();
	}

	/// <summary>
	/// Opens the risk panel and clears the win display; this button does not use the click
	/// debounce.
	/// </summary>
	public void OnRiskButtonClick()
	{
		m_IsRiskGameActive = true;
		StopWaitingEffect();
		m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
		RiskButton.interactable = false;
		m_RiskGame.ShowPanel();
	}

	/// <summary>
	/// Closes the risk panel, resets both buttons to their normal state, and shows a video if a
	/// bonus game has just ended.
	/// </summary>
	public void OnCloseRiskButtonClick()
	{
		m_ButtonsAudio.PlayOneShot(InfoClose);
		m_IsRiskGameActive = false;
		m_RiskGame.HidePanel();
		RiskButton.gameObject.SetActive(false);
		RiskButton.interactable = true;
		CloseRiskButton.gameObject.SetActive(false);
		TakeButton.gameObject.SetActive(false);
		TakeButton.interactable = true;
        TryShowVideoAds();
	}

	/// <summary>
	/// Adds the win to credits. The display, tournament score, win reset and save happen only when
	/// the win is positive, and the stake is then fitted to the new credits.
	/// </summary>
	private void TakeWin()
	{
		m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();
        m_Credits += m_WinSum;

        if (m_WinSum > 0 && m_Credits > 0)
		{
			m_Audio.PlayOneShot(TakeWon);
			CreditsText.text = m_Credits.ToString();
            AddTournamentsScore(m_WinSum);
            m_WinSum = 0;
			WinText.text = m_WinSum.ToString();
            SetTournamentsWin(m_WinSum);
			SavePlayerStates();
		}

        CheckCredits();
        CheckTournamentsGame();
    }

    private bool CheckCredits()
    {
        if(m_IsTournamentActive)
        {
            return true;
        }

        bool CanPlay = false;
        // Credits and any untaken win together count as the money available.
        int CreditsSum = m_Credits + m_WinSum;

        // Walks the bet index down until bet times lines fits; if none fits the index stays. For
        // example with bets 1, 2 and 5, index 2, 15 lines and 20 available, index 0 is chosen
        // because 15 fits.
        for(int BetLineIndex = m_BetLineIndex; BetLineIndex >= 0; BetLineIndex--)
        {
            if (GetBetByIndex(BetLineIndex) * m_ActivePayLinesCount <= CreditsSum)
            {
                m_BetLineIndex = BetLineIndex;
                break;
            }
        }

        // Then lowers the line count until it fits at the chosen bet. With 10 available and the
        // same bets, no bet fits 15 lines, so the bet stays 5 and the lines drop to 2 (5 x 2 =
        // 10).
        for(int LinesIndex = m_ActivePayLinesCount; LinesIndex >= 1; LinesIndex--)
        {
            if (GetBet() * LinesIndex <= CreditsSum)
            {
                m_ActivePayLinesCount = LinesIndex;
                CanPlay = true;
                break;
            }
        }

        UpdateBetLineControls();

        // No line count fits even one line, so the game ends.
        if (CanPlay == false)
        {
            GameOver();
            return false;
        }

        return true;
    }

	/// <summary>
	/// Locks every play control and shows the game over menu, or the tournament end menu with the
	/// tournament score.
	/// </summary>
	public void GameOver()
	{
        InfoButton.interactable = false;
        AutoButton.gameObject.SetActive(false);
		AutoButton.interactable = false;
		StopAutoButton.gameObject.SetActive(false);
		RiskButton.interactable = false;
        DecBetLineButton.interactable = false;
        IncBetLineButton.interactable = false;
        DecLinesButton.interactable = false;
        IncLinesButton.interactable = false;
        TakeButton.interactable = false;
        SpinButton.interactable = false;
        StopSpinButton.interactable = false;
        m_ButtonsAudio.PlayOneShot(InfoClose);

        if (m_IsTournamentActive == false)
        {
            m_MenuInfo.ShowGameOverMenu();
        }
        else
        {
            m_TournamentGame.GameOver();
            m_MenuInfo.ShowTournamentOverMenu(m_TournamentGame.GetScore());
        }
	}

	/// <summary>
	/// Accepts only 1 up to the number of pay lines; the old active lines are hidden before the new
	/// count is shown.
	/// </summary>
	private void SetActivePayLinesCount(int _Count)
	{
		if (IsButtonClickEnabled() == false)
		{
			return;
		}

		if (_Count < 1 || _Count > m_PayLines.Length)
		{
			return;
		}

		m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

		for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            m_PayLines[i].HideLine();
        }

		m_ActivePayLinesCount = _Count;

		for (int i = 0; i < m_ActivePayLinesCount; i++)
        {
            // Each newly active line is shown, with the info menu's enabled state passed to
            // ShowLine.
            m_PayLines[i].ShowLine(m_MenuInfo.isActiveAndEnabled);
        }

        UpdateBetLineControls();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(Lines);
		SavePlayerStates();
	}

    /// <summary>
    /// Accepts only indices inside BetLineConfig and is ignored while clicks are debounced.
    /// </summary>
    private void SetBetLineIndex(int _Index)
    {
		if (IsButtonClickEnabled() == false)
		{
			return;
		}

		if (_Index < 0 || _Index >= BetLineConfig.Length)
        {
            return;
        }

        m_BetLineIndex = _Index;

		m_IsWonEffectEnabled = false;
        m_WonLinesIndex = 0;
        HideAllWonEffects();

        UpdateBetLineControls();
		TryUpdateMenuInfo();
		m_ButtonsAudio.PlayOneShot(Bet);
		SavePlayerStates();
    }

	/// <summary>
	/// Refreshes the stake texts and enables the bet and line buttons only when the machine is
	/// idle: no auto play, bonus, won display, risk round, moving reels or untaken win.
	/// </summary>
	private void UpdateBetLineControls()
	{
		BetText.text = (GetBet() * m_ActivePayLinesCount).ToString();
		LinesText.text = m_ActivePayLinesCount.ToString();
		BetLineText.text = GetBet().ToString();

		// Increase buttons stay off when the next step would cost more than current credits; the
		// untaken win is not counted here.
		bool IncLinesButtonEnabled = m_ActivePayLinesCount < m_PayLines.Length && GetBet() * (m_ActivePayLinesCount + 1) <= m_Credits;
		bool IncBetLineButtonEnabled = m_BetLineIndex < BetLineConfig.Length - 1 && GetBetByIndex(m_BetLineIndex + 1) * m_ActivePayLinesCount <= m_Credits;
        bool IsLinesAndBetButtonEnabled = m_IsAutoSpin == false
        								  && m_IsBonusGameActive == false
                                          && m_IsWonEffectEnabled == false
										  && m_IsRiskGameActive == false
										  && m_SpinedSymbolsCount <= 0
                                          && m_WinSum == 0;

        IncLinesButton.interactable = IsLinesAndBetButtonEnabled && IncLinesButtonEnabled;
        IncBetLineButton.interactable = IsLinesAndBetButtonEnabled && IncBetLineButtonEnabled;
        DecLinesButton.interactable = IsLinesAndBetButtonEnabled && m_ActivePayLinesCount > 1;
        DecBetLineButton.interactable = IsLinesAndBetButtonEnabled && m_BetLineIndex > 0;

		// Lines beyond the active count are hidden each time, so none stays visible after the
		// count drops.
		for (int i = m_ActivePayLinesCount; i < m_PayLines.Length; i++)
        {
            m_PayLines[i].HideLine();
        }
    }

    /// <summary>
    /// Shows or hides the base game panel, texts and stake buttons; Init hides them in a
    /// tournament, and hiding also hides every pay line.
    /// </summary>
    private void SetBaseGameControlsVisible(bool _IsVisible)
    {
        BaseUIPanelImage.gameObject.SetActive(_IsVisible);
        LinesText.gameObject.SetActive(_IsVisible);
        BetText.gameObject.SetActive(_IsVisible);
        BetLineText.gameObject.SetActive(_IsVisible);
        CreditsText.gameObject.SetActive(_IsVisible);
        WinText.gameObject.SetActive(_IsVisible);

        DecBetLineButton.gameObject.SetActive(_IsVisible);
        IncBetLineButton.gameObject.SetActive(_IsVisible);
        DecLinesButton.gameObject.SetActive(_IsVisible);
        IncLinesButton.gameObject.SetActive(_IsVisible);

        if(!_IsVisible)
        {
            for (int i = 0; i < m_PayLines.Length; i++)
            {
                m_PayLines[i].HideLine();
            }
        }
    }

    /// <summary>
    /// The pay table is updated only while the info menu is open.
    /// </summary>
    private void TryUpdateMenuInfo()
	{
		if (m_MenuInfo.isActiveAndEnabled == false)
		{
			return;
		}

		m_MenuInfo.GetPayTableInfo().UpdatePayInfoControls(GetBet(), m_ActivePayLinesCount);
	}

    /// <summary>
    /// Maps a reel and row to a position centred on the grid. Integer division gives 5 / 2 = 2 and
    /// 3 / 2 = 1, so cell (0,0) becomes (-2.84, -1.28) and cell (2,1) becomes (0,0).
    /// </summary>
    public static Vector2 CoordToPos(Vector2 _Coord)
    {
		Vector2 Pos = new Vector2((_Coord.x - CSlotMachine.ReelsCount / 2) * CSlotMachine.CellSize.x,
                                  (_Coord.y - CSlotMachine.SymbolsCount / 2) * CSlotMachine.CellSize.y);

		return Pos;
    }

    /// <summary>
    /// Spreads labels on a row outward from its centre. Successive calls give counters 0, 1, 2, 3,
    /// 4, which become 0, -2, 2, -4, 4 and halve to 0, -1, 1, -2, 2 steps of 0.256.
    /// </summary>
    public float GetLeftLabelPositionYOffset(int _SymbolIndex)
    {
        float LabelStep = CellSize.y / LabelOnSymbol;
        int GrafOffset = m_LeftLabelPositionYOffsets[_SymbolIndex];
        m_LeftLabelPositionYOffsets[_SymbolIndex]++;

        if (GrafOffset % 2 != 0)
        {
            GrafOffset = (-GrafOffset) - 1;
        }

        return (GrafOffset / 2) * LabelStep;
    }

    /// <summary>
    /// Same spreading rule as the left side, with its own counters.
    /// </summary>
    public float GetRightLabelPositionYOffset(int _SymbolIndex)
    {
        float LabelStep = CellSize.y / LabelOnSymbol;
        int GrafOffset = m_RightLabelPositionYOffsets[_SymbolIndex];
        m_RightLabelPositionYOffsets[_SymbolIndex]++;

        if (GrafOffset % 2 != 0)
        {
            GrafOffset = (GrafOffset * (-1)) - 1;
        }

        return (GrafOffset / 2) * LabelStep;
    }

    /// <summary>
    /// Scores the grid: each active line runs from its starting end, then a separate count of every
    /// ST_WILD on the screen pays as a scatter. Each win becomes a CWonLine, its amount is added to
    /// the win sum, and the result decides the next step.
    /// </summary>
    private void CheckPayLines()
	{
        m_WonLinesIndex = 0;
        m_IsWonEffectEnabled = false;
        m_WonLines.Clear();

        for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; LineIndex++)
        {
            List<int> WinSymbolIndices = new List<int>();
            List<CSymbol> WinSymbols = new List<CSymbol>();

            List<int> WildIndices = new List<int>();
            List<CSymbol> Wilds = new List<CSymbol>();

            Vector2[] WonLineCells = PayLinesConfig.GetLineCells(LineIndex);
            // The starting cell is the line's first cell left to right, or its last right to left;
            // CellsIndex below then walks away from it.
            int StartSymbolIndex = CheckType == ECheckPayLinesType.CPLT_FROM_LEFT_TO_RIGHT ? 0 : WonLineCells.Length - 1;
            CSymbol WinSymbol = m_Symbols[(int)WonLineCells[StartSymbolIndex].x, (int)WonLineCells[StartSymbolIndex].y];
            ESymbolType WinSymbolType = WinSymbol.GetSymbolType();

            // A leading ST_WILD sets no line type, so the first non-wild symbol that follows
            // decides it.
            ESymbolType OldSymbolType = (WinSymbolType == ESymbolType.ST_WILD) ? ESymbolType.ST_INVALID : WinSymbolType;

            WinSymbolIndices.Add(StartSymbolIndex);
            WinSymbols.Add(WinSymbol);

            if(WinSymbolType == ESymbolType.ST_WILD)
            {
                WildIndices.Add(StartSymbolIndex);
                Wilds.Add(WinSymbol);
            }

            for (int SymbolIndex = 1; SymbolIndex < WonLineCells.Length; SymbolIndex++)
            {
                int CellsIndex = (CheckType == ECheckPayLinesType.CPLT_FROM_LEFT_TO_RIGHT) ? SymbolIndex : StartSymbolIndex - SymbolIndex;
                CSymbol NewWinSymbol = m_Symbols[(int)WonLineCells[CellsIndex].x, (int)WonLineCells[CellsIndex].y];
                ESymbolType NewWinSymbolType = NewWinSymbol.GetSymbolType();

                // The run stops at the first non-wild symbol that differs from the line type. For
                // example A, W, A, B, A counts three symbols and stops at B.
                if (OldSymbolType != ESymbolType.ST_INVALID
                   && OldSymbolType != NewWinSymbolType
                   && NewWinSymbolType != ESymbolType.ST_WILD)
                {
                    break;
                }

                // WinSymbol follows the last non-wild symbol, so its min size and cost price the
                // line.
                if (NewWinSymbolType != ESymbolType.ST_WILD)
                {
                    OldSymbolType = NewWinSymbolType;
                    WinSymbol = NewWinSymbol;
                }

                WinSymbolIndices.Add(CellsIndex);
                WinSymbols.Add(NewWinSymbol);

                // A wild joins the wild list only when the symbol before it on the line was also a
                // wild.
                if(WinSymbolType == ESymbolType.ST_WILD && NewWinSymbolType == ESymbolType.ST_WILD)
                {
                    WildIndices.Add(CellsIndex);
                    Wilds.Add(NewWinSymbol);
                }

                WinSymbolType = NewWinSymbolType;
            }

            int WinSymbolCount = WinSymbolIndices.Count;
            int WinSymbolMinSize = WinSymbol.GetMinSize();

            int WildsCount = WildIndices.Count;
            // With no wilds the wild minimum is the reel count, which zero can never reach.
            int WildMinSize = GetReelsCount();

            if(WildsCount != 0)
            {
                WildMinSize = Wilds[0].GetMinSize();
            }

            // A line pays if either its symbol run or its wild list reaches the minimum length.
            if (WinSymbolCount < WinSymbolMinSize && WildsCount < WildMinSize)
            {
                continue;
            }

            // Symbol wins pay cost times bet, and wild wins also multiply by the active lines. If
            // costs were 10 for the run and 5 for the wilds at bet 2 on 15 lines, that gives 20
            // against 150, so the wild win is used.
            int WinSymbolSum = WinSymbol.GetCost(WinSymbolCount) * GetBet();
            int WinWildSum = 0;

            if(WildsCount != 0)
            {
                WinWildSum = Wilds[0].GetCost(WildsCount) * GetBet() * m_ActivePayLinesCount;
            }

            if(WinSymbolSum > WinWildSum)
            {
                float WonEffectTime = this.WonEffectTime;
                EWonType WonType = EWonType.WT_BASE;
                AudioClip WonAudio = IconsWonShort[(int)OldSymbolType];

                // Runs of ExtraWonEffectIconCount or more get the extra effect, its longer time
                // and the long sound; sound lists are indexed by symbol type number.
                if (WinSymbolCount >= ExtraWonEffectIconCount)
                {
                    WonEffectTime = ExtraWonEffectTime;
                    WonType = EWonType.WT_EXTRA;
                    WonAudio = IconsWonLong[(int)OldSymbolType];
                }

                // Greys the grid only before the first win is added, so it happens once per check.
                SetGreyscaleIconMode();

                foreach (CSymbol Symbol in WinSymbols)
                {
                    Symbol.ShowWonEffect(WonType);
			    }

                m_WonLines.Add(new CWonLine(WinSymbolSum, m_PayLines[LineIndex], WinSymbolIndices, WinSymbols, WonEffectTime, WonType, m_Audio, WonAudio));
                m_WinSum += WinSymbolSum;
            }
            else
            {
                SetGreyscaleIconMode();

                foreach (CSymbol Symbol in WinSymbols)
                {
                    Symbol.ShowWonEffect(EWonType.WT_BASE);
                }

                m_WonLines.Add(new CWonLine(WinWildSum, m_PayLines[LineIndex], WildIndices, Wilds, WonEffectTime, EWonType.WT_BASE, m_Audio, IconsWonShort[0]));
                m_WinSum += WinWildSum;
            }
        }

        // Index counts the ST_WILD symbols anywhere on the grid and also numbers them for the won
        // line.
        List<Vector2> WildPositions = new List<Vector2>();
        List<int> WildSymbolIndices = new List<int>();
        List<CSymbol> WildSymbols = new List<CSymbol>();
        int Index = 0;

        for (int ReelIndex = 0; ReelIndex < ReelsCount; ReelIndex++)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; SymbolIndex++)
            {
                CSymbol WinScatter = m_Symbols[ReelIndex, SymbolIndex];

                if (WinScatter.GetSymbolType() != ESymbolType.ST_WILD)
                {
                    continue;
                }

                WildPositions.Add(new Vector2(ReelIndex, SymbolIndex));
                WildSymbols.Add(WinScatter);
                WildSymbolIndices.Add(Index++);
            }
        }

        // Enough scatters pay cost times bet times active lines; the scatter line is added last,
        // and Take and Risk stay locked until its effect leads on.
        if(WildSymbols.Count > 0 && WildSymbols[0].GetMinSize() <= Index)
        {
            SetGreyscaleIconMode();

            CPayLine ScatterLine = CreateScatterLine(WildPositions);
            int ScatterSum = WildSymbols[0].GetCost(Index) * GetBet() * m_ActivePayLinesCount;
            m_WonLines.Add(new CWonLine(ScatterSum, ScatterLine, WildSymbolIndices, WildSymbols, ScatterEffectTime, EWonType.WT_SCATTER, m_Audio, IconsWonScatter));
            m_WinSum += ScatterSum;
            TakeButton.interactable = false;
            RiskButton.interactable = false;
        }

        WinText.text = m_WinSum.ToString();
        SetTournamentsWin(m_WinSum);
        SavePlayerStates();

        // Outside a tournament the stake is fitted to the new money; if nothing can be played the
        // game is over and nothing follows.
        if (m_IsTournamentActive == false && CheckCredits() == false)
        {
            return;
        }

        if(m_IsBonusGameActive)
        {
            m_BonusGame.SetWinText(m_WinSum);
        }

        // With no win, a finished tournament ends here; otherwise play continues.
        if (m_WonLines.Count == 0 && !CheckTournamentsGame())
        {
            return;
        }

        // The spin button comes back for a manual player even without a win.
        if (m_IsAutoSpin == false)
        {
            SpinButton.interactable = true;
            AutoButton.gameObject.SetActive(false);
        }

		// Wins start the display cycle; without wins a bonus spin moves to the bonus-icon step,
		// and auto play collects and spins again after AutoSpinTimeout.
		if (m_WonLines.Count > 0)
        {
            if (m_IsAutoSpin == false)
            {
                TakeButton.gameObject.SetActive(true);
                RiskButton.gameObject.SetActive(true);
            }

			m_IsWonEffectShowFirstTime = true;
			ShowAllWonEffects();
		}
        else if (m_IsBonusGameActive)
        {
            float DelayTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DelayTime,
            () =>
            {
                OnBonusEffectFinished();
            }));
        }
		else if (m_IsAutoSpin)
        {
            TakeWin();

            StartCoroutine(DelayAction(AutoSpinTimeout,
            () =>
            {
                StartSpin();
            }));
        }
    }

    /// <summary>
    /// Greys every filled grid cell, but only in grayscale mode and only while no won line has been
    /// added yet.
    /// </summary>
    private void SetGreyscaleIconMode()
    {
        if (m_CheatEffectType != EEffectType.ET_Grayscale || m_WonLines.Count > 0)
        {
            return;
        }

        foreach (CSymbol Symbol in m_Symbols)
        {
            if (Symbol != null)
            {
                Symbol.SetGrayScaleMode();
            }
        }
    }

    /// <summary>
    /// Starts the display cycle at the first won line and pauses the bonus music until
    /// HideWonEffect resumes it.
    /// </summary>
    private void ShowAllWonEffects()
    {
        m_IsWonEffectEnabled = true;
        m_WonEffectTime = 0.0f;
        m_WonLinesIndex = 0;
        if(m_IsBonusGameActive)
        {
            m_BonusBackAudio.Pause();
        }
        ShowWonEffect();
    }

    /// <summary>
    /// Stops the current sound and returns every pay line and filled symbol to its normal look.
    /// </summary>
    private void HideAllWonEffects()
	{
		if(m_Audio.isPlaying)
        {
            m_Audio.Stop();
        }

		foreach (CPayLine Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }

		foreach (CSymbol Symbol in m_Symbols)
        {
            if(Symbol != null)
            {
                Symbol.SetBaseColor();
                Symbol.HideWonEffect();
            }
        }
    }

	/// <summary>
	/// Dims the screen and shows the current won line for its first-pass time or
	/// WonEffectShowSecondTime. A scatter line first clears every symbol's effect so only the
	/// scatters stay highlighted.
	/// </summary>
	private void ShowWonEffect()
    {
    	SetDarkColor();
        CWonLine WonLine = m_WonLines[m_WonLinesIndex];
        m_EffectTimeout = m_IsWonEffectShowFirstTime ? WonLine.GetShowTime() : WonEffectShowSecondTime;

        if (WonLine.IsScatter())
        {
            foreach (CSymbol Symbol in m_Symbols)
            {
                Symbol.HideWonEffect();
            }
        }

		WonLine.ShowWonEffect(m_IsWonEffectShowFirstTime);
    }

    /// <summary>
    /// Ends the current won line and either shows the next one or closes the pass. The last line's
    /// type and the game state then choose what follows.
    /// </summary>
    private void HideWonEffect()
	{
		m_WonEffectTime = 0.0f;
        // Read before the index moves; when the pass ends this is the last line, which is the
        // scatter line whenever one was won.
        bool IsScatterLine = m_WonLines[m_WonLinesIndex].IsScatter();
        m_WonLines[m_WonLinesIndex].HideWonEffect(false);

        m_WonLinesIndex++;
        if (m_WonLinesIndex < m_WonLines.Count)
        {
            ShowWonEffect();
            return;
        }

        // Closing the pass: later passes use the shorter show time.
        m_IsWonEffectEnabled = false;
        bool IsWonEffectShowFirstTime = m_IsWonEffectShowFirstTime;
        m_IsWonEffectShowFirstTime = false;
        m_WonLinesIndex = 0;

        foreach (CPayLine Line in m_PayLines)
        {
            Line.HideOutLines();
            Line.SetLabelBaseColor();
        }

        if (m_IsBonusGameActive)
        {
            m_BonusBackAudio.Play();
        }

		// A scatter win grants BonusSpinCount spins, or adds them during a bonus game, then shows
		// the bonus panel and saves the new state.
		if (IsScatterLine)
		{
            SetDarkColor();

            if(!m_IsBonusGameActive)
            {
                m_BonusSpinCount = BonusSpinCount;
            }
            else
            {
                m_BonusSpinCount += BonusSpinCount;
            }

            m_BonusGame.ShowPanel(m_IsBonusGameActive, false);
            if(m_IsTournamentActive && !m_IsBonusGameActive)
            {
                m_TournamentGame.SetUIVisible(false, true);
            }
            m_IsBonusGameActive = true;
            SavePlayerStates();
        }
        else if (m_IsBonusGameActive)
        {
            // Within a bonus game the bonus icons are processed next, and OnBonusEffectFinished
            // runs once their timed effects end.
            float DelayTime = CheckBonusGameIcon();
            StartCoroutine(DelayAction(DelayTime,
            () =>
            {
                OnBonusEffectFinished();
            }));
        }
        else if (m_IsAutoSpin)
        {
            // Auto play collects the win and spins again, unless the tournament has just ended.
            TakeWin();

            if(!CheckTournamentsGame())
            {
                return;
            }

            StartCoroutine(DelayAction(AutoSpinTimeout,
			() =>
			{
				StartSpin();
			}));
        }
        else
        {
            // A manual player sees the wins again in a loop until Take or Risk; the waiting effect
            // starts only after the first pass.
            ShowAllWonEffects();

            if(IsWonEffectShowFirstTime)
            {
                PlayWaitingTakeWon();
            }
        }
    }

	/// <summary>
	/// Darkens every symbol in grayscale mode and every pay line label in any mode.
	/// </summary>
	private void SetDarkColor()
	{
		if (m_CheatEffectType == EEffectType.ET_Grayscale)
		{
			foreach(CSymbol Symbol in m_Symbols)
			{
				Symbol.SetDarkColor();
			}
		}

		foreach (CPayLine Line in m_PayLines)
		{
			Line.SetLabelDarkColor();
		}
	}

	/// <summary>
	/// Shows the bonus panel as finished, clears the spin count and offers Take and Risk for the
	/// total.
	/// </summary>
	private void FinishBonusGame()
	{
		m_BonusGame.ShowPanel(m_IsBonusGameActive, true);
		m_BonusSpinCount = 0;
		TakeButton.gameObject.SetActive(true);
		RiskButton.gameObject.SetActive(true);
		AutoButton.gameObject.SetActive(false);
		StopAutoButton.gameObject.SetActive(false);
	}

    /// <summary>
    /// Every timed step here goes through this coroutine; the callback runs later, so it reads
    /// fields as they are then.
    /// </summary>
    private IEnumerator DelayAction(float _DeltaTime, System.Action _Callback)
    {
        // Suspend the coroutine execution for the given amount of seconds using WaitForSecond
        yield return new WaitForSeconds(_DeltaTime);
        // Call method
        _Callback();
    }

    /// <summary>
    /// Handles the bonus icon in a bonus spin and returns the seconds its timed effects take, so
    /// callers wait that long. The first bonus icon on each reel marks that reel; if enough reels
    /// are marked, their other cells turn into bonus icons one by one and each active line pays the
    /// bonus sum in turn.
    /// </summary>
    private float CheckBonusGameIcon()
    {
        HideAllWonEffects();
        ESymbolType BonusType = GetBonusIconType();
        List<Vector2> BonusReels = new List<Vector2>();
        List<int> BonusIndices = new List<int>();
        List<CSymbol> BonusIcons = new List<CSymbol>();

        // Only the first bonus icon per reel is kept, so BonusCount is the number of reels showing
        // one.
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ReelIndex++)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; SymbolIndex++)
            {
                CSymbol BonusIcon = m_Symbols[ReelIndex, SymbolIndex];

                if (BonusIcon.GetSymbolType() != BonusType)
                {
                    continue;
                }

                BonusReels.Add(new Vector2(ReelIndex, SymbolIndex));
                BonusIcons.Add(BonusIcon);
                BonusIndices.Add(ReelIndex);
                break;
            }
        }

        int BonusCount = BonusIcons.Count;

        // Too few marked reels means no bonus step and no delay.
        if (BonusCount == 0 || BonusCount < BonusIcons[0].GetMinSize())
        {
            return 0.0f;
        }

        foreach (CSymbol Icon in m_Symbols)
		{
			Icon.HideWonEffect();
		}

        if(m_CheatEffectType == EEffectType.ET_Grayscale)
		{
			foreach (CSymbol Icon in BonusIcons)
			{
				Icon.SetDefaultMode();
			}
		}

        RuntimeAnimatorController BonusAnimatorController = BonusIcons[0].GetAnimatorController();
        float DelayTime = 0.0f;

        // DelayTime is still zero here, so all other icons grey at the next frame.
        for (int ReelIndex = 0; ReelIndex < ReelsCount; ReelIndex++)
        {
            for (int SymbolIndex = 0; SymbolIndex < SymbolsCount; SymbolIndex++)
            {
                CSymbol Icon = m_Symbols[ReelIndex, SymbolIndex];

                if (Icon.GetSymbolType() == BonusType)
                {
                    continue;
                }

                // Icon is declared inside the loop, so each callback keeps its own symbol.
                StartCoroutine(DelayAction(DelayTime,
                () =>
                {
                    Icon.SetGrayScaleMode();
                }));
            }
        }

        // Each marked reel is filled from the top row down, one cell per BonusSetingIconTimeout.
        // With three marked reels of one bonus icon each, six cells change and the delay reaches
        // 1.5 seconds.
        foreach (Vector2 BonusReel in BonusReels)
        {
            for (int BonusSymbolIndex = SymbolsCount - 1; BonusSymbolIndex >= 0; BonusSymbolIndex--)
            {
                CSymbol Icon = m_Symbols[(int)BonusReel.x, BonusSymbolIndex];

                if (Icon.GetSymbolType() != BonusType)
                {
                    DelayTime += BonusSetingIconTimeout;
                    StartCoroutine(DelayAction(DelayTime,
                    () =>
                    {
                        Icon.SetDefaultMode();
                    }));

                    StartCoroutine(DelayAction(DelayTime,
                    () =>
                    {
                        Icon.SetBonusAnimatorController(BonusAnimatorController);
                    }));

                    StartCoroutine(DelayAction(DelayTime,
                    () =>
                    {
                        m_Audio.PlayOneShot(IconsSetBonus);
                    }));
                }
            }
        }

        // Every line pays the same sum: bonus icon cost for the marked reel count times bet,
        // without a line multiplier.
        List<CWonLine> BonusLines = new List<CWonLine>();
        int BonusIconSum = BonusIcons[0].GetCost(BonusCount) * GetBet();
        List<CSymbol> SpecialIcons = new List<CSymbol>();

        // Each line collects its cells on marked reels, so a symbol can appear in several lines.
        for (int LineIndex = 0; LineIndex < m_ActivePayLinesCount; LineIndex++)
        {
            Vector2[] LineCells = PayLinesConfig.GetLineCells(LineIndex);
            List<CSymbol> LineIcons = new List<CSymbol>();

            for (int BonusIndex = 0; BonusIndex < BonusReels.Count; BonusIndex++)
            {
                for (int CellIndex = 0; CellIndex < LineCells.Length; CellIndex++)
                {
                    Vector2 BonusCell = BonusReels[BonusIndex];

                    if (BonusCell.x == LineCells[CellIndex].x)
                    {
                        CSymbol Icon = m_Symbols[(int)LineCells[CellIndex].x, (int)LineCells[CellIndex].y];
                        LineIcons.Add(Icon);
                        SpecialIcons.Add(Icon);
                    }
                }
            }

            BonusLines.Add(new CWonLine(BonusIconSum, m_PayLines[LineIndex], BonusIndices, LineIcons, 0.0f, EWonType.WT_BONUS, m_Audio, IconsWonBonus));
        }

        for(int i = 0; i < SpecialIcons.Count; i++)
        {
            CSymbol SpecialIcon = SpecialIcons[i];

            StartCoroutine(DelayAction(DelayTime + BonusPlayEffectTimeout,
            () =>
            {
                SpecialIcon.ShowWonEffect(EWonType.WT_BONUS);
            }));
        }

        // Lines pay one after another, each BonusPlayEffectTimeout apart, adding to the win only
        // when its effect fires. With 1.5 seconds already used and 15 lines, the last line pays at
        // 6.0 seconds and the total returned is 6.3.
        for(int i = 0; i < BonusLines.Count; i++)
        {
            CWonLine Line = BonusLines[i];
            DelayTime += BonusPlayEffectTimeout;

            StartCoroutine(DelayAction(DelayTime,
            () =>
            {
                SetDarkColor();
            }));

            StartCoroutine(DelayAction(DelayTime,
            () =>
            {
                Line.ShowWonEffect(false);
                m_WinSum += BonusIconSum;
                WinText.text = m_WinSum.ToString();
                SetTournamentsWin(m_WinSum);
                m_BonusGame.SetWinText(m_WinSum);
            }));

            StartCoroutine(DelayAction(DelayTime + BonusPlayEffectTimeout,
            () =>
            {
                Line.HideWonEffect(false);
            }));
        }

        // A final step clears all effects after the last line, and the returned value covers it.
        DelayTime += BonusPlayEffectTimeout;
        StartCoroutine(DelayAction(DelayTime,
        () =>
        {
            HideAllWonEffects();
        }));
        SavePlayerStates();
        return DelayTime;
    }

	/// <summary>
	/// Ends the bonus game when no spins remain, otherwise spins again.
	/// </summary>
	private void OnBonusEffectFinished()
	{
		if (m_BonusSpinCount <= 0)
		{
			FinishBonusGame();
		}
		else
		{
			StartSpin();
		}
	}

    /// <summary>
    /// Enables Take and Risk and starts the waiting effect unless one is already running.
    /// </summary>
    private void PlayWaitingTakeWon()
    {
        TakeButton.interactable = true;
        RiskButton.interactable = true;
        if (m_IsWaitingEnabled)
        {
            return;
        }
        m_IsWaitingEnabled = true;

        PlayWaitingEffect();
    }

    /// <summary>
    /// Swaps the Take and Risk sprites four times per cycle, at 0, 0.5, 1.0 and 1.5 seconds with
    /// the defaults, with Take on at even steps, then plays the sound and schedules the next cycle.
    /// </summary>
    private void PlayWaitingEffect()
    {
        if(!m_IsWaitingEnabled)
        {
            return;
        }

        float DelayTime = 0.0f;

        for(int i = 0, Count = 4; i < Count; i++)
        {
            DelayTime = PlayWaitingEffectTime / Count * i;
            bool IsTakeEnabled = i % 2 == 0;

            StartCoroutine(DelayAction(DelayTime,
            () =>
            {
                SetTakeRiskButtonSprite(IsTakeEnabled, !IsTakeEnabled);
            }));
        }

        m_Audio.PlayOneShot(WaitingTakeWon);

        // The loop ends when a later call finds m_IsWaitingEnabled cleared.
        StartCoroutine(DelayAction(PlayWaitingEffectTime, PlayWaitingEffect));
    }

    /// <summary>
    /// Sprites are reset before the flag is cleared, because SetTakeRiskButtonSprite ignores calls
    /// once it is false.
    /// </summary>
    private void StopWaitingEffect()
    {
        SetTakeRiskButtonSprite(true, true);
        m_IsWaitingEnabled = false;
    }

    /// <summary>
    /// Does nothing while no waiting effect runs, so pending sprite steps from a stopped loop
    /// change nothing.
    /// </summary>
    private void SetTakeRiskButtonSprite(bool _IsTakeEnabled, bool _IsRiskEnabled)
    {
        if(!m_IsWaitingEnabled)
        {
            return;
        }

        TakeButton.image.sprite = _IsTakeEnabled ? TakeButtonEnabledSprite : TakeButtonDisabledSprite;
        RiskButton.image.sprite = _IsRiskEnabled ? RiskButtonEnabledSprite : RiskButtonDisabledSprite;
    }

    /// <summary>
    /// Outside a tournament bonus state goes to ObscuredPrefs and credits, lines, bet and win go
    /// through UserManager; in a tournament all of it goes to the tournament object.
    /// </summary>
    public void SavePlayerStates()
    {
        if(!m_IsTournamentActive)
        {
            ObscuredPrefs.SetBool("IsBonusGameActive", m_IsBonusGameActive);
            ObscuredPrefs.SetInt("BonusIconType", m_BonusIconType);
            ObscuredPrefs.SetInt("BonusSpinCount", m_BonusSpinCount);
            ObscuredPrefs.Save();

            UserManager.Instance.SetLinesCount(m_ActivePayLinesCount);
            UserManager.Instance.SetBetIndex(m_BetLineIndex);
            UserManager.Instance.SetWinSum(m_WinSum);
            UserManager.Instance.SaveUserStates(m_Credits);
        }
        else
        {
            m_TournamentGame.SavePlayerStates(m_WinSum, m_IsBonusGameActive, m_BonusIconType, m_BonusSpinCount);
        }
    }

    private void LoadPlayerStates()
    {
        // The tournament flag decides where every other value is read from.
        m_IsTournamentActive = ObscuredPrefs.GetBool("IsTournamentActive");

        if (!m_IsTournamentActive)
        {
            // Missing keys fall back to inspector defaults, no win and no bonus game.
            m_Credits = ObscuredPrefs.HasKey("Credits") ? ObscuredPrefs.GetInt("Credits") : DefaultCredits;
            m_ActivePayLinesCount = ObscuredPrefs.HasKey("LinesCount") ? ObscuredPrefs.GetInt("LinesCount") : DefaultLinesCount;
            m_BetLineIndex = ObscuredPrefs.HasKey("BetIndex") ? ObscuredPrefs.GetInt("BetIndex") : DefaultBetIndex;
            m_WinSum = ObscuredPrefs.HasKey("WinSum") ? ObscuredPrefs.GetInt("WinSum") : 0;
            m_IsBonusGameActive = ObscuredPrefs.HasKey("IsBonusGameActive") ? ObscuredPrefs.GetBool("IsBonusGameActive") : false;
            m_BonusIconType = ObscuredPrefs.HasKey("BonusIconType") ? ObscuredPrefs.GetInt("BonusIconType") : -1;
            m_BonusSpinCount = ObscuredPrefs.HasKey("BonusSpinCount") ? ObscuredPrefs.GetInt("BonusSpinCount") : 0;
        }
        else
        {
            // A tournament always starts from default credits and lines, with its own bet and its
            // saved win and bonus state.
            CCurrentTournamentData CurrentTournament = UserManager.Instance.GetCurrentTournament();

            m_Credits = DefaultCredits;
            m_ActivePayLinesCount = DefaultLinesCount;
            m_BetLineIndex = 0;
            m_TournamentBet = CurrentTournament.m_Bet;
            m_WinSum = CurrentTournament.m_WinSum;
            m_IsBonusGameActive = CurrentTournament.m_IsBonusGameActive;
            m_BonusIconType = CurrentTournament.m_BonusIconType;
            m_BonusSpinCount = CurrentTournament.m_BonusSpinCount;

            m_TournamentGame.LoadPlayerStates(CurrentTournament.m_ID, CurrentTournament.m_Score, CurrentTournament.m_SpinCount, CurrentTournament.m_TimeLeft);
        }
    }

    /// <summary>
    /// Checks for the tournament end only when the machine is idle: no won lines queued, no moving
    /// reels, no bonus game.
    /// </summary>
    public void OnTournamentTimeFinished()
    {
        if(m_WonLinesIndex < m_WonLines.Count || m_SpinedSymbolsCount > 0 || m_IsBonusGameActive)
        {
            return;
        }

        CheckTournamentsGame();
    }

    /// <summary>
    /// Shows a video only once after a finished bonus game.
    /// </summary>
    private void TryShowVideoAds()
    {
        if(!m_WasBonusGamePlaying)
        {
            return;
        }

        m_WasBonusGamePlaying = false;
        m_AdsSystem.ShowVideo();
    }

    /// <summary>
    /// Accepts a click only if ButtonDisabledTime has passed since the last accepted one, and
    /// restarts the timer when it does.
    /// </summary>
    private bool IsButtonClickEnabled()
    {
        if(m_ButtonDisabledTimeout < ButtonDisabledTime)
        {
            return false;
        }

        m_ButtonDisabledTimeout = 0.0f;
        return true;
    }

    private void SetTournamentsWin(int _Win)
    {
        if(!m_IsTournamentActive)
        {
            return;
        }

        m_TournamentGame.SetWin(_Win);
    }

    private void AddTournamentsScore(int _Score)
    {
        if(!m_IsTournamentActive)
        {
            return;
        }

        m_TournamentGame.AddScore(_Score);
    }
    
    /// <summary>
    /// During a tournament outside a bonus game, ends the game and stops auto play when the
    /// tournament cannot continue; returns false in that case.
    /// </summary>
    private bool CheckTournamentsGame()
    {
        if(m_IsTournamentActive && !m_IsBonusGameActive)
        {
            if(!m_TournamentGame.CanContinueGame())
            {
                m_IsAutoSpin = false;
                GameOver();
                return false;
            }
        }

        return true;
    }
}
