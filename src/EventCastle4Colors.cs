/*
 * A player trigger zone that sets the main light intensity to 1 on entry and 0.7 on exit; the flag
 * stops repeat calls while the player stays inside.
 */
using UnityEngine;

public class EventCastle4Colors : MonoBehaviour
{
    private bool m_Activate;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(m_Activate == false && collision.tag == Constants.TAG_PLAYER)
        {
            MainLightController.Instance.ChangeIntensity(1f, 1f);
            m_Activate = true;
        }
    }

    private void OnTriggerExit2D(Collider2D collision)
    {
        if (m_Activate == true && collision.tag == Constants.TAG_PLAYER)
        {
            MainLightController.Instance.ChangeIntensity(0.7f, 1f);
            m_Activate = false;
        }
    }
}
