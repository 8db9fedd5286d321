// The host's one piece of engine physics: the fortune wheel's pegs hitting the arrow. Each time the
// wheel turns past a peg (every 360 / PegsCount degrees) the arrow gets OnCollisionEnter2D, as the
// 2D physics would send it.
using System;
using UnityEngine;

public class WheelPegs : MonoBehaviour
{
    #region Fields

    public Transform Wheel;
    public GameObject Arrow;
    public int PegsCount = 16;

    private bool m_HasAngle;
    private float m_LastAngle;
    private float m_TurnedAngle;

    #endregion

    #region Engine

    private void Update()
    {
        // The wheel turns clockwise: its z angle goes down as the game's angle goes up.
        float angle = Normalize(-Wheel.localEulerAngles.z);
        if (!m_HasAngle)
        {
            m_HasAngle = true;
            m_LastAngle = angle;
            m_TurnedAngle = angle;
            return;
        }

        float delta = Normalize(angle - m_LastAngle + 180f) - 180f;
        m_LastAngle = angle;

        float pegAngle = 360f / PegsCount;
        int pegsBefore = (int)Math.Floor(m_TurnedAngle / pegAngle);
        m_TurnedAngle += delta;
        int pegsAfter = (int)Math.Floor(m_TurnedAngle / pegAngle);

        for (int i = 0; i < Math.Abs(pegsAfter - pegsBefore); i++)
        {
            Arrow.SendMessage("OnCollisionEnter2D");
        }
    }

    private static float Normalize(float _Angle)
    {
        float angle = _Angle % 360f;
        return angle < 0f ? angle + 360f : angle;
    }

    #endregion
}
