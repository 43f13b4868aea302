/*
 * Moves this object vertically by the camera's vertical travel since Start, times m_Factor. With
 * factor 0.5, a camera that rises 10 units moves the object up 5. Factor 1 keeps it fixed on
 * screen and 0 keeps it fixed in the world.
 */
using UnityEngine;

public class Parralax : MonoBehaviour
{
    [SerializeField] private float m_Factor = 1f;

    private float m_StartPosY;
    private float m_StartCamPosY;
    private Transform m_CameraTransform;
    private void Start()
    {
        m_StartPosY = transform.position.y;
        m_CameraTransform = CameraManager.Instance.GetMainCamera().transform;
        m_StartCamPosY = m_CameraTransform.position.y;
    }

    private void Update()
    {
        float deltaPos = (m_CameraTransform.position.y - m_StartCamPosY) * m_Factor;
        Vector3 pos = transform.position;
        pos.y = m_StartPosY + deltaPos;
        transform.position = pos;
    }
}
