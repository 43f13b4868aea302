/*
 * Manages the level pieces around the player. Restart rebuilds the static levels from their
 * prefabs. It then clears the procedural pieces and resets the player, camera confiner, match-3
 * grid and hazards. GenerateNextLevel spawns random procedural pieces and keeps only the three
 * most recent, destroying older ones.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class LevelGeneratorController : MonoBehaviour
{
    private static LevelGeneratorController instance;

    public static LevelGeneratorController Instance
    {
        get
        {
            return instance;
        }
    }

    [SerializeField] private GameObject[] m_StaticLevels;
    [SerializeField] private List<GameObject> m_ProceduralLevels;
    [SerializeField] private GameObject m_LevelParent;

    /// <summary>
    /// Sliding window of generated pieces, oldest first, with at most three slots.
    /// </summary>
    private GameObject[] m_GenerateLevels;
    private void Start()
    {
        // The instance is set in Start, so other scripts can read it only after this Start has
        // run.
        instance = this;
        m_GenerateLevels = new GameObject[3];
    }

    public void Restart()
    {
        // Destroys the live copy of each static level by name before new copies are made.
        for (int i = 0; i < m_StaticLevels.Length; i++)
        {
            RemoveLevel(i);
        }
        foreach (GameObject go in m_StaticLevels)
        {
            GameObject newParent = Instantiate(go);
            newParent.transform.parent = transform.parent;
            // Instantiate appends "(Clone)" to the name, so the prefab name is restored for
            // RemoveLevel to find this copy on the next restart.
            newParent.name = go.name;
        }

        foreach(GameObject go in m_GenerateLevels)
        {
            Destroy(go);
        }
        m_GenerateLevels = new GameObject[3];

        // Puts the player back at the spawn height, above the confiner reset to 33.5.
        PlayerControl.Instance.transform.position = new Vector3(0,37.5f);
        CameraManager.Instance.ResetConfiner(new Vector3(0f,33.5f));
        Match3Controller.Instance.ResetGrid();
        HazardManager.Instance.StopHazard();
    }

    public void GenerateNextLevel(Vector3 position)
    {
        GameObject go = Instantiate(m_ProceduralLevels[Random.Range(0,m_ProceduralLevels.Count)],position,Quaternion.identity);
        go.transform.parent = m_LevelParent.transform;

        // Fills empty slots first. Once all three are full, the oldest is destroyed and the others
        // shift down. On the fourth call, piece 1 is destroyed and the slots hold pieces 2, 3 and
        // 4.
        if(m_GenerateLevels[0] == null)
        {
            m_GenerateLevels[0] = go;
            return;
        }
        if (m_GenerateLevels[1] == null)
        {
            m_GenerateLevels[1] = go;
            return;
        }
        if (m_GenerateLevels[2] == null)
        {
            m_GenerateLevels[2] = go;
            return;
        }
        Destroy(m_GenerateLevels[0]);
        m_GenerateLevels[0] = m_GenerateLevels[1];
        m_GenerateLevels[1] = m_GenerateLevels[2];
        m_GenerateLevels[2] = go;
    }

    /// <summary>
    /// Destroys the first sibling whose name matches the static level at this index. Indexes past
    /// the array are ignored.
    /// </summary>
    public void RemoveLevel(int numero)
    {
        if(m_StaticLevels.Length > numero)
        {
            Debug.Log("DESTROY LEVEL " + numero.ToString());
            for( int i = 0; i < transform.parent.childCount; i++)
            {
                GameObject go = transform.parent.GetChild(i).gameObject;
                if (go.name == m_StaticLevels[numero].name)
                {
                    Destroy(go);
                    return;
                }
            }
        }
    }
}
