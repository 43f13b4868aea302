/*
 * One-shot player trigger that asks the level generator to remove a level; the serialized value is
 * one-based, so 1 becomes index 0. The trigger object is destroyed five seconds later.
 */
using UnityEngine;

public class EventRemoveLevel : MonoBehaviour
{
    private bool m_Activate;

    [SerializeField]
    private int m_LevelToRemove = 1;

    private void OnTriggerEnter2D(Collider2D collision)
    {
        if (m_Activate == false && collision.tag == Constants.TAG_PLAYER)
        {
            Debug.Log("destroy " + transform.parent.name);
            LevelGeneratorController.Instance.RemoveLevel(m_LevelToRemove - 1);
            m_Activate = true;
            Destroy(gameObject, 5f);
        }
    }
}
