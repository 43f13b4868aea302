/*
 * Each frame, also in edit mode, publishes Time.time divided by 20 to the global shader float
 * globalUnscaledTime.
 */
using UnityEngine;
using UnityEngine.Rendering;
using UnityEngine.Rendering.Universal;

namespace AllIn1SpriteShader
{
    [ExecuteInEditMode]
    public class SetGlobalTime : MonoBehaviour
    {
        int globalTime;
        private void Start()
        {
            globalTime = Shader.PropertyToID("globalUnscaledTime");
        }
        void Update()
        {
            Shader.SetGlobalFloat(globalTime, Time.time / 20);
        }
    }
}
