/*
 * Reads player input through the generated PlayerInput actions and turns it into calls on the
 * MovementController, plus animation triggers and feedback effects. Update feeds the horizontal
 * stick value to Move each frame during play. The jump callback chooses between a ground jump, a
 * ground pound and a wall jump from the grounded state and the stick direction. A static Instance,
 * set in Awake, lets other scripts reach the player; the input asset is created in OnEnable and
 * the movement reference in Start, so both exist before the first Update.
 */
using UnityEngine;
using UnityEngine.InputSystem;
using DG.Tweening;
using MoreMountains.Feedbacks;

[RequireComponent(typeof(MovementController))]
public class PlayerControl : MonoBehaviour, PlayerInput.IPlayerActions
{
    // The singleton instance
    private static PlayerControl instance;

    // Feedbacks
    [SerializeField] private MMFeedbacks m_JumpFeedback;
    [SerializeField] private MMFeedbacks m_WallJumpFeedback;
    [SerializeField] private MMFeedbacks m_LandingFeedback;
    [SerializeField] private MMFeedbacks m_GroundPoundLandingFeedback;

    // Reference to controls and movement
	private PlayerInput m_ControlInput;
    private MovementController m_Controller;

    // Access to player inputs
    public static PlayerControl Instance { get { return instance; } }
    public PlayerInput ControlInput { get { return m_ControlInput; } }
    public bool GroundPounding { get { return m_Controller.WasGroundPound(); } }

    /// <summary>
    /// A new PlayerInput is built on every enable, and this component registers as its Player
    /// callback target; both the asset and its Player map are enabled.
    /// </summary>
    private void OnEnable()
    {
        m_ControlInput = new PlayerInput();
        m_ControlInput.Player.SetCallbacks(this);
        m_ControlInput.Enable();
        m_ControlInput.Player.Enable();
    }

    private void OnDisable()
    {
        // The instance made by OnEnable stops here, so a disabled player no longer reacts.
        m_ControlInput.Disable();
    }

    private void Awake()
    {
        instance = this;
    }

    private void Start()
    {
        m_Controller = GetComponent<MovementController>();
    }

    private void Update()
    {
        // Movement is only forwarded in the InPlay state, so any other game state ignores the
        // stick.
        if (GameManager.Instance.GetGameState() == GameState.InPlay)
        {
            var xValue = m_ControlInput.Player.Move.ReadValue<Vector2>();
            m_Controller.Move(xValue.x);
        }
    }
    /// <summary>
    /// Returns the size of the horizontal stick input, which the animation controller uses as
    /// Speed, whatever the body's actual speed.
    /// </summary>
    public float GetVelocity()
    {
        var xValue = m_ControlInput.Player.Move.ReadValue<Vector2>();
        return Mathf.Abs(xValue.x);
    }

	// Various player input
	public void OnMove(InputAction.CallbackContext context)
	{
    }

    /// <summary>
    /// A ground-pound landing adds a gamepad rumble and its own feedback on top of the ordinary
    /// landing feedback, which plays in both cases. The rumble only runs when the ground-pound
    /// feedback is assigned and a gamepad is connected.
    /// </summary>
    public void PlayLanding()
    {
        if (m_Controller.WasGroundPound())
        {
            if (m_GroundPoundLandingFeedback != null)
            {
                var gamepad = Gamepad.current;
                if (gamepad != null)
                {
                    // DOTween drives x from 1 to 0 over 0.2 seconds with an InExpo ease, so the
                    // motors start at 0.8 and 0.4 and fade to 0.
                    DOVirtual.Float(1, 0, .2f, x =>
                    {
                        gamepad.SetMotorSpeeds(0.8f * x, 0.4f * x);
                    })
                    .SetEase(Ease.InExpo);
                }
                m_GroundPoundLandingFeedback.PlayFeedbacks(transform.position);
            }
        }
        if (m_LandingFeedback != null)
        {
            m_LandingFeedback.PlayFeedbacks(transform.position);
        }
    }
    public void OnJump(InputAction.CallbackContext context)
    {
        if (GameManager.Instance.GetGameState() == GameState.InPlay)
        {
            // Started fires on press and Canceled on release, so pressing jumps and releasing
            // calls StopJump.
            if (context.phase == InputActionPhase.Started)
            {
                if (m_Controller.OnGround)
                {
                    m_Controller.Jump();
                    GetComponent<PlayerAnimationController>().TriggerJump();
                    if (m_JumpFeedback)
                    {
                        m_JumpFeedback.PlayFeedbacks(transform.position);
                    }
                }
                else
                {
                    var controls = m_ControlInput.Player;
                    var moveInput = controls.Move.ReadValue<Vector2>();
                    // Holding the stick down past -0.8 while airborne turns the jump press into a
                    // ground pound and skips the wall-jump check.
                    if (moveInput.y < -0.8f && !m_Controller.OnGround)
                    {
                        m_Controller.GroundPound();
                        return;
                    }
                    // Wall direction uses the current horizontal movement value, or the stick when
                    // that is zero; with both zero, no wall jump is tried.
                    float xInput = m_Controller.HorizontalVelocity;
                    if (Mathf.Approximately(xInput, 0))
                    {
                        xInput = controls.Move.ReadValue<Vector2>().x;
                    }
                    if (!Mathf.Approximately(xInput, 0))
                    {
                        if (m_Controller.WallJump(xInput > 0 ? Vector2.right : Vector2.left))
                        {
                            GetComponent<PlayerAnimationController>().TriggerWallJump();
                            if (m_WallJumpFeedback)
                            {
                                // The wall-jump effect is tilted 20 degrees toward the wall side,
                                // for example -20 when pushing left.
                                m_WallJumpFeedback.transform.eulerAngles = new Vector3(0, 0, 20*(xInput > 0 ? 1 : -1));
                                m_WallJumpFeedback.PlayFeedbacks(transform.position);
                            }
                        }
                    }
                }
            }
            else if (context.phase == InputActionPhase.Canceled)
            {
                m_Controller.StopJump();
            }
        }
    }
	public void OnPause(InputAction.CallbackContext context)
    {
        if (context.phase == InputActionPhase.Started)
        {
            // UIManager decides whether this press pauses or resumes.
            UIManager.Instance.PressPause();
        }
    }
}
