/*
 * Plain holder for a wheel entry's Reward, Percent and Index, all set by its constructor.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class CWheelData
{
    public int Reward;
    public int Percent;
    public int Index;

    public CWheelData(int _Reward, int _Percent, int _Index)
    {
        Reward  = _Reward;
        Percent = _Percent;
        Index   = _Index;
    }   
}
