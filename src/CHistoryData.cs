/*
 * Holds one entry of a tournament history as public fields set by the constructor; m_IsComplete
 * and m_IsPrizeGot are not constructor parameters, so they start false until other code assigns
 * them.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class CHistoryData
{
    public CHistoryData(string _ID, string _Type, string _Date, long _StartTime, 
        int _EntryCost, int _Place, int _Prize, int _PendingTime, bool _ShowTakeButton)
    {
        m_ID = _ID;
        m_Type = _Type;
        m_Date = _Date;
        m_StartTime = _StartTime;
        m_EntryCost = _EntryCost;
        m_Place = _Place;
        m_Prize = _Prize;
        m_PendingTime = _PendingTime;
        m_ShowTakeButton = _ShowTakeButton;
    }

    public string m_ID;
    public string m_Type;
    public string m_Date;
    public long m_StartTime;
    public int m_EntryCost;
    public int m_Place;
    public int m_Prize;
    /// <summary>
    /// Left at the bool default of false by the constructor.
    /// </summary>
    public bool m_IsComplete;
    public bool m_IsPrizeGot;
    public int m_PendingTime;
    public bool m_ShowTakeButton;
}
