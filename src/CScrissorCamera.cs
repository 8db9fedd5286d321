/*
 * Confines the camera to a horizontal band of the screen while keeping the full-screen projection,
 * so content outside the band is clipped rather than squeezed. The matrix is rebuilt before every
 * render.
 */
using UnityEngine;

public class CScrissorCamera : MonoBehaviour
{
    #region Private Fields

    private Rect ScissorRect = new Rect(0, 0.152f, 1, 0.696f);

    private Camera m_ScrissorCamera;

    #endregion

    #region Unity Implementation

    void Start()
    {
        m_ScrissorCamera = GetComponent<Camera>();
    }

    void OnPreRender()
    {
        // Resets to the full viewport to obtain the full-screen projection matrix.
        m_ScrissorCamera.rect = new Rect(0, 0, 1, 1);
        m_ScrissorCamera.ResetProjectionMatrix();

        Matrix4x4 Result = m_ScrissorCamera.projectionMatrix;

        m_ScrissorCamera.rect = ScissorRect;

        // With a band height of 0.696, the y scale is about 1.437.
        Vector2 Scale = new Vector2(1f / ScissorRect.width, 1f / ScissorRect.height);

        Matrix4x4 translation = Matrix4x4.TRS(
            new Vector3(-ScissorRect.x * 2.0f * Scale.x, -ScissorRect.y * 2.0f * Scale.y, 0.0f),
            Quaternion.identity,
            Vector3.one);

        Matrix4x4 transformation = Matrix4x4.TRS(
            new Vector3(Scale.x - 1.0f, Scale.y - 1.0f, 0.0f),
            Quaternion.identity,
            new Vector3(Scale.x, Scale.y, 1.0f));

        // Maps the band's part of full-screen clip space onto -1..1. For y, the band bottom at
        // -0.696 maps to -1 and the band top at 0.696 maps to 1.
        m_ScrissorCamera.projectionMatrix = translation * transformation * Result;
    }

    #endregion

}
