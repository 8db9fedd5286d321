/*
 * Builds and updates the drawing of one pay line over the slot grid. Init sets up one of two
 * layouts. A scatter line gets only one outline frame per cell. Any other line gets a chain of
 * dots and LineRenderer segments that runs from a left label, through each cell, to a right label,
 * plus numbered label images and texts on the UI canvas. ShowOutLine and HideOutLines then pull
 * the chain's ends in to the framed cells or put them back at the resting points kept in
 * m_BasePositions. Init must run before any other public method, because it creates every array
 * they index.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#pragma warning disable 108, 114
public class CPayLine : MonoBehaviour
{
    #region Public Fields

    /// <summary>
    /// Prefab templates cloned by Init. SegmentBase must carry a LineRenderer and DotBase a
    /// SpriteRenderer, because CreateSegment and CreateDot fetch those components.
    /// </summary>
    public GameObject SegmentBase;
    public GameObject DotBase;
    public COutLine OutLineBase;
    public Image LabelImageBase;
    public Text LabelTextBase;

    #endregion

    #region Constant Constraints

    /// <summary>
    /// One width multiplier shared by segments and dots. With the defaults, segment width is 0.05 *
    /// 1.1 = 0.055 and dot scale is 0.31 * 1.1 = 0.341. These fields are static, so a change
    /// affects every line created afterwards.
    /// </summary>
    static public float LineWidthFactor = 1.1f;
    static public float BaseSegmentWidth = 0.05f;
    static public float BaseDotWidth = 0.31f;

    #endregion

    #region Serialized Inspector Parameters

    /// <summary>
    /// Init overwrites both label x values with its arguments, so inspector values only hold until
    /// Init runs.
    /// </summary>
    public float LeftLabelX = -3.86f;
    public float RighLabelX = 3.86f;

    #endregion

    #region Private Fields

    /// <summary>
    /// Zero-based line index. The labels display m_Index + 1.
    /// </summary>
    private int m_Index;

    /// <summary>
    /// Resting point of each dot. Slot 0 is the left label, slots 1..CellsCount are the cell points
    /// raised by FirstCellOffset, and the last slot is the right label.
    /// </summary>
    private Vector2[] m_BasePositions;
    private Color m_BaseColor;

    /// <summary>
    /// For a non-scatter line there are cells + 2 dots and cells + 1 segments, and segment k joins
    /// dot k to dot k + 1. For a scatter line these arrays stay null.
    /// </summary>
    private GameObject[] m_Segments;
    private GameObject[] m_Dots;
    private COutLine[] m_OutLines;
    private Image[] m_LabelImages;
    private Text[] m_LabelTexts;
    
    private float m_DotOrder;
    private float m_SegmentOrder;

    private bool m_IsScatter;

    /// <summary>
    /// Per-layer z steps. With 15 lines, index 0 gets layer 15, which puts its dots at z 165 and
    /// its segments at z 150. Index 14 gets layer 1, which gives z 11 and 10.
    /// </summary>
    private float DotOrder = 11f;
    private float SegmentOrder = 10f;
    /// <summary>
    /// Fraction of the left label's y offset that is applied to every cell point of the line.
    /// </summary>
    private float LineOffsetFactor = 0.5f;

    #endregion

    #region Public Methods

    /// <summary>
    /// For a non-scatter line, _Cells must not be empty, since both its first and its last entry
    /// are read. An _Index below _LinesCount keeps the layer positive.
    /// </summary>
    public void Init(CSlotMachine _SlotMachine, int _Index, int _LinesCount, Color _Color, Vector2[] _Cells, bool _IsScatter, float _LeftLabelX, float _RighLabelX)
    {
        LeftLabelX = _LeftLabelX;
        RighLabelX = _RighLabelX;

        m_Index = _Index;
        // A lower index gives a higher layer and so a larger z for dots and segments.
        int Layer = _LinesCount - m_Index;

        m_DotOrder = DotOrder * Layer;
        m_SegmentOrder = SegmentOrder * Layer;

        m_BaseColor = _Color;
        m_IsScatter = _IsScatter;

        // Puts the line object at the origin. The positions given to the children are world
        // positions.
        transform.position = new Vector3(0, 0, 0);

        int CellsCount = _Cells.Length;
        // The two extra dots are the left and right label points.
        int AdditionalParametrCount = 2;
        int DotsCount = CellsCount + AdditionalParametrCount;
        int SegmentsCount = DotsCount - 1;

        // Both kinds of line get one outline per cell.
        m_OutLines = new COutLine[CellsCount];

        if(m_IsScatter)
        {
            for(int i = 0; i < CellsCount; i++)
            {
                Vector2 CellPos = CSlotMachine.CoordToPos(_Cells[i]);

                COutLine OutLine = Instantiate(OutLineBase);
                OutLine.Init(new Vector3(CellPos.x, CellPos.y, 12f), _Color);

                OutLine.GetComponent<Transform>().SetParent(transform);
                m_OutLines[i] = OutLine;
            }

            HideOutLines();
        }
        else
        {
            m_BasePositions = new Vector2[DotsCount];
            m_Dots = new GameObject[DotsCount];
            m_Segments = new GameObject[SegmentsCount];

            // The slot machine chooses the label's vertical offset from the first cell's row,
            // rounded up.
            float LeftLabelYOffset = _SlotMachine.GetLeftLabelPositionYOffset(Mathf.CeilToInt(_Cells[0].y));

            Vector2 FirstLabelPos = new Vector2(LeftLabelX, CSlotMachine.CoordToPos(_Cells[0]).y + LeftLabelYOffset);
            // Every cell point is raised by half the left label offset. An offset of 0.2, for
            // example, lifts all cell points by 0.1.
            float FirstCellOffset = LeftLabelYOffset * LineOffsetFactor;

            m_BasePositions[0] = FirstLabelPos;
            m_Dots[0] = CreateDot(FirstLabelPos, 0, _Color);
            // The first segment runs from the left label to the raised point of the first cell.
            m_Segments[0] = CreateSegment(FirstLabelPos.x, FirstLabelPos.y, CSlotMachine.CoordToPos(_Cells[0]).x, CSlotMachine.CoordToPos(_Cells[0]).y + FirstCellOffset, _Color);

            for(int i = 0; i < _Cells.Length; i++)
            {
                Vector2 CellPos = CSlotMachine.CoordToPos(_Cells[i]);

                COutLine OutLine = Instantiate(OutLineBase);
                OutLine.Init(new Vector3(CellPos.x, CellPos.y, 12f), _Color);

                OutLine.GetComponent<Transform>().SetParent(transform);
                m_OutLines[i] = OutLine;

                // CreateDot adds FirstCellOffset to CellPos, so the dot starts exactly at the base
                // position stored here.
                m_BasePositions[i + 1] = new Vector2(CellPos.x, CellPos.y + FirstCellOffset);
                m_Dots[i + 1] = CreateDot(CellPos, FirstCellOffset, _Color);

                // Segment i + 1 links cell i to cell i + 1. The last cell gets no segment here,
                // because the final segment goes to the right label.
                if(i != _Cells.Length - 1)
                {
                    Vector2 NextCellPos = CSlotMachine.CoordToPos(_Cells[i + 1]);
                    m_Segments[i + 1] = CreateSegment(CellPos.x, CellPos.y + FirstCellOffset, NextCellPos.x, NextCellPos.y + FirstCellOffset, _Color);
                }
            }

            // The right label uses the right-side offset for the last cell's row. The last cell's
            // point itself still uses FirstCellOffset.
            float RightLabelYOffset = _SlotMachine.GetRightLabelPositionYOffset(Mathf.CeilToInt(_Cells[CellsCount - 1].y));
            Vector2 LastLabelPos = new Vector2(RighLabelX, CSlotMachine.CoordToPos(_Cells[CellsCount - 1]).y + RightLabelYOffset);

            m_BasePositions[DotsCount - 1] = LastLabelPos;
            m_Dots[DotsCount - 1] = CreateDot(LastLabelPos, 0, _Color);
            // Index SegmentsCount - 1 equals CellsCount, which completes the chain of segments.
            m_Segments[SegmentsCount - 1] = CreateSegment(CSlotMachine.CoordToPos(_Cells[CellsCount - 1]).x, CSlotMachine.CoordToPos(_Cells[CellsCount - 1]).y + FirstCellOffset, LastLabelPos.x, LastLabelPos.y, _Color);

            // Labels are UI elements parented to the GameObject named "Canvas", so such an object
            // with a Canvas component must exist.
            Canvas CurrentCanvas = GameObject.Find("Canvas").GetComponent<Canvas>();

            m_LabelImages = new Image[AdditionalParametrCount];
            m_LabelImages[0] = CreateImage(CurrentCanvas, FirstLabelPos, _Color, LabelImageBase);
            m_LabelImages[1] = CreateImage(CurrentCanvas, LastLabelPos, _Color, LabelImageBase);

            m_LabelTexts = new Text[AdditionalParametrCount];
            // Both labels show the same one-based line number.
            m_LabelTexts[0] = CreateText(CurrentCanvas, FirstLabelPos, _Color, LabelTextBase, (m_Index + 1).ToString());
            m_LabelTexts[1] = CreateText(CurrentCanvas, LastLabelPos, _Color, LabelTextBase, (m_Index + 1).ToString());

            // Leaves the dots at their resting points and the segments and dots hidden. The labels
            // keep the active state of their prefab.
            HideOutLines();
        }
    }

    /// <summary>
    /// With _OnlyLabels the dots and segments keep their current visibility. For a scatter line
    /// this does nothing, because both setters return early.
    /// </summary>
    public void ShowLine(bool _OnlyLabels = false)
    {
        if(!_OnlyLabels)
            SetLineVisible(true);

        SetLabelVisible(true);
    }

    public void HideLine()
    {
        SetLineVisible(false);
        SetLabelVisible(false);
    }

    public void SetLabelBaseColor()
    {
        SetLabelColor(m_BaseColor);
    }

    /// <summary>
    /// Halves red, green and blue and keeps alpha. For example, (1, 0.6, 0.2) becomes (0.5, 0.3,
    /// 0.1). Only label images are tinted; the texts keep their colour.
    /// </summary>
    public void SetLabelDarkColor()
    {
        Color DarkColor = m_BaseColor;

        DarkColor.r /= 2;
        DarkColor.g /= 2;
        DarkColor.b /= 2;

        SetLabelColor(DarkColor);
    }

    /// <summary>
    /// _Cells holds zero-based positions along the line, and each must be below the cell count. The
    /// list must not be empty, since the score label goes on the outline of its first entry.
    /// </summary>
    public void ShowOutLine(int _ScoreValue, List<int> _Cells)
    {
        m_OutLines[_Cells[0]].ShowScoreLabel(_ScoreValue);

        int Count = _Cells.Count;

        for(int i = 0; i < Count; i++)
        {
            var OutLine = m_OutLines[_Cells[i]];

            if(!m_IsScatter)
            {
                // For cell c, segment c (the incoming one) now ends where OutLine.GetCrossingPoint
                // places it on the span from base point c to c + 1.
                Vector3 SegmentPosition = OutLine.GetCrossingPoint(m_BasePositions[_Cells[i]], m_BasePositions[_Cells[i] + 1]);
                m_Segments[_Cells[i]].GetComponent<LineRenderer>().SetPosition(1, new Vector3(SegmentPosition.x, SegmentPosition.y, m_SegmentOrder));

                // Dot c + 1 and the start of segment c + 1 (the outgoing one) both move to the
                // crossing point on the span from base point c + 1 to c + 2, so the chain stays
                // connected.
                Vector3 DotPosition = OutLine.GetCrossingPoint(m_BasePositions[_Cells[i] + 1], m_BasePositions[_Cells[i] + 2]);
                m_Dots[_Cells[i] + 1].gameObject.transform.position = new Vector3(DotPosition.x, DotPosition.y, m_DotOrder);
                m_Segments[_Cells[i] + 1].GetComponent<LineRenderer>().SetPosition(0, new Vector3(DotPosition.x, DotPosition.y, m_SegmentOrder));
            }

            OutLine.gameObject.SetActive(true);
        }

        // Makes the dots and segments of the whole line visible, not only those next to the framed
        // cells.
        SetLineVisible(true);
    }

    /// <summary>
    /// Undoes ShowOutLine for every cell. Each cell's dot and the ends of its two adjoining
    /// segments go back to m_BasePositions, and then all outlines, score labels, dots and segments
    /// are hidden.
    /// </summary>
    public void HideOutLines()
    {
        int Count = m_OutLines.Length;

        for(int i = 0; i < Count; i++)
        {
            if(!m_IsScatter)
            {
                Vector2 DefaultCellPosition = m_BasePositions[i + 1];
                
                m_Segments[i].GetComponent<LineRenderer>().SetPosition(1, new Vector3(DefaultCellPosition.x, DefaultCellPosition.y, m_SegmentOrder));
                m_Dots[i + 1].gameObject.transform.position = new Vector3(DefaultCellPosition.x, DefaultCellPosition.y, m_DotOrder);
                m_Segments[i + 1].GetComponent<LineRenderer>().SetPosition(0, new Vector3(DefaultCellPosition.x, DefaultCellPosition.y, m_SegmentOrder));
            }

            m_OutLines[i].gameObject.SetActive(false);
            m_OutLines[i].HideScoreLabel();
        }

        SetLineVisible(false);
    }

    #endregion

    #region Private Methods

    /// <summary>
    /// Scatter lines have no dots or segments, so the method returns early for them.
    /// </summary>
    private void SetLineVisible(bool _IsVisible)
    {
        if(m_IsScatter)
            return;

        foreach(GameObject Segment in m_Segments)
        {
            Segment.SetActive(_IsVisible);
        }

        foreach(GameObject Dot in m_Dots)
        {
            Dot.SetActive(_IsVisible);
        }
    }

    private void SetLabelVisible(bool _IsVisible)
    {
        if(m_IsScatter)
            return;

        foreach(Image Image in m_LabelImages)
        {
            Image.gameObject.SetActive(_IsVisible);
        }

        foreach(Text Text in m_LabelTexts)
        {
            Text.gameObject.SetActive(_IsVisible);
        }
    }

    /// <summary>
    /// Only label images are recoloured. The texts are not touched.
    /// </summary>
    private void SetLabelColor(Color _Color)
    {
        if(m_IsScatter)
            return;

        foreach(Image Image in m_LabelImages)
        {
            Image.color = _Color;
        }
    }

    /// <summary>
    /// The z value comes from m_DotOrder, so this must run after Init has set that field. _OffsetY
    /// is added to the y position.
    /// </summary>
    private GameObject CreateDot(Vector2 _Position, float _OffsetY, Color _Color)
    {
        GameObject Dot = Instantiate(DotBase);

        float DotWidth = BaseDotWidth * LineWidthFactor;
        Dot.gameObject.GetComponent<SpriteRenderer>().color = _Color;
        Dot.gameObject.transform.localScale = new Vector3(DotWidth, DotWidth, 1);
        Dot.gameObject.transform.position = new Vector3(_Position.x, _Position.y + _OffsetY, m_DotOrder);

        Dot.GetComponent<Transform>().SetParent(transform);

        return Dot;
    }

    /// <summary>
    /// Both endpoints are placed at the z value in m_SegmentOrder, and the segment is parented to
    /// this line object.
    /// </summary>
    private GameObject CreateSegment(float _FirstPositionX, float _FirstPositionY, float _SecondPositionX, float _SecondPositionY, Color _Color)
    {
        GameObject Segment = Instantiate(SegmentBase);
        LineRenderer Line = Segment.GetComponent<LineRenderer>();
        
        float SegmentWidth = BaseSegmentWidth * LineWidthFactor;
        Line.SetColors(_Color, _Color);
        Line.SetWidth(SegmentWidth, SegmentWidth);
        Line.SetPosition(0, new Vector3(_FirstPositionX, _FirstPositionY, m_SegmentOrder));
        Line.SetPosition(1, new Vector3(_SecondPositionX, _SecondPositionY, m_SegmentOrder));

        Segment.GetComponent<Transform>().SetParent(transform);

        return Segment;
    }

    /// <summary>
    /// The label is parented to the canvas rather than to this line. Its scale is reset to 1 after
    /// parenting. The image sits at z 5 and the text at z 6.
    /// </summary>
    static public Image CreateImage(Canvas _CurrentCanvas, Vector2 _Position, Color _Color, Image _ImageBase)
    {
        float LabelZeroZPosition = 5;

        Image NewLabelImage = Instantiate(_ImageBase);
        NewLabelImage.GetComponent<RectTransform>().SetParent(_CurrentCanvas.transform);
        NewLabelImage.color = _Color;
        NewLabelImage.transform.position = new Vector3(_Position.x, _Position.y, LabelZeroZPosition);
        NewLabelImage.transform.localScale = new Vector3(1, 1, 1);

        return NewLabelImage;
    }

    static public Text CreateText(Canvas _CurrentCanvas, Vector2 _Position, Color _Color, Text _TextBase, string _Text)
    {
        float LabelZeroZPosition=6;

        Text NewLabelText = Instantiate(_TextBase);
        NewLabelText.GetComponent<RectTransform>().SetParent(_CurrentCanvas.transform);
        NewLabelText.transform.position = new Vector3(_Position.x, _Position.y, LabelZeroZPosition);
        NewLabelText.transform.localScale = new Vector3(1, 1, 1);
        NewLabelText.text = _Text;

        return NewLabelText;
    }

    #endregion
}
