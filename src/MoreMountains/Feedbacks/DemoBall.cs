using System.Collections;
using System.Collections.Generic;
using MoreMountains.Tools;
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class DemoBall : MonoBehaviour 
    {
        /// the duration of the pooled object, in seconds
        public float LifeSpan = 2f;
        public MMFeedbacks DeathFeedback;


        /// <summary>
        /// Starts the coroutine that disables the pooled object after LifeSpan seconds
        /// </summary>
        protected virtual void Start()
        {
            StartCoroutine(ProgrammedDeath());
        }

        /// <summary>
        /// Waits for LifeSpan seconds, plays the death feedback and disables the pooled object
        /// </summary>
        /// <returns>The destroy.</returns>
        protected virtual IEnumerator ProgrammedDeath()
        {
            // The death feedback plays before the object is deactivated, while it is still active.
            yield return MMCoroutine.WaitFor(LifeSpan);
            DeathFeedback?.PlayFeedbacks();
            gameObject.SetActive(false);
        }
    }    
}
