/*
 * Moves a circle-collider character for input calls made by another script, covering walk, delayed
 * run, jump, short jump, wall jump and ground pound. Move and the jump methods write the velocity
 * fields. Update then rebuilds the rigidbody velocity each frame from the stored horizontal speed,
 * plus a decaying push from wall jumps. Update also runs the ground check, which has a 0.2 second
 * grace period after leaving the ground. Several states are set and cleared through named Invoke
 * calls, so each one is cancelled by name where a later event overrides it.
 */
using System.Linq;
using UnityEngine;

/// <summary>
/// Base Movement we need for the PlayerController. Response to Input from another script.
/// </summary>
[RequireComponent(typeof(Rigidbody2D))]
[RequireComponent(typeof(Collider2D))]

public class MovementController : MonoBehaviour
{
    [SerializeField] private float m_WalkSpeed = 3f;
    [SerializeField] private float m_TimeToReachFullWalkSpeed = 0.3f;
    [SerializeField] private float m_RunSpeed = 5f;
    [SerializeField] private float m_TimeToSwitchToRun = 0.5f;
    [SerializeField] private float m_TimeToStopWalk = 0.1f;
    [SerializeField] private float m_TimeToStopRun = 0.3f;
    [SerializeField] private float m_AirControl = 1.2f;
    private Rigidbody2D m_Rigidbody;
    private CircleCollider2D m_Collider;
    // On Ground verification
    private bool m_OnGround;

    // Jump process
    [SerializeField] private float m_JumpForce = 8f;
    /// <summary>
    /// Gravity scale saved at Start and restored when a ground pound ends.
    /// </summary>
    private float m_InitGravityScale;
    private bool m_IsGroundPounding;
    [SerializeField] private float m_MinJumpForce = 5f;
    [SerializeField] private Vector2 m_WallJumpForce = new Vector2(2.5f, 5f);
    [SerializeField] private float m_WallJumpTime = 0.2f;
    /// <summary>
    /// Push added on top of velocity after a wall jump. It decays toward zero over about
    /// m_WallJumpTime.
    /// </summary>
    private Vector2 m_ExternalForce = Vector2.zero;

    // Ground pound process
    private bool m_WasGroundPound;
    [SerializeField] private float m_GroundPoundGravity = 2f;

    // Running process
    private bool m_IsRunning;
    /// <summary>
    /// Set while input is inside the dead zone. IsRunning reports false during this time, even
    /// while m_IsRunning is still set.
    /// </summary>
    private bool m_IsStopping;
    // Control variables
    private float m_HorizontalVelocity;

    public bool IsGroundPounding { get { return m_IsGroundPounding; } }

    public bool OnGround { get { return m_OnGround; } }

    public bool IsRunning { get { return m_IsRunning && !m_IsStopping; } }

    public float HorizontalVelocity { get { return m_HorizontalVelocity; } }
    void Start()
    {
        m_Rigidbody = GetComponent<Rigidbody2D>();
        m_Collider = GetComponent<CircleCollider2D>();
        m_InitGravityScale = m_Rigidbody.gravityScale;
    }

    void Update()
    {
        // Lerp factor deltaTime/0.2. At 60 frames per second about 8% of the push is removed each
        // frame.
        m_ExternalForce = Vector2.Lerp(m_ExternalForce, Vector2.zero, Time.deltaTime / m_WallJumpTime);
        Vector2 velocity = m_Rigidbody.velocity;
        // Horizontal speed always comes from m_HorizontalVelocity. Physics keeps only the vertical
        // part.
        velocity.x = m_HorizontalVelocity;
        m_Rigidbody.velocity = velocity + m_ExternalForce;


        // The ground check runs only when the character is not rising at 0.5 or more, so a fresh
        // jump is not caught as grounded.
        if (velocity.y < 0.5f)
        {
            // Thin box of collider-radius width just under the collider bottom, cast 0.1 down
            // against the Ground layer.
            if (Physics2D.BoxCast((Vector2)transform.position + Vector2.down * m_Collider.radius, new Vector2(m_Collider.radius,0.1f) , 0, Vector2.down, 0.1f, LayerMask.GetMask("Ground")).collider != null)
            {
                m_OnGround = true;
                if (m_IsGroundPounding)
                {
                    StopGroundPound();
                    // m_WasGroundPound stays true for 0.2 seconds after landing, so other scripts
                    // can still read a landed pound.
                    Invoke("DisableGroundPound", 0.2f);
                }
                // Landing again cancels any pending loss of ground.
                CancelInvoke("DisableOnGround");
                return;
            }
        }
        if (m_OnGround)
        {
            // Grace time before m_OnGround turns false. Each airborne frame queues another call,
            // and the first to fire clears the flag and cancels the rest.
            Invoke("DisableOnGround", 0.2f);
        }
    }

    private void DisableOnGround()
    {
        m_OnGround = false;
        CancelInvoke("DisableOnGround");
    }

    private void DisableGroundPound()
    {
        m_WasGroundPound = false;
        CancelInvoke("DisableGroundPound");
    }

    public void Move(float X)
    {
        // Input is ignored during a ground pound, and horizontal speed stays at zero.
        if (m_IsGroundPounding)
        {
            return;
        }

        // Inputs with magnitude 0.1 or less count as no input. Speed eases toward zero with factor
        // deltaTime/0.3 when running or deltaTime/0.1 when walking.
        if (Mathf.Abs(X) <= 0.1f)
        {
            m_IsStopping = true;
            CancelInvoke("EnableRun");
            if (m_IsRunning)
            {
                m_HorizontalVelocity = Mathf.Lerp(m_HorizontalVelocity, 0, Time.deltaTime / m_TimeToStopRun);
            }
            else
            {
                m_HorizontalVelocity = Mathf.Lerp(m_HorizontalVelocity, 0, Time.deltaTime / m_TimeToStopWalk);
            }
        }
        else
        {
            if (m_IsStopping)
            {
                m_IsRunning = false;
                m_IsStopping = false;
            }
            // Accelerates while below walk speed or when input reverses direction. With X=1 at 60
            // frames per second, each frame adds 3*(0.0167/0.3) ≈ 0.17, reaching walk speed 3 in
            // about 0.3 seconds. In the air the step is multiplied by m_AirControl.
            if (Mathf.Abs(m_HorizontalVelocity) < Mathf.Abs(X * m_WalkSpeed) || Mathf.Sign(m_HorizontalVelocity) != Mathf.Sign(X))
            {
                m_IsRunning = false;
                CancelInvoke("EnableRun");
                m_HorizontalVelocity += X * m_WalkSpeed * (Time.deltaTime / m_TimeToReachFullWalkSpeed) * (m_OnGround ? 1f : m_AirControl);
                // Clamps to exactly X times walk speed so acceleration never overshoots.
                if ((Mathf.Sign(X) > 0f && m_HorizontalVelocity >= X * m_WalkSpeed) || (Mathf.Sign(X) < 0f && m_HorizontalVelocity <= X * m_WalkSpeed))
                {
                    m_HorizontalVelocity = X * m_WalkSpeed;
                }
            }
            else
            {
                // At walk speed the run starts after m_TimeToSwitchToRun seconds. From then on
                // speed is X times m_RunSpeed, which stays in this branch because it is above walk
                // speed.
                if (!m_IsRunning)
                {
                    m_HorizontalVelocity = X * m_WalkSpeed;
                    Invoke("EnableRun", m_TimeToSwitchToRun);
                }
                else
                {
                    m_HorizontalVelocity = X * m_RunSpeed;
                }
            }
        }
    }

    private void EnableRun()
    {
        m_IsRunning = true;
    }
    public void Jump()
    {
        // Clears ground state at once, so the grace period does not treat the character as still
        // grounded.
        m_OnGround = false;
        Vector2 velocity = m_Rigidbody.velocity;
        velocity.y = m_JumpForce;
        m_Rigidbody.velocity = velocity;
    }

    public void GroundPound()
    {
        m_WasGroundPound = true;
        m_IsGroundPounding = true;
        // Heavier gravity for the fall. StopGroundPound restores it, and the ground check calls it
        // on landing.
        m_Rigidbody.gravityScale = m_GroundPoundGravity;
        m_HorizontalVelocity = 0;
    }

    public bool WasGroundPound()
    {
        return m_WasGroundPound;
    }

    public void StopGroundPound()
    {
        m_IsGroundPounding = false;
        m_Rigidbody.gravityScale = m_InitGravityScale;
    }

    public bool OnWall(Vector2 direction)
    {
        // Thin vertical box at the collider edge facing the direction, cast 0.1 further that way
        // against the Ground layer.
        RaycastHit2D wall = Physics2D.BoxCast((Vector2)transform.position + direction * m_Collider.radius, new Vector2(0.1f, m_Collider.radius), 0f, (direction), 0.1f, LayerMask.GetMask("Ground"));
        if (wall.collider != null)
        {
            return true;
        }
        return false;
    }

    public bool WallJump(Vector2 direction)
    {
        if (OnWall(direction))
        {
            Vector2 velocity = m_Rigidbody.velocity;
            velocity.y = m_JumpForce;
            velocity.x = -direction.x;
            m_Rigidbody.velocity = velocity;
            // The push is -direction scaled component-wise. For direction (1,0) it is (-2.5,0), so
            // the vertical part of m_WallJumpForce has no effect on a sideways wall.
            m_ExternalForce = -direction * m_WallJumpForce;
            return true;
        }
        return false;
    }

    /// <summary>
    /// Lowers upward speed above m_MinJumpForce to that value, giving a lower jump when called
    /// while still rising fast.
    /// </summary>
    public void StopJump()
    {
        Vector2 velocity = m_Rigidbody.velocity;
        if (velocity.y > m_MinJumpForce)
        {
            velocity.y = m_MinJumpForce;
            m_Rigidbody.velocity = velocity;
        }
    }
}
