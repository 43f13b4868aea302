// Stand-in for Unity's Input System: a keyboard whose state the host queues, actions bound to
// its keys (buttons and 2D-vector composites) firing started/performed/canceled, and gamepads
// that keep their last motor speeds and light-bar colour.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.InputSystem
{
    public enum Key { Space, Escape, LeftArrow, RightArrow, UpArrow, DownArrow, A, D, W, S, Q }

    public enum InputActionType { Value, Button }

    public enum InputActionPhase { Disabled, Waiting, Started, Performed, Canceled }

    public class InputDevice { }

    public struct KeyboardState
    {
        internal readonly Key[] m_Keys;
        public KeyboardState(params Key[] buttons) => m_Keys = buttons;
    }

    public class Keyboard : InputDevice
    {
        private HashSet<Key> m_Pressed = new HashSet<Key>();
        private HashSet<Key> m_WentDown = new HashSet<Key>();

        public static Keyboard current { get; internal set; } = new Keyboard();

        internal bool IsPressed(Key key) => m_Pressed.Contains(key);
        internal bool WentDown(Key key) => m_WentDown.Contains(key);

        internal void Apply(KeyboardState state)
        {
            var pressed = new HashSet<Key>(state.m_Keys ?? new Key[0]);
            m_WentDown.UnionWith(pressed.Except(m_Pressed));
            m_Pressed = pressed;
        }

        internal void NewFrame() => m_WentDown = new HashSet<Key>();
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; }
        public Vector2 motorSpeeds { get; private set; }

        public void SetMotorSpeeds(float lowFrequency, float highFrequency) => motorSpeeds = new Vector2(lowFrequency, highFrequency);
    }

    public static class InputSystem
    {
        private static readonly List<KeyboardState> s_Queue = new List<KeyboardState>();
        internal static readonly List<InputAction> s_Enabled = new List<InputAction>();

        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            if (device is Gamepad gamepad)
            {
                Gamepad.current = gamepad;
            }
            return device;
        }

        /// <summary>The device's new state, delivered at the start of the next frame.</summary>
        public static void QueueStateEvent(InputDevice device, KeyboardState state) => s_Queue.Add(state);

        internal static void Update()
        {
            Keyboard.current.NewFrame();
            foreach (KeyboardState state in s_Queue.ToList())
            {
                // The device passed to QueueStateEvent is not kept: every queued state goes to
                // Keyboard.current, and each one refreshes the enabled actions in turn.
                Keyboard.current.Apply(state);
                foreach (InputAction action in s_Enabled.ToList())
                {
                    action.Refresh();
                }
            }
            s_Queue.Clear();
        }

        internal static void Reset()
        {
            s_Queue.Clear();
            s_Enabled.Clear();
            Keyboard.current = new Keyboard();
            Gamepad.current = null;
        }
    }

    public class InputAction
    {
        private readonly List<Key> m_Keys = new List<Key>();
        private readonly List<Dictionary<string, Key>> m_Composites = new List<Dictionary<string, Key>>();
        private readonly InputActionType m_Type;
        private Vector2 m_Value;
        private bool m_Enabled;

        public struct CallbackContext
        {
            public InputAction action { get; internal set; }
            public InputActionPhase phase { get; internal set; }
            public T ReadValue<T>() where T : struct => action.ReadValue<T>();
        }

        public class CompositeSyntax
        {
            private readonly Dictionary<string, Key> m_Parts;
            internal CompositeSyntax(Dictionary<string, Key> parts) => m_Parts = parts;

            public CompositeSyntax With(string name, string binding)
            {
                if (TryParse(binding, out Key key))
                {
                    m_Parts[name.ToLowerInvariant()] = key;
                }
                return this;
            }
        }

        public InputAction(string name = null, InputActionType type = InputActionType.Value, string binding = null)
        {
            m_Type = type;
            if (binding != null)
            {
                AddBinding(binding);
            }
        }

        public event Action<CallbackContext> started;
        public event Action<CallbackContext> performed;
        public event Action<CallbackContext> canceled;

        /// <summary>Binds a keyboard key ("&lt;Keyboard&gt;/space"); other devices' paths are kept out.</summary>
        public void AddBinding(string path)
        {
            if (TryParse(path, out Key key))
            {
                m_Keys.Add(key);
            }
        }

        public CompositeSyntax AddCompositeBinding(string composite)
        {
            // The composite's name is ignored: every composite is read as a 2D vector from its up,
            // down, left and right parts.
            var parts = new Dictionary<string, Key>();
            m_Composites.Add(parts);
            return new CompositeSyntax(parts);
        }

        private static bool TryParse(string path, out Key key)
        {
            key = default;
            return path.StartsWith("<Keyboard>/") && Enum.TryParse(path.Substring("<Keyboard>/".Length), true, out key);
        }

        public void Enable()
        {
            if (!m_Enabled)
            {
                // Enabling reads no keys, so a key already held counts only once a later state is
                // queued; the Input System checks a Value action's current state right after it is
                // enabled.
                m_Enabled = true;
                InputSystem.s_Enabled.Add(this);
            }
        }

        /// <summary>Stops the action: it no longer reads the keyboard or fires.</summary>
        public void Disable()
        {
            // A held action gets no canceled callback here, while the Input System cancels an
            // action in progress when it is disabled.
            m_Enabled = false;
            m_Value = Vector2.zero;
            InputSystem.s_Enabled.Remove(this);
        }

        /// <summary>
        /// Any T other than Vector2 gets the magnitude, so a 2D composite read as float gives 1
        /// here, where the Input System throws for a value type that does not match.
        /// </summary>
        public T ReadValue<T>() where T : struct =>
            typeof(T) == typeof(Vector2) ? (T)(object)m_Value : (T)(object)m_Value.magnitude;

        /// <summary>2D composites give the normalized direction of their held keys; the strongest binding wins.</summary>
        private Vector2 Evaluate()
        {
            Keyboard k = Keyboard.current;
            Vector2 best = m_Keys.Any(k.IsPressed) ? new Vector2(1, 0) : Vector2.zero;
            foreach (var parts in m_Composites)
            {
                float Part(string name) => parts.TryGetValue(name, out Key key) && k.IsPressed(key) ? 1f : 0f;
                var v = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
                if (v.magnitude > 0f)
                {
                    v /= v.magnitude;
                }
                if (v.magnitude > best.magnitude)
                {
                    best = v;
                }
            }
            return best;
        }

        internal void Refresh()
        {
            Vector2 value = Evaluate();
            if (value == m_Value)
            {
                return;
            }
            bool wasActuated = m_Value.magnitude > 0f;
            m_Value = value;
            if (!wasActuated)
            {
                Fire(started, InputActionPhase.Started);
                Fire(performed, InputActionPhase.Performed);
            }
            else if (value.magnitude > 0f)
            {
                if (m_Type != InputActionType.Button)
                {
                    Fire(performed, InputActionPhase.Performed);
                }
            }
            else
            {
                Fire(canceled, InputActionPhase.Canceled);
            }
        }

        private void Fire(Action<CallbackContext> callback, InputActionPhase newPhase)
        {
            try
            {
                callback?.Invoke(new CallbackContext { action = this, phase = newPhase });
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
        }
    }

    public class InputActionMap
    {
        private readonly List<InputAction> m_Actions = new List<InputAction>();

        public InputActionMap(string name = null) { }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value, string binding = null)
        {
            var action = new InputAction(name, type, binding);
            m_Actions.Add(action);
            return action;
        }

        public void Enable() => m_Actions.ForEach(a => a.Enable());

        public void Disable() => m_Actions.ForEach(a => a.Disable());
    }
}

namespace UnityEngine.InputSystem.DualShock
{
    public class DualShockGamepad : Gamepad
    {
        public Color lightBarColor { get; private set; }

        public void SetLightBarColor(Color color) => lightBarColor = color;
    }
}
