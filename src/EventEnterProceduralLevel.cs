/*
 * On the first player entry, asks the level generator to build the next level m_NextLevelHeight
 * units (30 by default) above this trigger, then destroys the trigger.
 */
using UnityEngine;

public class EventEnterProceduralLevel : MonoBehaviour
{
    private bool m_Activate;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if(m_Activate == false && collision.tag == Constants.TAG_PLAYER)
        {
            LevelGeneratorController.Instance.GenerateNextLevel(transform.position + Vector3.up * m_NextLevelHeight);
            m_Activate = true;
            Destroy(gameObject);
        }
    }

    [SerializeField]
    private int m_NextLevelHeight = 30;
}
