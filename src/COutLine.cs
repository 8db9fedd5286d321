/*
 * Draws a square outline around a symbol cell and finds where a line crosses it. Init places four
 * dots at the corners of a 1.28 by 1.28 square centred on the given position and four segments
 * that join consecutive corners, all in the given color and parented to this object. It also
 * creates a score badge on the Canvas at the top-left corner, hidden until ShowScoreLabel is
 * called. Init must run before the other methods, since it creates the arrays and label objects
 * they use.
 */
using UnityEngine.UI;
using UnityEngine;

public class COutLine : MonoBehaviour 
{
	public GameObject   SegmentBase;
	public GameObject   DotBase;
    public Image        ScoreImageBase;
    public Text         ScoreTextBase;

	private GameObject[]	        m_Segments;
	private GameObject[]	        m_Dots;
    private Image                   m_ScoreImage;
    private Text                    m_ScoreText;

    public Vector2      ScoreLabelOffset        = new Vector2(0.0f, -0.1f);
    private Vector2	    SymbolSize = new Vector2(1.28f, 1.28f);
	
	/// <summary>
	/// Corners run clockwise from the top-left; edge i goes from corner i to corner i+1 and wraps
	/// from the last corner back to the first.
	/// </summary>
	private Vector2[]       Directions         =   {
                                                    new Vector2(-1, 1)  // TopLeft
                                                ,   new Vector2(1, 1)   // TopRight
                                                ,   new Vector2(1, -1)  // BottomRight
                                                ,   new Vector2(-1, -1) // BottomLeft
                                                };

    private float ScoreImageHeight   = 35.0f;
    private float ScoreTextHeight    = 30.0f;
    private float ScoreWidthOffset   = 20.0f;

	public void Init(Vector2 _Position, Color _Color)
	{
		transform.position = _Position;

        int DirCount = Directions.Length;
        m_Dots      = new GameObject[DirCount];
        m_Segments  = new GameObject[DirCount];

        for (int i = 0; i < DirCount; ++i)
        {
            // Corners lie half the symbol size from the centre: with centre (0,0), corner 0 is
            // (-0.64, 0.64), and its edge ends at corner 1, (0.64, 0.64).
            Vector2 FromPosition = new Vector2(SymbolSize.x / 2 * Directions[i].x + _Position.x, SymbolSize.y / 2 * Directions[i].y + _Position.y);
            Vector2 ToPosition   = new Vector2(SymbolSize.x / 2 * Directions[(i + 1) % DirCount].x + _Position.x, SymbolSize.y / 2 * Directions[(i + 1) % DirCount].y + _Position.y);

            {
                GameObject Dot          = Instantiate(DotBase);
                float      DotSize      = CPayLine.BaseDotWidth * CPayLine.LineWidthFactor;
                Dot.gameObject.GetComponent<SpriteRenderer>().color = _Color;
                Dot.gameObject.transform.localScale     = new Vector3(DotSize, DotSize, 1);
                Dot.gameObject.transform.position       = new Vector3(FromPosition.x, FromPosition.y, 6);
                Dot.GetComponent<Transform>().SetParent(transform);

                m_Dots[i]       = Dot;
            } // Dot

            {
                GameObject Segment      = Instantiate(SegmentBase);
                LineRenderer Line       = Segment.gameObject.GetComponent<LineRenderer>();
                float        LineWidth  = CPayLine.BaseSegmentWidth * CPayLine.LineWidthFactor;
                Line.SetColors(_Color, _Color);
                Line.SetWidth(LineWidth, LineWidth);
                Line.SetPosition(0, new Vector3(FromPosition.x, FromPosition.y, 5));
                Line.SetPosition(1, new Vector3(ToPosition.x, ToPosition.y, 4));
                Segment.GetComponent<Transform>().SetParent(transform);

                m_Segments[i]   = Segment;
            } // Segment
        }

        Canvas CanvasObj = GameObject.Find("Canvas").GetComponent<Canvas>();
        // The badge is anchored at corner 0, the top-left, and moved by ScoreLabelOffset, which by
        // default is 0.1 units lower.
        Vector2 ScoreLabelPosition = new Vector2(SymbolSize.x / 2 * Directions[0].x + _Position.x + ScoreLabelOffset.x,
                                                 SymbolSize.y / 2 * Directions[0].y + _Position.y + ScoreLabelOffset.y);
        {
            m_ScoreImage        = CPayLine.CreateImage(CanvasObj, ScoreLabelPosition, _Color, ScoreImageBase);
        } 

        {
            m_ScoreText         = CPayLine.CreateText(CanvasObj, ScoreLabelPosition, _Color, ScoreTextBase, "0");
        }
        HideScoreLabel();
	}

    public Vector2 GetCrossingPoint(Vector2 FirstPoint, Vector2 SecondPoint)
    {
        int DotsCount = m_Dots.Length;
        for (int i = 0; i < DotsCount; ++i)
        {
            // Edges come from the dots' current world positions, tested in corner order, and the
            // first edge crossed wins.
            Vector2 CrossingPoint = CheckCrossing(FirstPoint, SecondPoint, m_Dots[i].transform.position, m_Dots[(i + 1) % DotsCount].transform.position);
            // Vector2.zero is also the no-crossing result, so a crossing exactly at the origin
            // looks the same as none.
            if (CrossingPoint != Vector2.zero)
            {
                return CrossingPoint;
            }
        }

        return Vector2.zero;
    }

    public void ShowScoreLabel(int _ScoreValue)
    {
        m_ScoreText.text                            = _ScoreValue.ToString();
        // The badge width follows the text: preferred width plus 20 units, so text 40 wide gives
        // an image and text box 60 wide.
        float                 ScoreLabelWidth       = m_ScoreText.preferredWidth + ScoreWidthOffset;

        m_ScoreImage.rectTransform.sizeDelta        = new Vector2(ScoreLabelWidth, ScoreImageHeight);
        m_ScoreText.rectTransform.sizeDelta         = new Vector2(ScoreLabelWidth, ScoreTextHeight);
        m_ScoreImage.gameObject.SetActive(true);
        m_ScoreText.gameObject.SetActive(true);
    }

    public void HideScoreLabel()
    {
        m_ScoreImage.gameObject.SetActive(false);
        m_ScoreText.gameObject.SetActive(false);
    }

    /// <summary>
    /// Intersects segment p1-p2 with an axis-aligned edge p3-p4. An edge with equal x values is
    /// handled first: the segment's y at that x is interpolated and must lie within both y ranges.
    /// Otherwise the edge is treated as horizontal at p3.y, and x is interpolated in the same way.
    /// The edge's coordinate must lie strictly between the segment's ends, so a parallel segment,
    /// or one that reaches the edge only at an endpoint, gives Vector2.zero.
    /// </summary>
    private Vector2 CheckCrossing(Vector2 p1, Vector2 p2, Vector2 p3, Vector2 p4)
    {
        if (p3.x == p4.x
            && p3.x < Mathf.Max(p1.x, p2.x) && p3.x > Mathf.Min(p1.x, p2.x)
            && p2.x != p1.x)
        {
            // For p1 (0,0), p2 (2,2) and an edge at x 1, y = 0 + 2 * 1 / 2 = 1, which gives (1,1)
            // if 1 lies within the edge's y range.
            float y = p1.y + (p2.y - p1.y) * (p3.x - p1.x) / (p2.x - p1.x);

            if (y > Mathf.Max(p3.y, p4.y) || y < Mathf.Min(p3.y, p4.y)
                || y > Mathf.Max(p1.y, p2.y) || y < Mathf.Min(p1.y, p2.y))
            {
                return Vector2.zero;
            }

            return new Vector2(p3.x, y);
        }

        if (p3.y < Mathf.Max(p1.y, p2.y) && p3.y > Mathf.Min(p1.y, p2.y)
            && p2.y != p1.y)
        {
            float x = p1.x + (p2.x - p1.x) * (p3.y - p1.y) / (p2.y - p1.y);

            if (x > Mathf.Max(p3.x, p4.x) || x < Mathf.Min(p3.x, p4.x)
                || x > Mathf.Max(p1.x, p2.x) || x < Mathf.Min(p1.x, p2.x))
            {
                return Vector2.zero;
            }

            return new Vector2(x, p3.y);
        }

        return Vector2.zero;
    }
}
