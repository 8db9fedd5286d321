/*
 * One winning result to display. It holds the score, the pay line, the framed cells, the symbols
 * and a sound. ShowWonEffect and HideWonEffect can be called repeatedly, and _IsFirstTime decides
 * which effects replay.
 */
using System.Collections.Generic;
using UnityEngine;

#pragma warning disable 108
public class CWonLine
{

    #region Public Methods

    public CWonLine(int _ScoreValue, CPayLine _PayLine, List<int> _OutLineCells, List<CSymbol> _Symbols, float _ShowTime, EWonType _WonType, AudioSource _Audio, AudioClip _WonClip)
    {
        m_ScoreValue = _ScoreValue;
        m_PayLine = _PayLine;
        m_OutLineCells = _OutLineCells;
        m_Symbols = _Symbols;
        m_WonType = _WonType;
        m_Audio = _Audio;
        // _WonClip must not be null. Base wins show for at least 0.7 s: a 0.4 s clip gives 0.7 and
        // a 1.2 s clip gives 1.2. Other types use the clip length exactly.
        m_ShowTime = _WonType == EWonType.WT_BASE ? Mathf.Max(_WonClip.length, MinShowingTime) : _WonClip.length;
        m_WonClip = _WonClip;
    }

    /// <summary>
    /// Symbol effects play only the first time, except for scatter wins, which replay every time.
    /// The sound plays the first time and on every call for bonus wins.
    /// </summary>
    public void ShowWonEffect(bool _IsFirstTime)
    {
        foreach(var Symbol in m_Symbols)
        {
            Symbol.SetBaseColor();

            if(m_WonType == EWonType.WT_SCATTER || _IsFirstTime)
            {
                Symbol.ShowWonEffect(m_WonType);
            }
        }

        m_PayLine.ShowOutLine(m_ScoreValue, m_OutLineCells);
        m_PayLine.SetLabelBaseColor();        

        if(_IsFirstTime || m_WonType == EWonType.WT_BONUS )
        {
            m_Audio.PlayOneShot(m_WonClip);
        }
    }

    /// <summary>
    /// Uses the same first-time and scatter rule as ShowWonEffect for symbols. The pay line's
    /// outlines are always hidden.
    /// </summary>
    public void HideWonEffect(bool _IsFirstTime)
    {
        if(m_WonType == EWonType.WT_SCATTER || _IsFirstTime)
        {
            foreach(var Symbol in m_Symbols)
            {
                Symbol.HideWonEffect();
            }
        }

        m_PayLine.HideOutLines();
    }

    public float GetShowTime()
    {
        return m_ShowTime;
    }

    public bool IsScatter()
    {
        return m_WonType == EWonType.WT_SCATTER;
    }

    #endregion


    #region Private Fields

    private int m_ScoreValue = default(int);
    private CPayLine m_PayLine = default(CPayLine);
    private List<int> m_OutLineCells = default(List<int>);
    private List<CSymbol> m_Symbols = default(List<CSymbol>);
    private float m_ShowTime;
    private EWonType m_WonType;
    private AudioSource m_Audio;
    private AudioClip m_WonClip;

    private float MinShowingTime = 0.7f;

    #endregion
}
