/*
 * Deactivates its own GameObject whenever OnAnimationEnd is called.
 */
using UnityEngine;

namespace MoreMountains.Feedbacks
{
    public class DemoGhost : MonoBehaviour
    {
        public virtual void OnAnimationEnd()
        {
            gameObject.SetActive(false);
        }
    }
}
