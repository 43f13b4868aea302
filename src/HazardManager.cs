/*
 * Runs one random hazard feedback at a time for a fixed duration. The hazard list is filled at
 * runtime by each Hazard as it starts. StartHazard is ignored while a hazard is already running.
 */
using System.Collections.Generic;
using UnityEngine;
using MoreMountains.Feedbacks;

public class HazardManager : MonoBehaviour
{
    private static HazardManager instance;
    public static HazardManager Instance
    {
        get
        {
            return instance;
        }
    }

    [SerializeField] private List<MMFeedbacks> m_Hazards;
    private MMFeedbacks m_CurrentHazard;
    /// <summary>
    /// Number of seconds a hazard plays before StopHazard runs on its own.
    /// </summary>
    [SerializeField] private float m_TimeLasting = 10f;
    void Awake()
    {
        // Drops any entries set in the inspector, so the list holds only hazards that register
        // themselves from their Start.
        m_Hazards.Clear();
        instance = this;
    }
    void Start()
    {
        
    }
    
    void Update()
    {
        
    }

    public void RegisterHazard(MMFeedbacks hazard)
    {
        m_Hazards.Add(hazard);
    }

    public void StartHazard()
    {
        // At most one hazard runs at a time, so a start request during an active hazard is
        // ignored.
        if(m_CurrentHazard != null)
        {
            return;
        }
        m_CurrentHazard = m_Hazards[Random.Range(0, m_Hazards.Count)];
        m_CurrentHazard.PlayFeedbacks();
        Invoke("StopHazard", m_TimeLasting);
    }

    public void StopHazard()
    {
        // Cancels the timed stop, so calling this early does not leave a pending call to end the
        // next hazard.
        CancelInvoke("StopHazard");
        if(m_CurrentHazard != null)
        {
            m_CurrentHazard.StopFeedbacks();
            m_CurrentHazard = null;
        }
    }
}
