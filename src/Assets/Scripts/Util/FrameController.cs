/*
 * Sets the application's target frame rate to 60 when the object awakes.
 */
using UnityEngine;

public class FrameController : MonoBehaviour
{
    private float m_LastUpdateShowTime;
    private float m_UpdateShowDeltaTime = 0.01f;
    private int m_FrameUpdate = 0;

    private float m_FPS = 0;

    private void Awake()
    {
        Application.targetFrameRate = 60;
    }
}
