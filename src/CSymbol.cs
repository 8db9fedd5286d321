/*
 * Animates one slot-reel symbol sprite and reports to its CSlotMachine when it lands. Init ties
 * the symbol to a machine, a reel index and a vertical range, and caches the animator, cell height
 * and renderers, so it must run before any other call. StartSpin arms Update, which scrolls the
 * symbol down with a sine-shaped speed and wraps it from the finish Y back to the start Y. After a
 * set number of scrolled cells, Update jumps it once by the preset random index through MoveOn.
 * When the scroll time ends, it creeps up to a cell boundary and calls OnSymbolFinished, then
 * OnSymbolStopped. m_StateName holds the idle animator state ("Base" or "Bonus") that
 * HideWonEffect returns to.
 */
using System;
using UnityEngine;

/// <summary>
/// ShowWonEffect uses this, together with the symbol type and the bonus state, to pick which win
/// animation to play.
/// </summary>
public enum EWonType
{
    WT_BASE = 0,
    WT_BONUS,
    WT_EXTRA,
    WT_SCATTER
}

public enum ESymbolType
{
    ST_INVALID = -1,
    ST_WILD = 0,
    ST_TEN,
    ST_JACK,
    ST_QUEEN,
    ST_KING,
    ST_ACE,
    ST_HIGH_1,
    ST_HIGH_2,
    ST_HIGH_3,
    ST_HIGH_4
}

public class CSymbol : MonoBehaviour
{
    private enum ScrollType
    {
        SCROLL_DOWN = 0,
        SCROLL_UP
    }

    public string Prefix;
    public ESymbolType Type;
    [Serializable]
    public class CPayData
    {
        public int Count;
        public int Cost;
    }
    
    public CPayData[] PayData;

    public Sprite BonusIconOnReeel;
    public Sprite BonusIconOnHUD;
    
    public Material DefaultMaterial;
    public Material GrayScaleMaterial;
    public GameObject LastCadr;

    private float m_ScrollSpeed;
    private float m_MaxScrollTime;
    private float m_ScrollTime;
    private float m_ScrollDelay;
    private bool m_IsScrollingActive;
    private ScrollType m_ScrollType;

    private float m_CellHeight;
    private float m_TargetCellPosY;

    private CSlotMachine m_SlotMachine;
    private int m_ReelIndex;
    /// <summary>
    /// Upper and lower limits of the wrap range: scrolling below the finish Y re-enters from the
    /// start Y, keeping the overshoot.
    /// </summary>
    private float m_StartPositionY;
    private float m_FinishPositionY;
    private Animator m_Animator;
    private RuntimeAnimatorController m_BaseAnimatorController;
    
    /// <summary>
    /// Total distance scrolled since StartSpin; Update compares it, in cells, with
    /// m_ShiftedCellsToRandomize to trigger the single MoveOn jump.
    /// </summary>
    private float m_ShiftedDistance;
    private int m_RandomIndex;
    private bool m_CanRandomize;
    private Color m_BaseColor;
    private SpriteRenderer m_LastCadrSpriteRenderer;

    private bool m_IsVisible;

    /// <summary>
    /// Used as the z coordinate whenever SetPosition places the symbol.
    /// </summary>
    private float BaseOrder = 1000f;
    /// <summary>
    /// Units per second used while creeping up to the target cell after the downward scroll ends.
    /// </summary>
    private float m_ReverseScrollSpeed = 2.5f;
    private float m_ScrollFrameRate = 40f; // m_ScrollSpeed is the step of one frame at the slot's frame rate
    private int m_ShiftedCellsToRandomize = 20;
    private string m_StateName = "Base";

    public void Init(CSlotMachine _SlotMachine, int _ReelIndex, float _StartPositionY, float _FinishPositionY)
    {
        m_SlotMachine = _SlotMachine;
        m_ReelIndex = _ReelIndex;
        m_Animator = GetComponent<Animator>();
        m_BaseAnimatorController = m_Animator.runtimeAnimatorController;
        m_CellHeight = m_SlotMachine.GetCellSize().y;
        m_StartPositionY = _StartPositionY;
        m_FinishPositionY = _FinishPositionY;
        m_BaseColor = GetComponent<SpriteRenderer>().color;
        
        m_LastCadrSpriteRenderer = LastCadr.GetComponent<SpriteRenderer>();

        gameObject.SetActive(true);
    }

    /// <summary>
    /// Resets all spin state; the symbol stays still until _ScrollDelay seconds have passed in
    /// Update, and m_CanRandomize re-enables the one-time jump to _RandomIndex.
    /// </summary>
    public void StartSpin(float _MaxScrollTime, float _ScrollSpeed, float _ScrollDelay, int _RandomIndex)
    {
        HideWonEffect();
        
        m_IsScrollingActive = true;
        m_MaxScrollTime = _MaxScrollTime;
        m_ScrollDelay = _ScrollDelay;
        m_ScrollSpeed = _ScrollSpeed;
        m_ScrollTime = 0f;
        m_ScrollType = ScrollType.SCROLL_DOWN;

        m_RandomIndex = _RandomIndex;
        m_ShiftedDistance = 0f;
        m_CanRandomize = true;
    }

    public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
    {
        // Only extends a spin still in its downward phase; once creeping up to the target cell,
        // extra time is ignored.
        if (m_ScrollType != ScrollType.SCROLL_DOWN)
            return;

        m_MaxScrollTime += _ScrollTime;
        m_ScrollSpeed = _ScrollSpeed;
    }

    public void StopSpin()
    {
        if (m_ScrollType == ScrollType.SCROLL_DOWN)
        {
            // Jumping to 90% of the scroll time leaves only the slow tail of the sine curve, e.g.
            // max 2 s gives 1.8 s, so about 0.2 s of scrolling remains before the snap.
            m_ScrollTime = m_MaxScrollTime * 0.9f;
        }

        SetDefaultMode();
        SetBaseAnimatorController();

        m_StateName = "Base";

        HideWonEffect();
    }

    public void MoveOn(int _Index)
    {
        m_CanRandomize = false;

        // C# % keeps the dividend's sign, so the offset is a downward shift shorter than the
        // range. With cell 1, start 3 and finish -3 (range 6), index 8 gives -8 % 6 = -2; from y =
        // -2 the new y is -4, which wraps to 3 + (-4) - (-3) = 2.
        float offset = -_Index * m_CellHeight % (m_StartPositionY - m_FinishPositionY);
        float newPosY = transform.position.y + offset;

        if (newPosY <= m_FinishPositionY)
            newPosY = m_StartPositionY + newPosY - m_FinishPositionY;
        else if (newPosY >= m_StartPositionY)
            newPosY = m_FinishPositionY + newPosY - m_StartPositionY;

        transform.position = new Vector3(transform.position.x, newPosY, transform.position.z);

        CheckVisibleState();

        SetDefaultMode();
        SetBaseAnimatorController();
       
        m_StateName = "Base";
        // Chooses the idle state for HideWonEffect: "Bonus" when a bonus game runs and this symbol
        // is the bonus icon type, or when the animator controller differs from the base one.
        if (m_SlotMachine.IsBonusGameActive() && m_SlotMachine.GetBonusIconType() == Type
            || m_Animator.runtimeAnimatorController != m_BaseAnimatorController)
        {
            m_StateName = "Bonus";
        }

        HideWonEffect();
    }

    public void SetPosition(Vector2 _Position)
    {
        transform.position = new Vector3(_Position.x, _Position.y, BaseOrder);
        CheckVisibleState();
    }

    public void ShowWonEffect(EWonType _WonType)
    {
        SetDefaultMode();
        // Checked in order, so a non-base controller always wins, followed by the bonus icon in a
        // bonus win, then an extra win, then a wild in a scatter win; anything else plays
        // "BaseWon".
        string effectName = "BaseWon";

        if (m_Animator.runtimeAnimatorController != m_BaseAnimatorController)
            effectName = "BonusWon";
        else if (m_SlotMachine.IsBonusGameActive() && m_SlotMachine.GetBonusIconType() == Type && _WonType == EWonType.WT_BONUS)
            effectName = "BonusWon";
        else if (_WonType == EWonType.WT_EXTRA)
            effectName = "ExtraWon";
        else if (_WonType == EWonType.WT_SCATTER && Type == ESymbolType.ST_WILD)
            effectName = "BonusWon";

        m_Animator.PlayInFixedTime(effectName);
    }

    public void HideWonEffect()
    {
        // Returns to whichever idle state the last MoveOn, StopSpin or SetBonusAnimatorController
        // stored.
        m_Animator.PlayInFixedTime(m_StateName);
    }

    public ESymbolType GetSymbolType()
    {
        return Type;
    }

    public int GetIndexOnReel()
    {
        // Uses the same formula as the landing index in Update; with cell height 1, y = -1 gives
        // 0, y = 0 gives 1 and y = 1 gives 2.
        return Mathf.CeilToInt(transform.position.y / m_CellHeight) + 1;
    }

    public RuntimeAnimatorController GetAnimatorController()
    {
        return m_BaseAnimatorController;
    }

    public void SetBonusAnimatorController(RuntimeAnimatorController _BonusAnimatorController)
    {
        m_Animator.runtimeAnimatorController = _BonusAnimatorController;
        m_StateName = "Bonus";

        HideWonEffect();
    }

    public void SetBaseAnimatorController()
    {
        m_Animator.runtimeAnimatorController = m_BaseAnimatorController;

        HideWonEffect();
    }

    public Sprite GetBonusIconOnReeel()
    {
        return BonusIconOnReeel;
    }

    public Sprite GetBonusIconOnHUD()
    {
        return BonusIconOnHUD;
    }
    
    public CPayData[] GetPayData()
    {
        return PayData;
    }

    public int GetCost(int _Count)
    {
        foreach (var payment in PayData)
        {
            if (payment.Count == _Count)
            {
                return payment.Cost;
            }
        }

        // -1 means no pay rule exists for that symbol count.
        return -1;
    }

    public int GetMinSize()
    {
        // Starting from the reel count caps the result there; with an empty PayData array the reel
        // count itself is returned.
        int minCount = m_SlotMachine.GetReelsCount();

        foreach (var paymentData in PayData)
        {
            if (paymentData.Count < minCount)
            {
                minCount = paymentData.Count;
            }
        }

        return minCount;
    }

    public void SetBaseColor()
    {
        GetComponent<SpriteRenderer>().color = m_BaseColor;
        m_LastCadrSpriteRenderer.color = m_BaseColor;
    }

    public void SetDarkColor()
    {
        // Halving a copy of the stored base colour, not the current colour, means repeated calls
        // do not darken further; alpha is kept.
        Color color = m_BaseColor;
        color.r /= 2f;
        color.g /= 2f;
        color.b /= 2f;
        
        GetComponent<SpriteRenderer>().color = color;
        m_LastCadrSpriteRenderer.color = color;
    }

    public void SetGrayScaleMode()
    {
        GetComponent<SpriteRenderer>().material = GrayScaleMaterial;
    }

    public void SetDefaultMode()
    {
        GetComponent<SpriteRenderer>().material = DefaultMaterial;
    }
    
    private void Update()
    {
        if (!m_IsScrollingActive)
            return;

        switch (m_ScrollType)
        {
            case ScrollType.SCROLL_DOWN:

                // The start delay is spent first, and frames inside it do not advance
                // m_ScrollTime.
                m_ScrollDelay -= Time.deltaTime;
                if (m_ScrollDelay > 0f)
                    break;

                m_ScrollTime += Time.deltaTime;

                if (m_ScrollTime < m_MaxScrollTime)
                {
                    // The sine of the elapsed fraction ramps speed from 0 up to its peak halfway
                    // through and back toward 0. At fraction 0.5 and 60 fps (dt ≈ 0.0167), the
                    // step is speed × 0.0167 × 40 ≈ 0.67 × speed.
                    float scrollStep = Mathf.Sin(m_ScrollTime / m_MaxScrollTime * Mathf.PI) * m_ScrollSpeed * Time.deltaTime * m_ScrollFrameRate;
                    transform.position += Vector3.down * scrollStep;

                    float offset = transform.position.y - m_FinishPositionY;
                    if (offset < 0f)
                    {
                        transform.position = new Vector3(transform.position.x, m_StartPositionY + offset, transform.position.z);
                    }

                    m_ShiftedDistance += scrollStep;
                    // m_CanRandomize is cleared by MoveOn, so this jump happens at most once per
                    // spin.
                    if (m_CanRandomize && Mathf.CeilToInt(m_ShiftedDistance / m_CellHeight) == m_ShiftedCellsToRandomize)
                    {
                        MoveOn(m_RandomIndex);
                    }
                }
                else
                {
                    // Rounding y up to a cell multiple gives a boundary at or above the symbol;
                    // with cell 1 and y = -1.3 the target is -1, so the following phase only moves
                    // upward.
                    m_TargetCellPosY = Mathf.CeilToInt(transform.position.y / m_CellHeight) * m_CellHeight;

                    m_ScrollType = ScrollType.SCROLL_UP;

                    int index = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                    m_SlotMachine.OnSymbolFinished(m_ReelIndex, index, this);
                }
                break;

            case ScrollType.SCROLL_UP:
                // Creeps up at a fixed speed, then clamps exactly onto the target, stops scrolling
                // and reports the landing index.
                if (transform.position.y < m_TargetCellPosY)
                {
                    transform.position += Vector3.up * m_ReverseScrollSpeed * Time.deltaTime;
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, m_TargetCellPosY, transform.position.z);

                    m_IsScrollingActive = false;
                    int index = Mathf.CeilToInt(m_TargetCellPosY / m_CellHeight) + 1;
                    m_SlotMachine.OnSymbolStopped(m_ReelIndex, index, this);
                }
                break;
        }

        CheckVisibleState();
    }

    private void CheckVisibleState()
    {
        // Visible band is ±(SymbolsCount + 1) / 2 cells around y = 0; for example, SymbolsCount 3
        // with cell 1 gives ±2. Outside it, both renderers and the animator are disabled.
        float upperBound = (CSlotMachine.SymbolsCount + 1) * m_CellHeight / 2f;
        float lowerBound = -(CSlotMachine.SymbolsCount + 1) * m_CellHeight / 2f;

        m_IsVisible = transform.position.y <= upperBound && transform.position.y >= lowerBound;

        GetComponent<SpriteRenderer>().enabled = m_IsVisible;
        m_LastCadrSpriteRenderer.enabled = m_IsVisible;
        GetComponent<Animator>().enabled = m_IsVisible;
    }
}
