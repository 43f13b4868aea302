/*
 * Registers this object's feedbacks with the hazard manager so it can be picked as a random
 * hazard.
 */
using UnityEngine;
using MoreMountains.Feedbacks;

public class Hazard : MonoBehaviour
{
    void Start()
    {
        HazardManager.Instance.RegisterHazard(GetComponent<MMFeedbacks>());
    }

    void Update()
    {
        
    }
}
