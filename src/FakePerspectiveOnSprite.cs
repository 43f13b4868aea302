/*
 * Tilts and shifts a sprite by its height on the main camera's screen to suggest depth. At
 * mid-screen nothing changes; at the top edge it leans 22.5° about x and drops 0.2 units, and at
 * the bottom edge it does the reverse. Off screen it returns to rest.
 */
using UnityEngine;

public class FakePerspectiveOnSprite : MonoBehaviour
{
    private Vector3 m_InitialPosition;
    private Vector3 m_InitialRotation;

    private void Start()
    {
        m_InitialPosition = transform.localPosition;
        m_InitialRotation = transform.eulerAngles;
    }

    private void Update()
    {
        Vector3 viewport = CameraManager.Instance.GetMainCamera().WorldToViewportPoint(transform.position);
        float inter = viewport.y - 0.5f;
        if(viewport.y < 0f || viewport.y > 1f)
        {
            inter = 0f;
        }
		transform.eulerAngles = m_InitialRotation + new Vector3(45f *inter, 0f, 0f);
        transform.localPosition = m_InitialPosition + Vector3.down * inter * 0.4f;
    }
}
