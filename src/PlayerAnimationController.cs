/*
 * Drives the player's Animator and two particle effects each frame from three sources: the
 * rigidbody velocity, the MovementController's ground, wall and ground-pound state, and the move
 * input read through PlayerControl. Update pushes those values into animator parameters and starts
 * or stops the wall-slide and ground-pound effects. PlayerControl calls TriggerJump and
 * TriggerWallJump when a jump actually happens. All references are looked up once in Start, so
 * Update relies on Start having run.
 */
using UnityEngine;

[RequireComponent(typeof(PlayerControl), typeof(Animator))]
public class PlayerAnimationController : MonoBehaviour
{
    // Internal variables
    private Rigidbody2D m_Rigidbody;
    private Animator m_Animator;
    private SpriteRenderer m_Renderer;
    private PlayerControl m_Control;
    private MovementController m_MoveControl;
    private Vector2 oldVelocity = Vector2.zero;
    private bool wasGrounded = true;

    // Feedback objects
    [SerializeField] private ParticleSystem m_WallSlideFX;
    [SerializeField] private ParticleSystem m_GroundPoundFX;

    // Start is called before the first frame update
    private void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody2D>();
        m_Animator = GetComponent<Animator>();
        m_Renderer = GetComponentInChildren<SpriteRenderer>();
        m_Control = GetComponent<PlayerControl>();
        m_MoveControl = GetComponent<MovementController>();
    }

    // Update is called once per frame
    private void Update()
    {
        // The small negative threshold keeps near-zero vertical speed from switching the Falling
        // flag on and off.
        if (!m_MoveControl.OnGround && m_Rigidbody.velocity.y < -0.1f)
        {
            m_Animator.SetBool("Falling", true);
        }
        else
        {
            m_Animator.SetBool("Falling", false);
        }

        oldVelocity = m_Rigidbody.velocity;
        wasGrounded = m_MoveControl.OnGround;

        float xVel = Mathf.Abs(m_Rigidbody.velocity.x);
        // Speed is the absolute horizontal stick value from PlayerControl, not the rigidbody
        // speed, so the run animation follows input.
        m_Animator.SetFloat("Speed", m_Control.GetVelocity());
        // Facing only changes while moving faster than 0.1 horizontally, so the sprite keeps its
        // last direction when the player stops.
        if (xVel > 0.1f)
        {
            m_Renderer.flipX = m_Rigidbody.velocity.x < 0;
            // States tagged reverseflip on layer 0 invert the facing computed from velocity.
            if (m_Animator.GetCurrentAnimatorStateInfo(0).IsTag("reverseflip"))
            {
                m_Renderer.flipX = !m_Renderer.flipX;
            }
        }

        m_Animator.SetBool("OnGround", m_MoveControl.OnGround);
        m_Animator.SetBool("IsRunning", m_MoveControl.IsRunning);
        if (!m_MoveControl.OnGround)
        {
            // The wall check direction comes from the horizontal movement value, falling back to
            // the stick when that is zero; with both zero, onWall stays false.
            float xInput = m_MoveControl.HorizontalVelocity;
            if (Mathf.Approximately(xInput, 0))
            {
                xInput = m_Control.ControlInput.Player.Move.ReadValue<Vector2>().x;
            }
            var onWall = m_MoveControl.OnWall(xInput > 0 ? Vector2.right : Vector2.left) && !Mathf.Approximately(xInput, 0);
            m_Animator.SetBool("WallSlide", onWall);
            if (onWall && !m_WallSlideFX.isPlaying)
            {
                // The effect is placed 0.3 units toward the wall side before it starts.
                m_WallSlideFX.transform.localPosition = xInput > 0 ? new Vector3(0.3f, 0, 0) : new Vector3(-0.3f, 0, 0);
                m_WallSlideFX.Play();
            }
            else if (m_WallSlideFX.isPlaying && !onWall)
            {
                // Clear removes particles already emitted, so the trail vanishes at once instead
                // of fading out.
                m_WallSlideFX.Clear();
                m_WallSlideFX.Stop();
            }
            if (m_MoveControl.IsGroundPounding)
            {
                if (!m_GroundPoundFX.isPlaying)
                {
                    m_GroundPoundFX.Play();
                }
            }
        }
        else
        {
            // Once grounded, both effects are cut off together.
            if (m_WallSlideFX.isPlaying)
            {
                m_WallSlideFX.Clear();
                m_WallSlideFX.Stop();
            }

            if (m_GroundPoundFX.isPlaying)
            {
                m_GroundPoundFX.Clear();
                m_GroundPoundFX.Stop();
            }
        }
    }

    public void TriggerJump()
    {
        m_Animator.SetTrigger("Jump");
    }

    public void TriggerWallJump()
    {
        m_Animator.SetTrigger("WallJump");
    }
}
