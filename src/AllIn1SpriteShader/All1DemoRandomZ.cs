/*
 * Moves the object along its local Z once at start, by a random amount within randomZRange.
 */
using UnityEngine;

namespace AllIn1SpriteShader
{


    public class All1DemoRandomZ : MonoBehaviour
    {
        [SerializeField] private Vector2 randomZRange = Vector3.zero;

        void Start()
        {
            transform.Translate(0, 0, Random.Range(randomZRange.x, randomZRange.y));
        }
    }
}
