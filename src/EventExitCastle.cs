/*
 * One-shot trigger: the first player entry sets the main light intensity to 1 and destroys this
 * trigger object.
 */
using UnityEngine;

public class EventExitCastle : MonoBehaviour
{
    private bool m_Activate;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (m_Activate == false && collision.tag == Constants.TAG_PLAYER)
        {
            MainLightController.Instance.ChangeIntensity(1f, 1f);
            m_Activate = true;
            Destroy(gameObject);
        }
    }
}
