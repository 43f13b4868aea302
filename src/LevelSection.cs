/*
 * Keeps one randomly chosen variant of this section, activates it and destroys the rest. A section
 * with zero or one variants is left as authored.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelSection : MonoBehaviour
{
    [SerializeField] private List<GameObject> m_Variants;

    private void Awake()
    {
        if(m_Variants.Count > 1)
        {
            int index = Random.Range(0, m_Variants.Count);
            for(int i = 0; i < m_Variants.Count;i++)
            {
                if(i == index)
                {
                    m_Variants[i].SetActive(true);
                }
                else
                {
                    Destroy(m_Variants[i]);
                }
            }
        }
    }
}
