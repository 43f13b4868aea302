using UnityEngine.InputSystem;

/// <summary>
/// The project's input actions: one "Player" map with Move (arrows and WASD as a 2D vector), Jump
/// (space) and Pause (escape).
/// </summary>
public class PlayerInput
{
    private readonly InputActionMap m_Player;
    private readonly InputAction m_Player_Move;
    private readonly InputAction m_Player_Jump;
    private readonly InputAction m_Player_Pause;
    private IPlayerActions m_PlayerActionsCallbackInterface;

    public PlayerInput()
    {
        m_Player = new InputActionMap("Player");
        m_Player_Move = m_Player.AddAction("Move", InputActionType.Value);
        m_Player_Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/upArrow")
            .With("Down", "<Keyboard>/downArrow")
            .With("Left", "<Keyboard>/leftArrow")
            .With("Right", "<Keyboard>/rightArrow");
        m_Player_Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        m_Player_Jump = m_Player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        m_Player_Pause = m_Player.AddAction("Pause", InputActionType.Button, "<Keyboard>/escape");
    }

    public void Enable()
    {
        m_Player.Enable();
    }

    public void Disable()
    {
        m_Player.Disable();
    }

    public PlayerActions Player => new PlayerActions(this);

    public struct PlayerActions
    {
        private readonly PlayerInput m_Wrapper;

        public PlayerActions(PlayerInput wrapper)
        {
            m_Wrapper = wrapper;
        }

        public InputAction Move => m_Wrapper.m_Player_Move;
        public InputAction Jump => m_Wrapper.m_Player_Jump;
        public InputAction Pause => m_Wrapper.m_Player_Pause;

        public void Enable()
        {
            m_Wrapper.m_Player.Enable();
        }

        /// <summary>
        /// Routes the started, performed and canceled callbacks of each action to the given
        /// interface, replacing any earlier one.
        /// </summary>
        public void SetCallbacks(IPlayerActions instance)
        {
            IPlayerActions previous = m_Wrapper.m_PlayerActionsCallbackInterface;
            if (previous != null)
            {
                Move.started -= previous.OnMove;
                Move.performed -= previous.OnMove;
                Move.canceled -= previous.OnMove;
                Jump.started -= previous.OnJump;
                Jump.performed -= previous.OnJump;
                Jump.canceled -= previous.OnJump;
                Pause.started -= previous.OnPause;
                Pause.performed -= previous.OnPause;
                Pause.canceled -= previous.OnPause;
            }
            m_Wrapper.m_PlayerActionsCallbackInterface = instance;
            if (instance != null)
            {
                Move.started += instance.OnMove;
                Move.performed += instance.OnMove;
                Move.canceled += instance.OnMove;
                Jump.started += instance.OnJump;
                Jump.performed += instance.OnJump;
                Jump.canceled += instance.OnJump;
                Pause.started += instance.OnPause;
                Pause.performed += instance.OnPause;
                Pause.canceled += instance.OnPause;
            }
        }
    }

    public interface IPlayerActions
    {
        void OnMove(InputAction.CallbackContext context);
        void OnJump(InputAction.CallbackContext context);
        void OnPause(InputAction.CallbackContext context);
    }
}
