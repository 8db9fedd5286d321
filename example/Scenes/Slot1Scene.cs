// The host's builder of the "Slot1" scene: what the engine's scene file and inspector hold for the slot
// machine (cameras, reels of symbol prefabs with their pay tables, the 15 pay lines, the UI bound to its
// handlers, the info menu, the bonus, risk and tournament games, audio clips). Art is blank placeholders.
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Builds the scene in dependency order: symbol prefabs first, because the reels, the info pay
/// table and the bonus icon list refer to them. Then come the pay lines, the UI, the audio and the
/// sub-games, each assigned to a field of the slot machine component.
/// </summary>
public static class Slot1Scene
{
    #region Game Data

    // Symbol prefixes in ESymbolType order (ST_WILD = 0 is the book).
    private static readonly string[] SymbolNames = { "Book", "Ten", "Jack", "Queen", "King", "Ace", "High1", "High2", "High3", "High4" };

    // Pay table per symbol type: {Count, Cost} pairs. The book pays as a scatter (times bet x lines) from 3,
    // the cards from 3, the high symbols from 2.
    private static readonly int[][] PayTable =
    {
        new int[] { 3, 2, 4, 20, 5, 200 },
        new int[] { 3, 5, 4, 25, 5, 100 },
        new int[] { 3, 5, 4, 25, 5, 100 },
        new int[] { 3, 5, 4, 25, 5, 100 },
        new int[] { 3, 5, 4, 40, 5, 150 },
        new int[] { 3, 5, 4, 40, 5, 150 },
        new int[] { 2, 5, 3, 30, 4, 100, 5, 750 },
        new int[] { 2, 5, 3, 30, 4, 100, 5, 750 },
        new int[] { 2, 5, 3, 40, 4, 400, 5, 2000 },
        new int[] { 2, 10, 3, 100, 4, 1000, 5, 5000 }
    };

    /// <summary>
    /// These short aliases keep the reel strip table below readable; each equals the ESymbolType
    /// member it is set to.
    /// </summary>
    private const ESymbolType W = ESymbolType.ST_WILD;
    private const ESymbolType T = ESymbolType.ST_TEN;
    private const ESymbolType J = ESymbolType.ST_JACK;
    private const ESymbolType Q = ESymbolType.ST_QUEEN;
    private const ESymbolType K = ESymbolType.ST_KING;
    private const ESymbolType A = ESymbolType.ST_ACE;
    private const ESymbolType H1 = ESymbolType.ST_HIGH_1;
    private const ESymbolType H2 = ESymbolType.ST_HIGH_2;
    private const ESymbolType H3 = ESymbolType.ST_HIGH_3;
    private const ESymbolType H4 = ESymbolType.ST_HIGH_4;

    // Reel strips of 18: every type on every reel, one book each, no type twice in any 3 visible cells
    // (so a bonus symbol counts at most once per reel). One book in 18 cells makes three or more books
    // come about once in 28 spins, so that free games retrigger rarely enough for the bonus to end.
    private static readonly ESymbolType[][] ReelStrips =
    {
        new ESymbolType[] { H2, T, A, H3, K, Q, H1, J, H2, Q, H3, K, T, W, H4, H1, J, A },
        new ESymbolType[] { H2, H3, H4, W, T, Q, J, H3, H1, A, T, K, H2, A, Q, K, J, H1 },
        new ESymbolType[] { K, H2, J, A, W, H1, J, K, H4, T, Q, A, H3, T, H2, H3, Q, H1 },
        new ESymbolType[] { A, K, W, J, H1, T, H4, H3, H2, K, Q, T, J, H2, A, Q, H3, H1 },
        new ESymbolType[] { A, Q, J, H1, T, A, H4, K, H2, H3, T, W, Q, H2, H3, K, H1, J }
    };

    // The 15 pay lines: the row (0 = top) on each of the 5 reels.
    private static readonly int[][] PayLineRows =
    {
        new int[] { 1, 1, 1, 1, 1 },
        new int[] { 0, 0, 0, 0, 0 },
        new int[] { 2, 2, 2, 2, 2 },
        new int[] { 0, 1, 2, 1, 0 },
        new int[] { 2, 1, 0, 1, 2 },
        new int[] { 1, 0, 0, 0, 1 },
        new int[] { 1, 2, 2, 2, 1 },
        new int[] { 0, 0, 1, 2, 2 },
        new int[] { 2, 2, 1, 0, 0 },
        new int[] { 1, 2, 1, 0, 1 },
        new int[] { 1, 0, 1, 2, 1 },
        new int[] { 0, 1, 1, 1, 0 },
        new int[] { 2, 1, 1, 1, 2 },
        new int[] { 0, 1, 0, 1, 0 },
        new int[] { 2, 1, 2, 1, 2 }
    };

    /// <summary>
    /// Fifteen colours, one per pay line in PayLineRows order, copied into the config.
    /// </summary>
    private static readonly Color[] LineColors =
    {
        new Color(1f, 0.85f, 0f, 1f), new Color(1f, 0.2f, 0.2f, 1f), new Color(0.2f, 0.8f, 0.2f, 1f),
        new Color(0.2f, 0.4f, 1f, 1f), new Color(1f, 0.5f, 0f, 1f), new Color(0.8f, 0.2f, 0.8f, 1f),
        new Color(0f, 0.8f, 0.8f, 1f), new Color(1f, 0.6f, 0.7f, 1f), new Color(0.6f, 1f, 0.2f, 1f),
        new Color(0.6f, 0.4f, 0.2f, 1f), new Color(0.5f, 0.5f, 1f, 1f), new Color(1f, 1f, 0.5f, 1f),
        new Color(0.4f, 0.8f, 0.6f, 1f), new Color(0.9f, 0.4f, 0.4f, 1f), new Color(0.7f, 0.7f, 0.7f, 1f)
    };

    /// <summary>
    /// The bet steps a line can take, copied into the machine at build time.
    /// </summary>
    private static readonly int[] BetSteps = { 1, 2, 5, 10, 20, 50, 100 };

    /// <summary>
    /// The thirteen card ranks from two to ace in rising order; the risk game's card list is filled
    /// in this order.
    /// </summary>
    private static readonly ECardType[] CardTypes =
    {
        ECardType.CT_TWO, ECardType.CT_THREE, ECardType.CT_FOUR, ECardType.CT_FIVE, ECardType.CT_SIX,
        ECardType.CT_SEVEN, ECardType.CT_EIGHT, ECardType.CT_NINE, ECardType.CT_TEN, ECardType.CT_JACK,
        ECardType.CT_QUEEN, ECardType.CT_KING, ECardType.CT_ACE
    };

    /// <summary>
    /// The number of participant rows built for the tournament UI.
    /// </summary>
    private const int ParticipantsCount = 5;

    #endregion

    #region Public Methods

    public static void Build()
    {
        // Four cameras are made, and only the icons camera gets an extra component.
        SceneKit.Camera("MainCamera");
        SceneKit.Camera("IconsCamera").gameObject.AddComponent<CScrissorCamera>();
        SceneKit.Camera("LinesCamera");
        SceneKit.Camera("UICamera");
        GameObject Ui = SceneKit.Canvas().gameObject;

        GameObject SlotObject = SceneKit.Make("SlotMachine");
        SlotObject.AddComponent<AudioSource>();
        CSlotMachine Slot = SlotObject.AddComponent<CSlotMachine>();

        // The symbols have to exist before the reels, the info pay table and the bonus icon list,
        // which all take these prefab references.
        CSymbol[] Symbols = MakeSymbols();
        Slot.BaseReel = MakeReels(SlotObject, Symbols);
        Slot.PayLineBase = MakePayLinePrefab();
        Slot.PayLinesConfig = MakePayLinesConfig(SlotObject);
        // The array is cloned, so changes made to the machine's copy leave the static table
        // intact.
        Slot.BetLineConfig = (int[])BetSteps.Clone();

        // The bonus background group is built inactive with its 30 s music clip, stored on the
        // machine and later passed to the bonus game as well.
        GameObject BonusBackground = SceneKit.Make("BonusBackgroundGroup");
        AudioSource BonusMusic = BonusBackground.AddComponent<AudioSource>();
        BonusMusic.clip = SceneKit.Clip("BonusBackgroundMusic", 30f);
        BonusBackground.AddComponent<Animator>();
        SceneKit.Add<SpriteRenderer>("BonusBackground", BonusBackground).sprite = SceneKit.Sprite("BonusBackground");
        BonusBackground.SetActive(false);
        Slot.BonusBackgroundGroup = BonusBackground;

        // BuildBaseUI returns its group so the bonus game can be given the same object.
        GameObject BaseUIGroup = BuildBaseUI(Ui, Slot);
        BuildAudio(Slot);

        // The ads debug text lives in a panel that starts inactive, and the ads system is a
        // separate root object.
        GameObject DebugPanel = SceneKit.Make("DebugPanel", Ui);
        CAdsSystem Ads = SceneKit.Add<CAdsSystem>("AdsSystem");
        Ads.DebugText = SceneKit.Text("AdsDebugText", DebugPanel);
        DebugPanel.SetActive(false);
        Slot.DebugPanel = DebugPanel;
        Slot.m_AdsSystem = Ads;
        // The cheat bonus button is wired to the machine but not kept in a field.
        SceneKit.Button("CheatBonusButton", Ui, Slot.OnCheatBonusButtonClick);

        Slot.m_MenuInfo = BuildMenuInfo(Ui, Symbols);
        Slot.m_BonusGame = BuildBonusGame(Ui, Symbols, BaseUIGroup, BonusBackground);
        Slot.m_RiskGame = BuildRiskGame();
        Slot.m_TournamentGame = BuildTournamentGame(Ui);
    }

    #endregion

    #region Reels And Symbols

    private static CSymbol[] MakeSymbols()
    {
        // Both materials use the same Sprites/Default shader and differ only in name; every symbol
        // shares this one pair.
        Material DefaultMaterial = new Material(Shader.Find("Sprites/Default"));
        DefaultMaterial.name = "SpritesDefault";
        Material GrayScaleMaterial = new Material(Shader.Find("Sprites/Default"));
        GrayScaleMaterial.name = "SpritesGrayScale";

        CSymbol[] Symbols = new CSymbol[SymbolNames.Length];

        // Index i doubles as the symbol type, so SymbolNames must follow ESymbolType order and
        // PayTable needs a row for every name.
        for (int i = 0; i < SymbolNames.Length; i++)
        {
            string Name = "Symbol" + SymbolNames[i];
            GameObject Root = SceneKit.Make(Name);

            SpriteRenderer Renderer = Root.AddComponent<SpriteRenderer>();
            Renderer.sprite = SceneKit.Sprite(Name);
            Renderer.color = new Color(1f, 1f, 1f, 1f);
            Renderer.material = DefaultMaterial;

            // Each symbol gets its own empty animator controller carrying its name.
            RuntimeAnimatorController Controller = new RuntimeAnimatorController();
            Controller.name = Name;
            Root.AddComponent<Animator>().runtimeAnimatorController = Controller;

            // LastCadr is a child sprite, and the symbol keeps a reference to it as a separate
            // object.
            SpriteRenderer LastCadr = SceneKit.Add<SpriteRenderer>("LastCadr", Root);
            LastCadr.sprite = SceneKit.Sprite(Name + "LastCadr");
            LastCadr.color = new Color(1f, 1f, 1f, 1f);

            CSymbol Symbol = Root.AddComponent<CSymbol>();
            Symbol.Type = (ESymbolType)i;
            Symbol.Prefix = SymbolNames[i];
            Symbol.PayData = MakePayData(PayTable[i]);
            Symbol.BonusIconOnReeel = SceneKit.Sprite(Name + "BonusOnReel");
            Symbol.BonusIconOnHUD = SceneKit.Sprite(Name + "BonusOnHUD");
            Symbol.DefaultMaterial = DefaultMaterial;
            Symbol.GrayScaleMaterial = GrayScaleMaterial;
            Symbol.LastCadr = LastCadr.gameObject;

            // The symbol object becomes a prefab. The component kept here is the one the reels and
            // the info menu refer to.
            Engine.MakePrefab(Root);
            Symbols[i] = Symbol;
        }

        return Symbols;
    }

    private static CSymbol.CPayData[] MakePayData(int[] _Pairs)
    {
        // Each consecutive pair becomes one entry: {3, 2, 4, 20, 5, 200} gives counts 3, 4, 5 with
        // costs 2, 20, 200. Halving the length drops an odd trailing number.
        CSymbol.CPayData[] Data = new CSymbol.CPayData[_Pairs.Length / 2];

        for (int i = 0; i < Data.Length; i++)
        {
            Data[i] = new CSymbol.CPayData();
            Data[i].Count = _Pairs[i * 2];
            Data[i].Cost = _Pairs[i * 2 + 1];
        }

        return Data;
    }

    private static CReel[] MakeReels(GameObject _Slot, CSymbol[] _Symbols)
    {
        CReel[] Reels = new CReel[ReelStrips.Length];

        for (int i = 0; i < ReelStrips.Length; i++)
        {
            // Reels are named Reel1 to Reel5 and are parented to the slot object.
            CReel Reel = SceneKit.Add<CReel>("Reel" + (i + 1), _Slot);
            Reel.BaseSymbols = new CSymbol[ReelStrips[i].Length];
            Reel.PrefixSymbols = new string[ReelStrips[i].Length];

            // Each strip cell finds its prefab by casting its type to an index, which keeps
            // BaseSymbols and PrefixSymbols parallel. Cell 0 of the first reel is H2, giving the
            // High2 prefab and the prefix High2.
            for (int j = 0; j < ReelStrips[i].Length; j++)
            {
                Reel.BaseSymbols[j] = _Symbols[(int)ReelStrips[i][j]];
                Reel.PrefixSymbols[j] = _Symbols[(int)ReelStrips[i][j]].Prefix;
            }

            Reels[i] = Reel;
        }

        return Reels;
    }

    #endregion

    #region Pay Lines

    /// <summary>
    /// Segment and dot prefabs are made per caller, so the outline and the pay line each get their
    /// own pair.
    /// </summary>
    private static GameObject MakeSegmentPrefab(string _Name)
    {
        GameObject Segment = SceneKit.Make(_Name);
        Segment.AddComponent<LineRenderer>();
        return Engine.MakePrefab(Segment);
    }

    private static GameObject MakeDotPrefab(string _Name)
    {
        GameObject Dot = SceneKit.Make(_Name);
        Dot.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(_Name);
        return Engine.MakePrefab(Dot);
    }

    private static CPayLine MakePayLinePrefab()
    {
        // The outline is assembled from its own segment, dot, score image and score text prefabs,
        // and becomes a prefab itself before the pay line refers to it.
        COutLine OutLine = SceneKit.Add<COutLine>("OutLine");
        OutLine.SegmentBase = MakeSegmentPrefab("OutLineSegment");
        OutLine.DotBase = MakeDotPrefab("OutLineDot");
        // The image and text bases are created with no parent, and each is turned into its own
        // prefab.
        OutLine.ScoreImageBase = SceneKit.Image("OutLineScoreImage", null);
        OutLine.ScoreImageBase.sprite = SceneKit.Sprite("OutLineScoreImage");
        Engine.MakePrefab(OutLine.ScoreImageBase.gameObject);
        OutLine.ScoreTextBase = SceneKit.Text("OutLineScoreText", null);
        Engine.MakePrefab(OutLine.ScoreTextBase.gameObject);
        Engine.MakePrefab(OutLine.gameObject);

        // The pay line prefab holds the outline prefab and its own label prefabs. The machine gets
        // this single prefab plus the config that says where each line runs.
        CPayLine PayLine = SceneKit.Add<CPayLine>("PayLine");
        PayLine.SegmentBase = MakeSegmentPrefab("PayLineSegment");
        PayLine.DotBase = MakeDotPrefab("PayLineDot");
        PayLine.OutLineBase = OutLine;
        PayLine.LabelImageBase = SceneKit.Image("PayLineLabelImage", null);
        PayLine.LabelImageBase.sprite = SceneKit.Sprite("PayLineLabel");
        Engine.MakePrefab(PayLine.LabelImageBase.gameObject);
        PayLine.LabelTextBase = SceneKit.Text("PayLineLabelText", null);
        Engine.MakePrefab(PayLine.LabelTextBase.gameObject);
        Engine.MakePrefab(PayLine.gameObject);

        return PayLine;
    }

    private static CPayLineConfig MakePayLinesConfig(GameObject _Slot)
    {
        // The reel and row counts come from the machine's constants, so the grid follows them.
        // Every PayLineRows entry needs at least ReelsCount values, each below SymbolsCount.
        int Reels = CSlotMachine.ReelsCount;
        int Rows = CSlotMachine.SymbolsCount;
        int LinesCount = PayLineRows.Length;

        CPayLineConfig Config = SceneKit.Add<CPayLineConfig>("PayLinesConfig", _Slot);
        Config.LinesCount = LinesCount;
        Config.m_Colors = (Color[])LineColors.Clone();
        Config.m_ScatterColor = new Color(1f, 0.9f, 0.3f, 1f);
        // One flag per line, reel and row, all false until the loop sets one cell per reel.
        Config.m_Cells = new bool[LinesCount * Reels * Rows];

        for (int Line = 0; Line < LinesCount; Line++)
        {
            for (int Column = 0; Column < Reels; Column++)
            {
                Config.m_Cells[Line * Reels * Rows + Column + PayLineRows[Line][Column] * Reels] = true;
            }
        }

        return Config;
    }

    #endregion

    #region Base UI And Audio

    private static GameObject BuildBaseUI(GameObject _Ui, CSlotMachine _Slot)
    {
        // The base UI's controller gets two end states: a 0.5 s fade-out and an instant invisible
        // one.
        GameObject BaseUIGroup = SceneKit.Make("BaseUIGroup", _Ui);
        RuntimeAnimatorController BaseUIController = new RuntimeAnimatorController();
        BaseUIController.name = "BaseUIAnim";
        BaseUIController.AddInactiveEnd("BaseUIAnimFadeOut", 0.5f);
        BaseUIController.AddInactiveEnd("BaseUIAnimInvisible", 0f);
        BaseUIGroup.AddComponent<Animator>().runtimeAnimatorController = BaseUIController;

        _Slot.BaseUIPanelImage = SceneKit.Image("BaseUIPanelImage", BaseUIGroup);
        _Slot.BaseUIPanelImage.sprite = SceneKit.Sprite("BaseUIPanel");
        _Slot.LinesText = SceneKit.Tmp("LinesText", BaseUIGroup);
        _Slot.CreditsText = SceneKit.Tmp("CreditsText", BaseUIGroup);
        _Slot.BetText = SceneKit.Tmp("BetText", BaseUIGroup);
        _Slot.BetLineText = SceneKit.Tmp("BetLineText", BaseUIGroup);
        _Slot.WinText = SceneKit.Tmp("WinText", BaseUIGroup);

        // Each button is wired straight to one of the machine's handlers and stored on the
        // machine.
        _Slot.InfoButton = SceneKit.Button("InfoButton", BaseUIGroup, _Slot.OnInfoButtonClick);
        _Slot.DecLinesButton = SceneKit.Button("DecLinesButton", BaseUIGroup, _Slot.DecActivePayLines);
        _Slot.IncLinesButton = SceneKit.Button("IncLinesButton", BaseUIGroup, _Slot.IncActivePayLines);
        _Slot.DecBetLineButton = SceneKit.Button("DecBetLineButton", BaseUIGroup, _Slot.DecBetLine);
        _Slot.IncBetLineButton = SceneKit.Button("IncBetLineButton", BaseUIGroup, _Slot.IncBetLine);
        _Slot.SpinButton = SceneKit.Button("SpinButton", BaseUIGroup, _Slot.StartSpin);
        _Slot.StopSpinButton = SceneKit.Button("StopSpinButton", BaseUIGroup, _Slot.StopSpin);
        _Slot.AutoButton = SceneKit.Button("AutoButton", BaseUIGroup, _Slot.OnAutoButtonClick);
        _Slot.StopAutoButton = SceneKit.Button("StopAutoButton", BaseUIGroup, _Slot.OnStopAutoButtonClick);
        _Slot.RiskButton = SceneKit.Button("RiskButton", BaseUIGroup, _Slot.OnRiskButtonClick);
        _Slot.CloseRiskButton = SceneKit.Button("CloseRiskButton", BaseUIGroup, _Slot.OnCloseRiskButtonClick);
        _Slot.TakeButton = SceneKit.Button("TakeButton", BaseUIGroup, _Slot.OnTakeButtonClick);

        // Enabled and disabled sprites for Take and Risk are stored, and both buttons start with
        // the enabled one.
        _Slot.TakeButtonEnabledSprite = SceneKit.Sprite("TakeButtonEnabled");
        _Slot.TakeButtonDisabledSprite = SceneKit.Sprite("TakeButtonDisabled");
        _Slot.RiskButtonEnabledSprite = SceneKit.Sprite("RiskButtonEnabled");
        _Slot.RiskButtonDisabledSprite = SceneKit.Sprite("RiskButtonDisabled");
        _Slot.TakeButton.image.sprite = _Slot.TakeButtonEnabledSprite;
        _Slot.RiskButton.image.sprite = _Slot.RiskButtonEnabledSprite;

        // Only Info, the line and bet buttons and Spin start visible. Stop, auto, stop-auto, risk,
        // close-risk and take start hidden.
        _Slot.StopSpinButton.gameObject.SetActive(false);
        _Slot.AutoButton.gameObject.SetActive(false);
        _Slot.StopAutoButton.gameObject.SetActive(false);
        _Slot.RiskButton.gameObject.SetActive(false);
        _Slot.CloseRiskButton.gameObject.SetActive(false);
        _Slot.TakeButton.gameObject.SetActive(false);

        return BaseUIGroup;
    }

    private static void BuildAudio(CSlotMachine _Slot)
    {
        // Button sounds play from a separate root object that has its own audio source.
        _Slot.ButtonsAudio = SceneKit.Make("ButtonsAudio");
        _Slot.ButtonsAudio.AddComponent<AudioSource>();

        // The lengths only set how long each blank clip lasts, for example 2.5 s for a reel spin
        // and 0.3 s for a reel stop.
        _Slot.ReelSpin = SceneKit.Clip("ReelSpin", 2.5f);
        _Slot.ReelSpinBonus = SceneKit.Clip("ReelSpinBonus", 2.0f);
        _Slot.ReelStop = SceneKit.Clip("ReelStop", 0.3f);
        _Slot.AutoStart = SceneKit.Clip("AutoStart", 0.3f);
        _Slot.AutoStop = SceneKit.Clip("AutoStop", 0.3f);
        _Slot.BackClose = SceneKit.Clip("BackClose", 0.3f);
        _Slot.Bet = SceneKit.Clip("Bet", 0.2f);
        _Slot.InfoClose = SceneKit.Clip("InfoClose", 0.3f);
        _Slot.InfoNext = SceneKit.Clip("InfoNext", 0.3f);
        _Slot.Lines = SceneKit.Clip("Lines", 0.2f);
        _Slot.TakeWon = SceneKit.Clip("TakeWon", 0.8f);
        _Slot.IconsWonScatter = SceneKit.Clip("IconsWonScatter", 3.0f);
        _Slot.IconsWonBonus = SceneKit.Clip("IconsWonBonus", 1.0f);
        _Slot.IconsSetBonus = SceneKit.Clip("IconsSetBonus", 0.3f);
        _Slot.RiskWon = SceneKit.Clip("RiskWon", 1.0f);
        _Slot.RiskLost = SceneKit.Clip("RiskLost", 1.0f);
        _Slot.WaitingTakeWon = SceneKit.Clip("WaitingTakeWon", 1.0f);

        _Slot.Scatters = new List<AudioClip>();
        // Five scatter clips, Scatter1 to Scatter5, are added in that order.
        for (int i = 1; i <= 5; i++)
        {
            _Slot.Scatters.Add(SceneKit.Clip("Scatter" + i, 0.5f));
        }

        _Slot.IconsWonShort = new List<AudioClip>();
        _Slot.IconsWonLong = new List<AudioClip>();
        // One short and one long win clip per symbol, added in SymbolNames order, so both lists
        // line up with the symbol type index.
        foreach (string Name in SymbolNames)
        {
            _Slot.IconsWonShort.Add(SceneKit.Clip("IconsWonShort" + Name, 1.0f));
            _Slot.IconsWonLong.Add(SceneKit.Clip("IconsWonLong" + Name, 3.0f));
        }
    }

    #endregion

    #region Info Menu

    private static CMenuInfo BuildMenuInfo(GameObject _Ui, CSymbol[] _Symbols)
    {
        GameObject MenuObject = SceneKit.Make("MenuInfo", _Ui);
        MenuObject.AddComponent<AudioSource>();
        CMenuInfo Menu = MenuObject.AddComponent<CMenuInfo>();

        // The menu's scroll view holds the three pages, InfoPage1 to InfoPage3, inside its
        // content.
        Menu.ScrollRect = SceneKit.Scroll("ScrollRect", MenuObject);
        GameObject Content = Menu.ScrollRect.content.gameObject;
        Menu.ScrollRect.content.anchoredPosition = new Vector2(0f, 562f);

        GameObject PayTablePage = SceneKit.Make("InfoPage1", Content);
        CPayTableInfo PayTable = PayTablePage.AddComponent<CPayTableInfo>();
        PayTable.m_PayInfoObjects = new List<CPayTableInfo.CPayTableInfoObgect>();

        // One row per symbol, with one text per pay entry named by its count, for example
        // PayValueHigh4x2 to PayValueHigh4x5. The texts start empty.
        foreach (CSymbol Symbol in _Symbols)
        {
            CPayTableInfo.CPayTableInfoObgect Info = new CPayTableInfo.CPayTableInfoObgect();
            Info.m_Symbol = Symbol;
            Info.m_PayDataTexts = new List<TextMeshProUGUI>();

            GameObject Row = SceneKit.Make("Pay" + Symbol.Prefix, PayTablePage);
            SceneKit.Image("PayIcon" + Symbol.Prefix, Row).sprite = SceneKit.Sprite("Symbol" + Symbol.Prefix);

            foreach (CSymbol.CPayData Data in Symbol.PayData)
            {
                Info.m_PayDataTexts.Add(SceneKit.Tmp("PayValue" + Symbol.Prefix + "x" + Data.Count, Row));
            }

            PayTable.m_PayInfoObjects.Add(Info);
        }

        Menu.PayTableInfo = PayTable;

        GameObject RulesPage = SceneKit.Make("InfoPage2", Content);
        // The rules page and the lines page carry fixed texts.
        SceneKit.Tmp("RulesText", RulesPage, "The book substitutes for all symbols and pays as a scatter. Three or more books start 10 free games with a special expanding symbol.");
        GameObject LinesPage = SceneKit.Make("InfoPage3", Content);
        SceneKit.Tmp("LinesInfoText", LinesPage, "15 pay lines, wins pay from left to right.");

        // Close, Next and a menu button are wired to the menu's handlers; only Close and Next are
        // stored.
        Menu.CloseButton = SceneKit.Button("CloseButton", MenuObject, Menu.HideMenu);
        Menu.NextButton = SceneKit.Button("NextButton", MenuObject, Menu.OnNextButtonClick);
        SceneKit.Button("MenuButton", MenuObject, Menu.OnMenuButtonClick);

        // The game-over panel has a second object named MenuButton and a button for more credits,
        // and it starts hidden.
        GameObject GameOver = SceneKit.Make("GameOverMenuPanel", MenuObject);
        GameOver.AddComponent<Image>().sprite = SceneKit.Sprite("GameOverMenuPanel");
        GameOver.AddComponent<Animator>();
        SceneKit.Tmp("GameOverText", GameOver, "Not enough credits");
        SceneKit.Button("MenuButton", GameOver, Menu.OnMenuButtonClick);
        SceneKit.Button("GetMoreCreditsButton", GameOver, Menu.OnGetMoreCreditsButtonClick);
        GameOver.SetActive(false);
        Menu.GameOverMenuPanel = GameOver;

        // The tournament-over image holds the score text and a Tournaments button, and it starts
        // hidden.
        GameObject TournamentOver = SceneKit.Make("TournamentOverImage", MenuObject);
        TournamentOver.AddComponent<Image>().sprite = SceneKit.Sprite("TournamentOverImage");
        TournamentOver.AddComponent<Animator>();
        SceneKit.Tmp("TournamentOverText", TournamentOver, "Tournament over");
        Menu.TournamentsScoreText = SceneKit.Tmp("TournamentsScoreText", TournamentOver);
        SceneKit.Button("TournamentsButton", TournamentOver, Menu.OnTournamentsButtonClick);
        TournamentOver.SetActive(false);
        Menu.TournamentOverImage = TournamentOver;

        Menu.InfoClose = SceneKit.Clip("MenuInfoClose", 0.3f);
        Menu.InfoNext = SceneKit.Clip("MenuInfoNext", 0.3f);

        // The whole menu starts inactive. Its children are already built, so they exist but are
        // hidden along with it.
        MenuObject.SetActive(false);
        return Menu;
    }

    #endregion

    #region Bonus Game

    private static CBonusGame BuildBonusGame(GameObject _Ui, CSymbol[] _Symbols, GameObject _BaseUIGroup, GameObject _BonusBackground)
    {
        GameObject BonusObject = SceneKit.Make("BonusGame");
        BonusObject.AddComponent<AudioSource>();
        CBonusGame Bonus = BonusObject.AddComponent<CBonusGame>();

        Bonus.AllIcons = new List<CSymbol>();
        // Starting at 1 leaves out index 0, the book, so AllIcons holds the other nine symbols in
        // type order.
        for (int i = 1; i < _Symbols.Length; i++)
        {
            Bonus.AllIcons.Add(_Symbols[i]);
        }

        // The base background group is a new root object with an animator, separate from the bonus
        // background passed in.
        Bonus.BaseBackgroundGroup = SceneKit.Make("BaseBackgroundGroup");
        Bonus.BaseBackgroundGroup.AddComponent<Animator>();
        SceneKit.Add<SpriteRenderer>("BaseBackground", Bonus.BaseBackgroundGroup).sprite = SceneKit.Sprite("BaseBackground");
        Bonus.BaseUIGroup = _BaseUIGroup;
        Bonus.BonusBackgroundGroup = _BonusBackground;

        GameObject Panel = SceneKit.Make("BonusPanel", BonusObject);
        Panel.AddComponent<SpriteRenderer>();
        Bonus.Panel = Panel;
        Bonus.PanelSelect = SceneKit.Sprite("BonusPanelSelect");
        Bonus.PanelSelected = SceneKit.Sprite("BonusPanelSelected");
        Bonus.PanelEnd = SceneKit.Sprite("BonusPanelEnd");

        GameObject Book = SceneKit.Make("BookAnim", Panel);
        SpriteRenderer BookRenderer = Book.AddComponent<SpriteRenderer>();
        BookRenderer.sprite = SceneKit.Sprite("BookAnim");
        RuntimeAnimatorController BookController = new RuntimeAnimatorController();
        BookController.name = "BookAnim";
        // For each icon N from 1 to 9, two animations get two events each: AnimShowIconN at 0.2 s
        // and 0.5 s, and AnimIconN at 0.1 s and 0.5 s. The count follows AllIcons, so AllIcons
        // must be filled first.
        for (int N = 1; N <= Bonus.AllIcons.Count; N++)
        {
            BookController.AddEvent("AnimShowIcon" + N, 0.2f, "AnimationStart");
            BookController.AddEvent("AnimShowIcon" + N, 0.5f, "AnimationFirstCompleted");
            BookController.AddEvent("AnimIcon" + N, 0.1f, "AnimationStart");
            BookController.AddEvent("AnimIcon" + N, 0.5f, "AnimatopnCompleted");
        }
        Book.AddComponent<Animator>().runtimeAnimatorController = BookController;
        // The animation relay is given the bonus game as its controller.
        Book.AddComponent<CBonusSymbolAnim>().BonusGameController = Bonus;
        Bonus.BookAnim = Book;

        Bonus.SelectedIcon = SceneKit.Make("SelectedIcon", Panel);
        Bonus.SelectedIcon.AddComponent<SpriteRenderer>();
        Bonus.FreeGamesText = MakeSprite("FreeGamesText", Panel);
        Bonus.MoreFreeGamesText = MakeSprite("MoreFreeGamesText", Panel);
        Bonus.FeatureWinText = MakeSprite("FeatureWinText", Panel);
        Bonus.FeatureWinValueText = SceneKit.Tmp("FeatureWinValueText", Panel);
        Bonus.PayLabel_x3 = MakeSprite("PayLabel_x3", Panel);
        Bonus.PayLabel_x4 = MakeSprite("PayLabel_x4", Panel);
        Bonus.PayDataValueTexts = new List<TextMeshProUGUI>();
        // Four value texts are made, PayDataValueText2 to PayDataValueText5.
        for (int i = 2; i <= 5; i++)
        {
            Bonus.PayDataValueTexts.Add(SceneKit.Tmp("PayDataValueText" + i, Panel));
        }
        // The panel is placed and hidden only after all its children are attached.
        Panel.transform.position = new Vector3(0f, 4.5f, 1f);
        Panel.SetActive(false);

        // The bonus UI sits on the canvas: a hidden icon image, free game count and win texts, and
        // the whole group starts hidden.
        GameObject BonusUI = SceneKit.Make("BonusUIGroup", _Ui);
        BonusUI.AddComponent<Animator>();
        Bonus.IconImage = SceneKit.Image("BonusIconImage", BonusUI);
        Bonus.IconImage.gameObject.SetActive(false);
        SceneKit.Tmp("BonusSpinCountLabel", BonusUI, "Free games");
        Bonus.SpinCountText = SceneKit.Tmp("BonusSpinCountText", BonusUI);
        SceneKit.Tmp("BonusWinLabel", BonusUI, "Win");
        Bonus.WinText = SceneKit.Tmp("BonusWinText", BonusUI);
        BonusUI.SetActive(false);
        Bonus.BonusUIGroup = BonusUI;

        Bonus.MovePanel = SceneKit.Clip("BonusMovePanel", 0.5f);
        Bonus.Book = SceneKit.Clip("BonusBook", 1.0f);
        Bonus.Page = SceneKit.Clip("BonusPage", 0.3f);
        Bonus.Finish = SceneKit.Clip("BonusFinish", 2.0f);
        Bonus.SelectedIcons = SceneKit.Clip("BonusSelectedIcons", 1.0f);
        Bonus.BonusBgStart = SceneKit.Clip("BonusBgStart", 1.0f);
        Bonus.PageSelected = SceneKit.Clip("BonusPageSelected", 0.5f);

        return Bonus;
    }

    private static GameObject MakeSprite(string _Name, GameObject _Parent)
    {
        GameObject Item = SceneKit.Make(_Name, _Parent);
        Item.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite(_Name);
        return Item;
    }

    #endregion

    #region Risk Game

    private static CRiskGame BuildRiskGame()
    {
        CRiskGame Risk = SceneKit.Add<CRiskGame>("RiskGame");

        Risk.CardsList = new List<CCardData>();
        foreach (ECardType Type in CardTypes)
        {
            CCardData Card = new CCardData();
            Card.m_Type = Type;
            // Substring(3) drops the first three characters of the enum name, so CT_TWO gives the
            // sprite name CardTWO.
            Card.m_Sprite = SceneKit.Sprite("Card" + Type.ToString().Substring(3));
            Risk.CardsList.Add(Card);
        }
        Risk.BackCardSprite = SceneKit.Sprite("CardBack");

        GameObject Panel = SceneKit.Make("RiskPanel", Risk.gameObject);
        Panel.AddComponent<SpriteRenderer>().sprite = SceneKit.Sprite("RiskPanel");
        Risk.Panel = Panel;

        // The dealer card sits above the player cards. The four player cards form a row below at x
        // = -3, -1, 1 and 3.
        Risk.DealerCard = MakeCard("DealerCard", Panel, new Vector3(0f, 1.2f, 0f), false, Risk.BackCardSprite);
        Risk.PlayerCards = new List<CCard>();
        for (int i = 0; i < 4; i++)
        {
            Risk.PlayerCards.Add(MakeCard("PlayerCard", Panel, new Vector3(-3f + 2f * i, -1.2f, 0f), true, Risk.BackCardSprite));
        }

        Panel.transform.position = new Vector3(0f, 4.5f, 1f);
        Panel.SetActive(false);
        return Risk;
    }

    /// <summary>
    /// Every card first shows the back sprite and gets its own 0.3 s flip clip. Only clickable
    /// cards get a 2D collider.
    /// </summary>
    private static CCard MakeCard(string _Name, GameObject _Panel, Vector3 _LocalPosition, bool _IsClickable, Sprite _Back)
    {
        GameObject CardObject = SceneKit.Make(_Name, _Panel);
        CardObject.transform.localPosition = _LocalPosition;
        CardObject.transform.localScale = new Vector3(1f, 1f, 1f);
        CardObject.AddComponent<SpriteRenderer>().sprite = _Back;
        CardObject.AddComponent<AudioSource>().clip = SceneKit.Clip("CardFlip", 0.3f);

        if (_IsClickable)
        {
            CardObject.AddComponent<BoxCollider2D>();
        }

        return CardObject.AddComponent<CCard>();
    }

    #endregion

    #region Tournament Game

    private static CTournamentGame BuildTournamentGame(GameObject _Ui)
    {
        CTournamentGame Tournament = SceneKit.Add<CTournamentGame>("TournamentGame");

        GameObject BottomUI = SceneKit.Make("TournamentBottomUI", _Ui);
        BottomUI.AddComponent<Animator>();
        SceneKit.Tmp("TournamentScoreLabel", BottomUI, "Score");
        Tournament.ScoreText = SceneKit.Tmp("TournamentScoreText", BottomUI);
        SceneKit.Tmp("TournamentTimeLeftLabel", BottomUI, "Time left");
        Tournament.TimeLeftText = SceneKit.Tmp("TournamentTimeLeftText", BottomUI);
        SceneKit.Tmp("TournamentSpinLeftLabel", BottomUI, "Spins left");
        Tournament.SpinLeftText = SceneKit.Tmp("TournamentSpinLeftText", BottomUI);
        SceneKit.Tmp("TournamentWinLabel", BottomUI, "Win");
        Tournament.WinText = SceneKit.Tmp("TournamentWinText", BottomUI);
        BottomUI.SetActive(false);
        Tournament.BottomUI = BottomUI;

        GameObject Participants = SceneKit.Make("TournamentParticipantsUI", _Ui);
        Tournament.ParticipantsUI = new List<CTournamentParticipantUI>();
        // Five participant rows are built, each with a name, a score and an avatar, all hidden
        // inside a container that is also hidden.
        for (int i = 0; i < ParticipantsCount; i++)
        {
            CTournamentParticipantUI Participant = SceneKit.Add<CTournamentParticipantUI>("Participant", Participants);
            Participant.PositionNameText = SceneKit.Text("ParticipantNameText", Participant.gameObject);
            Participant.ScoreText = SceneKit.Text("ParticipantScoreText", Participant.gameObject);
            Participant.AvatarImage = SceneKit.Image("ParticipantAvatarImage", Participant.gameObject);
            Participant.gameObject.SetActive(false);
            Tournament.ParticipantsUI.Add(Participant);
        }
        Participants.SetActive(false);
        // The container object and the list of rows are stored in two separate fields.
        Tournament.ParticipiantsUI = Participants;

        return Tournament;
    }

    #endregion
}
