/*
 * Holds the authored pay line data: a colour per line, a scatter colour, and a flat bool grid that
 * marks the cell each line passes on each reel. GetLineCells turns one line's part of that grid
 * into one (reel, row) coordinate per reel.
 */
using UnityEngine;

public class CPayLineConfig : MonoBehaviour
{
    static public int MaxLinesCount = 1024;
    
    #region Public Methods

    public int GetLinesCount()
    {
        return LinesCount;
    }

    public Color GetLineColor(int _LineIndex)
    {
        return m_Colors[_LineIndex];
    }

    public Color GetScatterColor()
    {
        return m_ScatterColor;
    }

    public Vector2[] GetLineCells(int _LineIndex)
    {
        Vector2[] Cells = new Vector2[CSlotMachine.ReelsCount];

        for(int i = 0; i < CSlotMachine.ReelsCount; i++)
        {
            int CellsPosition = 0;

            for(int j = 0; j < CSlotMachine.SymbolsCount; j++)
            {
                int CurrentCell = _LineIndex * CSlotMachine.ReelsCount * CSlotMachine.SymbolsCount + (i + j * CSlotMachine.ReelsCount);

                if(m_Cells[CurrentCell])
                {
                    CellsPosition = CSlotMachine.SymbolsCount - 1 - j;
                    break;
                }
            }

            Cells[i] = new Vector2(i, CellsPosition);
        }

        return Cells;
    }

    #endregion

    #region Public Fields

    public int CurrentMaxLinesCount = 20;
    public float LeftLabelX = -3.86f;
    public float RighLabelX = 3.64f;
    public int LinesCount = 15;

    public Color[] m_Colors = new Color[MaxLinesCount];

    /// <summary>
    /// The grid is sized for MaxLinesCount lines.
    /// </summary>
    public bool[] m_Cells = new bool[MaxLinesCount * CSlotMachine.ReelsCount * CSlotMachine.SymbolsCount];

    public Color m_ScatterColor;

    #endregion
}
