/*
 * Cycles DotsText through one to MaxDots dots, adding one every IncDotsDelay seconds; with the
 * defaults it shows two, three, then one dot, changing every half second.
 */
using UnityEngine;
using TMPro;

public class CDotsAnim : MonoBehaviour
{
	public TextMeshProUGUI DotsText;
	public int MaxDots = 3;
	public float IncDotsDelay = 0.5f;
	private int CurrentDots;
	private float IncDotsCurrent;

	void Start ()
	{
		IncDotsCurrent = 0f;
		CurrentDots = 1;
	}
	
	void Update ()
	{
		IncDotsCurrent += Time.deltaTime;
		if (IncDotsCurrent >= IncDotsDelay)
		{
			IncDotsCurrent = 0f;
			CurrentDots++;
			if (CurrentDots > MaxDots)
			{
				CurrentDots = 1;
			}
			var text = string.Empty;
			for (var i = 0; i < CurrentDots; i++)
			{
				text += ".";
			}
			if (DotsText != null)
			{
				DotsText.text = text;
			}
		}
	}
}
