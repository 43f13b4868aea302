// Stand-in for Cinemachine: a virtual camera with a lens and a Follow target; after LateUpdate
// each frame it moves to its target's x/y and the main camera takes its place, rotation and size
// (the brain's part).
using System;
using System.Linq;
using UnityEngine;

namespace Cinemachine
{
    [Serializable]
    public struct LensSettings
    {
        public float OrthographicSize;
    }

    public class CinemachineVirtualCamera : MonoBehaviour
    {
        public LensSettings m_Lens = new LensSettings { OrthographicSize = 5f };
        public Transform Follow;

        internal static void UpdateBrain()
        {
            Camera main = Camera.main;
            foreach (CinemachineVirtualCamera vcam in Engine.Components.OfType<CinemachineVirtualCamera>().Where(v => v.isActiveAndEnabled).ToList())
            {
                if (vcam.Follow != null)
                {
                    Vector3 target = vcam.Follow.position;
                    vcam.transform.position = new Vector3(target.x, target.y, vcam.transform.position.z);
                }
                if (main != null)
                {
                    main.transform.position = vcam.transform.position;
                    main.transform.rotation = vcam.transform.rotation;
                    main.orthographicSize = vcam.m_Lens.OrthographicSize;
                }
            }
        }
    }
}
