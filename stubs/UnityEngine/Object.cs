// Stand-in for Unity's object model (UnityEngine.Object, GameObject, Component, Behaviour,
// MonoBehaviour, Transform, RectTransform): destroyed objects compare equal to null, Destroy is
// deferred, Instantiate clones serialized fields, activation runs Awake/OnEnable, deactivation
// OnDisable, destruction OnDisable and OnDestroy.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    [AttributeUsage(AttributeTargets.Field)] public class SerializeField : Attribute { }
    [AttributeUsage(AttributeTargets.Field)] public class HeaderAttribute : Attribute { public HeaderAttribute(string header) { } }
    [AttributeUsage(AttributeTargets.Field)] public class TooltipAttribute : Attribute { public TooltipAttribute(string tooltip) { } }
    [AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
    /// <summary>
    /// This stub stores neither type, and AddComponent here adds only the type asked for, whereas
    /// Unity also adds the required components when a script that declares them is added.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute { public RequireComponent(Type a, Type b = null) { } }

    public class Object
    {
        [NonSerialized] internal bool m_Destroyed;
        [NonSerialized] private string m_Name;

        public virtual string name { get => m_Name; set => m_Name = value; }

        private static bool IsNull(Object o) => ReferenceEquals(o, null) || o.m_Destroyed;
        public static bool operator ==(Object a, Object b) => IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => base.GetHashCode();
        public override string ToString() => name;

        public static void Destroy(Object obj) => Engine.DestroyLater(obj, 0f, false);
        public static void Destroy(Object obj, float t) => Engine.DestroyLater(obj, t, true);

        public static T FindObjectOfType<T>() where T : Object =>
            Engine.Components.OfType<T>().FirstOrDefault(c => !c.m_Destroyed && (c as Component).gameObject.activeInHierarchy);

        public static T Instantiate<T>(T original) where T : Object => Engine.Instantiate(original, null);

        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Engine.Instantiate(original, t => { t.position = position; t.rotation = rotation; });
    }

    public class GameObject : Object
    {
        [NonSerialized] internal readonly List<Component> m_Components = new List<Component>();
        [NonSerialized] private bool m_ActiveSelf = true;
        [NonSerialized] private Transform m_Transform;

        public int layer;
        public string tag = "Untagged";

        public GameObject(string name) : this(name, typeof(Transform)) { }

        public GameObject(string name, params Type[] components)
        {
            this.name = name;
            Type transformType = components.Contains(typeof(RectTransform)) ? typeof(RectTransform) : typeof(Transform);
            m_Transform = (Transform)Activator.CreateInstance(transformType);
            Attach(m_Transform);
            Engine.Objects.Add(this);
            foreach (Type type in components.Where(t => t != transformType))
            {
                AddComponent(type);
            }
        }

        public Transform transform => m_Transform;
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)Activator.CreateInstance(type, true);
            Attach(component);
            if (!Engine.Loading && activeInHierarchy)
            {
                Engine.Wake(component);
            }
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
            Engine.Components.Add(component);
        }

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault(c => !(c as Object).m_Destroyed);
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        public void SetActive(bool value)
        {
            if (value == m_ActiveSelf)
            {
                return;
            }
            var before = m_Transform.Hierarchy().Select(t => (t.gameObject, t.gameObject.activeInHierarchy)).ToList();
            m_ActiveSelf = value;
            foreach (var (go, was) in before)
            {
                if (was != go.activeInHierarchy && !Engine.Loading)
                {
                    Engine.ActivationChanged(go, go.activeInHierarchy);
                }
            }
        }

        public void SendMessage(string methodName)
        {
            var receivers = m_Components.OfType<MonoBehaviour>().Where(b => Engine.Call(b, methodName)).ToList();
            if (receivers.Count == 0)
            {
                Debug.LogError("SendMessage " + methodName + " has no receiver!");
            }
        }
    }

    public class Component : Object
    {
        [NonSerialized] internal GameObject m_GameObject;

        public GameObject gameObject => m_GameObject;
        public Transform transform => m_GameObject.transform;
        public string tag { get => m_GameObject.tag; set => m_GameObject.tag = value; }
        public override string name { get => m_GameObject.name; set => m_GameObject.name = value; }

        public T GetComponent<T>() => m_GameObject.GetComponent<T>();
        public T[] GetComponents<T>() => m_GameObject.GetComponents<T>();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>() =>
            transform.Hierarchy().Where(t => t == transform || t.gameObject.activeInHierarchy)
                .SelectMany(t => t.gameObject.GetComponents<T>()).ToArray();
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled != value)
                {
                    m_Enabled = value;
                    if (gameObject.activeInHierarchy && this is MonoBehaviour mb && mb.m_Awoken)
                    {
                        Engine.Call(mb, value ? "OnEnable" : "OnDisable");
                    }
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && !m_Destroyed && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        [NonSerialized] internal bool m_Awoken;
        [NonSerialized] internal bool m_Started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.StartCoroutine(this, routine);
        public void StopCoroutine(Coroutine routine) => Engine.StopCoroutines(c => c == routine);
        public void StopAllCoroutines() => Engine.StopCoroutines(c => c.m_Owner == this);
        public void Invoke(string methodName, float time) => Engine.Invoke(this, methodName, time);
        public void CancelInvoke(string methodName) => Engine.CancelInvoke(this, methodName);
    }

    public class Transform : Component
    {
        [NonSerialized] private Transform m_Parent;
        [NonSerialized] internal readonly List<Transform> m_Children = new List<Transform>();

        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;

        public Transform parent { get => m_Parent; set => SetParent(value); }
        public int childCount => m_Children.Count;
        public Transform GetChild(int index) => m_Children[index];

        public Vector3 position
        {
            // World position is the parent's position plus localPosition, ignoring the parent's
            // rotation and scale, while Unity rotates and scales localPosition by the parent
            // first; for example, localPosition (1,0,0) under a parent turned 90 degrees about z
            // lies at parent+(0,1,0) in Unity but at parent+(1,0,0) here.
            get => m_Parent == null ? localPosition : m_Parent.position + localPosition;
            set => localPosition = m_Parent == null ? value : value - m_Parent.position;
        }

        public Quaternion rotation
        {
            get => m_Parent == null ? localRotation : m_Parent.rotation * localRotation;
            set => localRotation = m_Parent == null ? value : Quaternion.Inverse(m_Parent.rotation) * value;
        }

        public Vector3 eulerAngles { get => rotation.eulerAngles; set => rotation = Quaternion.Euler(value); }

        public void SetParent(Transform newParent)
        {
            Vector3 worldPosition = position;
            Quaternion worldRotation = rotation;
            SetParentLocal(newParent);
            position = worldPosition;
            rotation = worldRotation;
        }

        internal void SetParentLocal(Transform newParent)
        {
            m_Parent?.m_Children.Remove(this);
            m_Parent = newParent;
            newParent?.m_Children.Add(this);
        }

        /// <summary>
        /// The offset is added straight to localPosition, while Unity's Translate by default moves
        /// along this transform's own rotated axes, so the two differ once the transform is
        /// rotated.
        /// </summary>
        public void Translate(float x, float y, float z) => localPosition += new Vector3(x, y, z);

        /// <summary>This transform and all below it, depth first.</summary>
        internal IEnumerable<Transform> Hierarchy() =>
            new[] { this }.Concat(m_Children.ToList().SelectMany(c => c.Hierarchy()));
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchorMin;
        public Vector2 anchorMax;

        public Vector2 anchoredPosition
        {
            // This stub treats anchoredPosition as localPosition's x and y, ignoring the anchors,
            // whereas Unity measures it from the anchor reference point.
            get => localPosition;
            set => localPosition = new Vector3(value.x, value.y, localPosition.z);
        }
    }

    /// <summary>Clones a hierarchy the way Unity instantiates: serialized fields copied, references inside remapped.</summary>
    internal static class Cloner
    {
        public static GameObject Clone(GameObject source, Dictionary<Object, Object> map)
        {
            var copy = new GameObject(source.name, source.transform.GetType()) { layer = source.layer, tag = source.tag };
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (Component component in source.m_Components.Where(c => !(c is Transform)))
            {
                var clone = (Component)Activator.CreateInstance(component.GetType(), true);
                copy.Attach(clone);
                map[component] = clone;
            }
            foreach (Transform child in source.transform.m_Children)
            {
                Clone(child.gameObject, map).transform.SetParentLocal(copy.transform);
            }
            return copy;
        }

        public static void CopyFields(Object from, Object to, Dictionary<Object, Object> map)
        {
            for (Type type = from.GetType(); type != typeof(Object); type = type.BaseType)
            {
                bool engineType = type.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    bool serialized = field.IsPublic || field.IsDefined(typeof(SerializeField)) || engineType;
                    if (serialized && !field.IsDefined(typeof(NonSerializedAttribute)))
                    {
                        field.SetValue(to, Map(field.GetValue(from), map));
                    }
                }
            }
        }

        private static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case Array array:
                    var newArray = (Array)array.Clone();
                    for (int i = 0; i < array.Length; i++)
                    {
                        newArray.SetValue(Map(array.GetValue(i), map), i);
                    }
                    return newArray;
                case IList list when value.GetType().IsGenericType:
                    var newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list)
                    {
                        newList.Add(Map(item, map));
                    }
                    return newList;
                // Other reference values, such as instances of plain serializable classes, end up
                // shared by the original and the copy here, whereas Unity's Instantiate gives the
                // copy its own instance of such data.
                default:
                    return value;
            }
        }
    }
}
