// Stand-in for the Unity player loop: the host calls Engine.Step once a frame. It runs Start,
// fixed steps with physics, Update, coroutines, Invoke, tweens, LateUpdate, the Cinemachine brain,
// end-of-frame coroutines, then deferred destroys and scene loads. Time never comes from the clock.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public sealed class Coroutine
    {
        internal MonoBehaviour m_Owner;
        internal readonly Stack<IEnumerator> m_Stack = new Stack<IEnumerator>();
        internal object m_Wait;
        internal float m_ResumeAt;
        internal int m_Frame;
        internal bool m_Done;
    }

    /// <summary>The host's side of the stand-in engine: frames, project settings and resets.</summary>
    public static class Engine
    {
        internal static readonly List<GameObject> Objects = new List<GameObject>();
        internal static readonly List<Component> Components = new List<Component>();
        internal static bool Loading;

        private static readonly List<Coroutine> s_Coroutines = new List<Coroutine>();
        private static readonly List<(MonoBehaviour owner, string method, float time)> s_Invokes = new List<(MonoBehaviour, string, float)>();
        private static readonly List<(Object obj, float time)> s_Destroys = new List<(Object, float)>();
        private static readonly Dictionary<(Type, string), MethodInfo> s_Methods = new Dictionary<(Type, string), MethodInfo>();
        private static float s_FixedAccumulator;
        private static int s_Frame;

        /// <summary>Layer names of the project settings, by layer index.</summary>
        public static readonly string[] LayerNames = new string[32];

        /// <summary>Every live object, in creation order.</summary>
        public static IEnumerable<GameObject> AllObjects => Objects.Where(o => !o.m_Destroyed);

        /// <summary>Back to a fresh player: no objects, time at zero, input and physics settings cleared.</summary>
        public static void Reset()
        {
            foreach (GameObject go in Objects.ToList())
            {
                DestroyNow(go);
            }
            Objects.Clear();
            Components.Clear();
            s_Coroutines.Clear();
            s_Invokes.Clear();
            s_Destroys.Clear();
            s_FixedAccumulator = 0f;
            Time.Reset();
            // Seeds Random with 0, so each reset replays the same sequence; Unity picks a
            // different seed each launch.
            Random.InitState(0);
            Physics2D.Reset();
            InputSystem.InputSystem.Reset();
            DG.Tweening.DOTween.Clear();
            SceneManager.Reset();
            Shader.Reset();
        }

        /// <summary>Runs one frame of dt unscaled seconds.</summary>
        public static void Step(float dt = 1f / 60f)
        {
            s_Frame++;
            Time.Advance(dt);
            InputSystem.InputSystem.Update();
            foreach (MonoBehaviour mb in Live().Where(b => !b.m_Started).ToList())
            {
                mb.m_Started = true;
                Call(mb, "Start");
            }

            s_FixedAccumulator += Time.deltaTime;
            float frameDelta = Time.deltaTime;
            // The loop runs as many fixed steps as the accumulated time owes, with no cap; Unity
            // limits the catch-up per frame by Time.maximumDeltaTime.
            while (s_FixedAccumulator >= Time.fixedDeltaTime - 1e-6f)
            {
                s_FixedAccumulator -= Time.fixedDeltaTime;
                // Only deltaTime is swapped for the fixed step; Time.time keeps the frame's value,
                // whereas Unity reports the fixed-step time from within FixedUpdate.
                Time.deltaTime = Time.fixedDeltaTime;
                ForEach("FixedUpdate");
                Physics2D.Simulate(Time.fixedDeltaTime);
                Time.deltaTime = frameDelta;
            }

            ForEach("Update");
            RunCoroutines(false);
            foreach (var invoke in s_Invokes.Where(i => i.time <= Time.time).ToList())
            {
                if (s_Invokes.Remove(invoke) && invoke.owner.isActiveAndEnabled)
                {
                    // A method the behaviour lacks is skipped silently here; Unity logs an error
                    // that the invoked method couldn't be called.
                    Call(invoke.owner, invoke.method);
                }
            }
            DG.Tweening.DOTween.Update(Time.deltaTime);
            ForEach("LateUpdate");
            Cinemachine.CinemachineVirtualCamera.UpdateBrain();
            RunCoroutines(true);

            foreach (var destroy in s_Destroys.Where(d => d.time <= Time.time).ToList())
            {
                s_Destroys.Remove(destroy);
                DestroyNow(destroy.obj);
            }
            SceneManager.LoadPending();
        }

        private static IEnumerable<MonoBehaviour> Live() =>
            Components.OfType<MonoBehaviour>().Where(b => b.m_Awoken && b.isActiveAndEnabled);

        private static void ForEach(string method)
        {
            foreach (MonoBehaviour mb in Live().Where(b => b.m_Started).ToList())
            {
                if (mb.isActiveAndEnabled)
                {
                    Call(mb, method);
                }
            }
        }

        internal static MethodInfo Find(Type type, string method, int args)
        {
            if (!s_Methods.TryGetValue((type, method + args), out MethodInfo info))
            {
                for (Type t = type; t != null && info == null; t = t.BaseType)
                {
                    info = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == method && m.GetParameters().Length == args);
                }
                s_Methods[(type, method + args)] = info;
            }
            return info;
        }

        /// <summary>Calls a message method if the behaviour has it; exceptions are logged, not thrown.</summary>
        internal static bool Call(MonoBehaviour target, string method, params object[] args)
        {
            MethodInfo info = Find(target.GetType(), method, args.Length);
            if (info == null)
            {
                return false;
            }
            try
            {
                info.Invoke(target, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
            return true;
        }

        internal static void Wake(Component component)
        {
            if (!(component is MonoBehaviour mb) || mb.m_Destroyed)
            {
                return;
            }
            if (!mb.m_Awoken)
            {
                mb.m_Awoken = true;
                Call(mb, "Awake");
            }
            if (mb.enabled && mb.gameObject.activeInHierarchy)
            {
                Call(mb, "OnEnable");
            }
        }

        /// <summary>Wakes every active component in creation order, as after a scene was deserialized.</summary>
        internal static void WakeAll()
        {
            // Awake and OnEnable follow creation order here; Unity does not promise any order
            // between objects of a loaded scene.
            foreach (Component c in Components.ToList())
            {
                if (!c.m_Destroyed && c.gameObject.activeInHierarchy)
                {
                    Wake(c);
                }
            }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            foreach (MonoBehaviour mb in go.m_Components.OfType<MonoBehaviour>().ToList())
            {
                if (active)
                {
                    Wake(mb);
                }
                else
                {
                    if (mb.m_Awoken && mb.enabled)
                    {
                        Call(mb, "OnDisable");
                    }
                    Halt(mb);
                }
            }
        }

        /// <summary>Stops the behaviour's coroutines and pending invokes.</summary>
        private static void Halt(MonoBehaviour mb)
        {
            StopCoroutines(c => c.m_Owner == mb);
            s_Invokes.RemoveAll(i => i.owner == mb);
        }

        internal static T Instantiate<T>(T original, Action<Transform> place) where T : Object
        {
            GameObject source = original is Component c ? c.gameObject : (GameObject)(Object)original;
            var map = new Dictionary<Object, Object>();
            GameObject copy = Cloner.Clone(source, map);
            foreach (var pair in map.Where(p => p.Key is Component))
            {
                Cloner.CopyFields(pair.Key, pair.Value, map);
            }
            copy.name = source.name + "(Clone)";
            place?.Invoke(copy.transform);
            if (!Loading && copy.activeInHierarchy)
            {
                foreach (Transform t in copy.transform.Hierarchy().Where(t => t.gameObject.activeInHierarchy).ToList())
                {
                    ActivationChanged(t.gameObject, true);
                }
            }
            return (T)map[original];
        }

        internal static void DestroyLater(Object obj, float delay, bool timed)
        {
            if (obj != null)
            {
                s_Destroys.Add((obj, timed ? Time.time + delay : float.NegativeInfinity));
            }
        }

        internal static void DestroyNow(Object obj)
        {
            if (obj.m_Destroyed)
            {
                return;
            }
            if (obj is GameObject go)
            {
                foreach (Transform t in go.transform.Hierarchy().Reverse().ToList())
                {
                    foreach (Component c in t.gameObject.m_Components)
                    {
                        Kill(c);
                    }
                    t.gameObject.m_Destroyed = true;
                    Objects.Remove(t.gameObject);
                }
                go.transform.SetParentLocal(null);
            }
            else if (obj is Component component)
            {
                Kill(component);
                component.gameObject.m_Components.Remove(component);
            }
            else
            {
                obj.m_Destroyed = true;
            }
        }

        /// <summary>Destroys a component: a woken behaviour gets OnDisable (if it was enabled) and OnDestroy.</summary>
        private static void Kill(Component c)
        {
            if (c is MonoBehaviour mb)
            {
                if (mb.m_Awoken)
                {
                    if (mb.isActiveAndEnabled)
                    {
                        Call(mb, "OnDisable");
                    }
                    Call(mb, "OnDestroy");
                }
                Halt(mb);
            }
            c.m_Destroyed = true;
            Components.Remove(c);
        }

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var coroutine = new Coroutine { m_Owner = owner };
            coroutine.m_Stack.Push(routine);
            s_Coroutines.Add(coroutine);
            Advance(coroutine);
            return coroutine;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (Coroutine c in s_Coroutines.Where(c => match(c)).ToList())
            {
                c.m_Done = true;
                s_Coroutines.Remove(c);
            }
        }

        private static void Advance(Coroutine c)
        {
            try
            {
                while (c.m_Stack.Count > 0)
                {
                    IEnumerator top = c.m_Stack.Peek();
                    if (!top.MoveNext())
                    {
                        c.m_Stack.Pop();
                        continue;
                    }
                    if (top.Current is IEnumerator nested)
                    {
                        c.m_Stack.Push(nested);
                        continue;
                    }
                    c.m_Wait = top.Current;
                    c.m_Frame = s_Frame;
                    c.m_ResumeAt = c.m_Wait switch
                    {
                        WaitForSeconds w => Time.time + w.m_Seconds,
                        WaitForSecondsRealtime r => Time.unscaledTime + r.m_Seconds,
                        _ => 0f,
                    };
                    return;
                }
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            c.m_Done = true;
            s_Coroutines.Remove(c);
        }

        private static void RunCoroutines(bool endOfFrame)
        {
            foreach (Coroutine c in s_Coroutines.ToList())
            {
                if (c.m_Done || c.m_Owner.m_Destroyed)
                {
                    continue;
                }
                bool ready = c.m_Wait switch
                {
                    WaitForEndOfFrame => endOfFrame,
                    _ when endOfFrame || c.m_Frame == s_Frame => false,
                    WaitForSeconds => Time.time >= c.m_ResumeAt - 1e-5f,
                    WaitForSecondsRealtime => Time.unscaledTime >= c.m_ResumeAt - 1e-5f,
                    Coroutine other => other.m_Done,
                    AsyncOperation op => op.Poll(),
                    _ => true,
                };
                if (ready)
                {
                    Advance(c);
                }
            }
        }

        internal static void Invoke(MonoBehaviour owner, string method, float time) =>
            s_Invokes.Add((owner, method, Time.time + time));

        internal static void CancelInvoke(MonoBehaviour owner, string method) =>
            s_Invokes.RemoveAll(i => i.owner == owner && i.method == method);
    }
}
