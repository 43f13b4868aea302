/*
 * Sets the Rigidbody2D velocity each physics step from the Horizontal and Vertical axes,
 * multiplied by speed and the fixed time step.
 */
using UnityEngine;

namespace AllIn1SpriteShader
{


    public class All1DemoUrpCamMove : MonoBehaviour
    {
        [SerializeField] private float speed = 5;
        Rigidbody2D rb;
        Vector2 input = Vector3.zero;
        private void Start()
        {
            rb = GetComponent<Rigidbody2D>();
        }

        void FixedUpdate()
        {
            input.x = Input.GetAxis("Horizontal");
            input.y = Input.GetAxis("Vertical");
            rb.velocity=input*speed*Time.fixedDeltaTime;
        }
    }
}
