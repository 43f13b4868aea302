/*
 * Each frame, copies another camera's orthographic size onto the camera on this object, so both
 * keep the same zoom.
 */
using UnityEngine;

public class CopyCameraSettings : MonoBehaviour
{
    [SerializeField]
    private Camera m_Other;
    private Camera m_Current;

    private void Start()
    {
        m_Current = GetComponent<Camera>();
    }

    private void Update()
    {
        m_Current.orthographicSize = m_Other.orthographicSize;
    }
}
