// Stand-in for Feel (MoreMountains): MMFeedbacks plays or stops the MMFeedback components on its
// object and logs it; a sound feedback logs its clip and pitch; an events feedback calls
// UnityEvents on play and on stop. MMCoroutine.WaitFor waits in scaled time.
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace MoreMountains.Feedbacks
{
    public class MMFeedbacks : MonoBehaviour
    {
        public void PlayFeedbacks() => PlayFeedbacks(transform.position);

        public void PlayFeedbacks(Vector3 position)
        {
            Debug.Log("feedback " + name);
            foreach (MMFeedback feedback in GetComponents<MMFeedback>())
            {
                feedback.Play(position);
            }
        }

        public void StopFeedbacks()
        {
            foreach (MMFeedback feedback in GetComponents<MMFeedback>())
            {
                feedback.Stop();
            }
        }
    }

    public class MMFeedback : MonoBehaviour
    {
        public virtual void Play(Vector3 position) { }
        public virtual void Stop() { }
    }

    public class MMFeedbackMMSoundManagerSound : MMFeedback
    {
        public AudioClip Sfx;
        public float MinPitch = 1f;
        public float MaxPitch = 1f;

        public override void Play(Vector3 position) =>
            Debug.Log("sound " + (Sfx != null ? Sfx.name : "none") + " pitch " + Random.Range(MinPitch, MaxPitch).ToString("0.##", CultureInfo.InvariantCulture));
    }

    public class MMFeedbackEvents : MMFeedback
    {
        public UnityEvent PlayEvents = new UnityEvent();
        public UnityEvent StopEvents = new UnityEvent();

        public override void Play(Vector3 position) => PlayEvents.Invoke();
        public override void Stop() => StopEvents.Invoke();
    }
}

namespace MoreMountains.Tools
{
    public static class MMCoroutine
    {
        public static IEnumerator WaitFor(float seconds)
        {
            for (float timer = 0f; timer < seconds; timer += Time.deltaTime)
            {
                yield return null;
            }
        }
    }
}
