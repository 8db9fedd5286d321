/*
 * One reel column. Init places the reel horizontally and clones each BaseSymbols entry into a
 * vertical stack centred on the reel. Spin and move calls are passed on to every symbol.
 * FillDatainReel is an editor helper that fills BaseSymbols by matching prefixes.
 */
using UnityEngine;

public class CReel : MonoBehaviour
{
    #region Private Fields

    private CSlotMachine m_SlotMachine;
    private CSymbol[] m_Symbols;

    /// <summary>
    /// Fixed amount subtracted from a symbol's reel index in GetSpinOffsetWithoutScatter.
    /// </summary>
    private int SymbolShiftedOnMove = 44;

    #endregion

    #region Public Methods

    public void Init(CSlotMachine _SlotMachine, int _ReelIndex)
    {
        m_SlotMachine = _SlotMachine;

        Vector2 CellSize = m_SlotMachine.GetCellSize();

        int ReelsCount = m_SlotMachine.GetReelsCount();
        // The x position uses integer division. With 5 reels, reel 0 sits at -2 cell widths and
        // reel 2 at 0.
        transform.position = new Vector3((_ReelIndex - ReelsCount / 2) * CellSize.x, transform.position.y, transform.position.z);

        int ReelSymbolsCount = BaseSymbols.GetLength(0);
        // With 7 symbols, FirstSymbolIndex is -3, so the symbols sit at -3..3 cell heights. Each
        // symbol's Init receives 4 and -3 cell heights.
        int FirstSymbolIndex = -ReelSymbolsCount / 2;
        m_Symbols = new CSymbol[ReelSymbolsCount];
        
        for(int i = 0; i < ReelSymbolsCount; i++)
        {          
            CSymbol NewSymbol = Instantiate(BaseSymbols[i]);
            NewSymbol.Init(m_SlotMachine, _ReelIndex, CellSize.y * (ReelSymbolsCount + FirstSymbolIndex), CellSize.y * FirstSymbolIndex);
            NewSymbol.SetPosition(new Vector2(transform.position.x, (i + FirstSymbolIndex) * CellSize.y));
            
            NewSymbol.GetComponent<Transform>().SetParent(transform);

            m_Symbols[i] = NewSymbol;
        }
    }

    /// <summary>
    /// Returns the number of symbols on this reel.
    /// </summary>
    public int StartSpin(float _MaxSpinTime, float _ScrollSpeed, float _SpinDelay, int _RandomIndex)
    {
        foreach(CSymbol Symbol in m_Symbols)
        {
            Symbol.StartSpin(_MaxSpinTime, _ScrollSpeed, _SpinDelay, _RandomIndex);
        }

        return m_Symbols.Length;
    }

    public void ContinueSpin(float _ScrollTime, float _ScrollSpeed)
    {
        foreach(CSymbol Symbol in m_Symbols)
        {
            Symbol.ContinueSpin(_ScrollTime, _ScrollSpeed);
        }
    }

    public void StopSpin()
    {
        foreach(CSymbol Symbol in m_Symbols)
        {
            Symbol.StopSpin();
        }
    }

    public void MoveOn(int _Index)
    {
        foreach(CSymbol Symbol in m_Symbols)
        {
            Symbol.MoveOn(_Index);
        }
    }

    /// <summary>
    /// Returns a one-based offset for the first wild symbol whose shifted index falls inside the
    /// visible rows, or the random index unchanged if there is none. Example: index 50 and random 4
    /// give 2, which is in range with 3 rows, so the result is 3.
    /// </summary>
    public int GetSpinOffsetWithoutScatter(int _RandomizeMoveIndex)
    {       
        foreach(CSymbol Symbol in m_Symbols)
        {
            if (Symbol.GetSymbolType() == ESymbolType.ST_WILD)
            {
                int NewOffset = Symbol.GetIndexOnReel() - SymbolShiftedOnMove - _RandomizeMoveIndex;

                if (NewOffset >= 0 && NewOffset < CSlotMachine.SymbolsCount)
                {
                    return NewOffset + 1;
                }
            }
        }

        return _RandomizeMoveIndex;
    }

    #endregion

    #region Serialized Inspector Parameters

    public CSymbol[] BaseSymbols;
    public string[] PrefixSymbols;
    #endregion

    #region Editor methods
    /// <summary>
    /// For each prefix, takes the first CSymbol among the parent's descendants with an equal
    /// Prefix. If none matches it logs an error and leaves that slot as it was. BaseSymbols must be
    /// at least as long as PrefixSymbols.
    /// </summary>
    public void FillDatainReel()
    {
        var AllSymbols=gameObject.transform.parent.GetComponentsInChildren<CSymbol>();

        for (int i = 0; i < PrefixSymbols.Length; i++)
        {
            CSymbol NewSym = null;

            for (int j = 0; j < AllSymbols.Length; j++)
            {
                if (AllSymbols[j].Prefix == PrefixSymbols[i])
                {
                    NewSym = AllSymbols[j];
                    break;
                }
            }

            if (NewSym != null)
            {
                BaseSymbols[i] = NewSym;
            }
            else
            {
                Debug.LogError("Не найден символ с префиксом "+ PrefixSymbols[i]);
            }

        }
    }
    #endregion
}
