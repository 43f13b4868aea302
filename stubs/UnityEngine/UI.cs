// Stand-in for UnityEngine.Events, Unity UI (Button, Slider, Image), the EventSystem and the
// AudioMixer: they keep their state and call their listeners.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    /// <summary>
    /// Listeners are kept in lists and called in the order they were added. Button calls onClick on
    /// submit, Slider clamps values and reports changes, and AudioMixer and Image keep their
    /// settings in fields.
    /// </summary>
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) => m_Listeners.Add(call);
        public void Invoke() => m_Listeners.ToList().ForEach(l => l());
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) => m_Listeners.Add(call);
        public void Invoke(T0 arg0) => m_Listeners.ForEach(l => l(arg0));
    }
}

namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class EventSystem : MonoBehaviour
    {
        public static EventSystem current { get; private set; }
        public GameObject currentSelectedGameObject { get; private set; }

        private void OnEnable() => current = this;

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;

        /// <summary>A submit or click: ignored while the button is disabled, inactive or not interactable.</summary>
        public void OnSubmit(BaseEventData eventData)
        {
            if (isActiveAndEnabled && interactable)
            {
                onClick.Invoke();
            }
        }
    }

    public class Slider : MonoBehaviour
    {
        public float minValue;
        public float maxValue = 1f;
        public UnityEvent<float> onValueChanged = new UnityEvent<float>();
        [SerializeField] private float m_Value;

        /// <summary>Clamped to the range; listeners hear of each change.</summary>
        public float value
        {
            get => m_Value;
            set
            {
                float clamped = Mathf.Clamp(value, minValue, maxValue);
                if (clamped != m_Value)
                {
                    m_Value = clamped;
                    onValueChanged.Invoke(clamped);
                }
            }
        }
    }

    public class Image : MonoBehaviour
    {
        private static Material s_Default;
        [SerializeField] private Material m_Material;

        public Material material
        {
            get => m_Material ?? (s_Default ??= new Material(Shader.Find("UI/Default")));
            set => m_Material = value;
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        private readonly Dictionary<string, float> m_Parameters = new Dictionary<string, float>();

        public bool SetFloat(string name, float value)
        {
            // Any name is accepted and true is returned, unlike Unity, which returns false for a
            // parameter the mixer does not expose.
            m_Parameters[name] = value;
            return true;
        }

        /// <summary>False, with 0, for a parameter never set.</summary>
        public bool GetFloat(string name, out float value) => m_Parameters.TryGetValue(name, out value);
    }
}
