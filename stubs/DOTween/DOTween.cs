// Stand-in for DOTween: tweens advanced each frame in scaled time, with Linear, InExpo and the
// default OutQuad easing; a tween whose target was destroyed is dropped.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public delegate void TweenCallback<in T>(T value);

    /// <summary>
    /// Only three eases exist here; DOTween's Ease enum has many more, and OutQuad is its default
    /// as well.
    /// </summary>
    public enum Ease { Linear, InExpo, OutQuad }

    public class Tween
    {
        internal UnityEngine.Object m_Target;
        internal float m_Duration, m_Elapsed;
        internal Ease m_Ease = Ease.OutQuad;
        internal Action<float> m_Apply;
        internal TweenCallback m_OnComplete;

        public Tween SetEase(Ease ease)
        {
            m_Ease = ease;
            return this;
        }

        public Tween OnComplete(TweenCallback action)
        {
            m_OnComplete = action;
            return this;
        }

        internal float Eased(float t) => m_Ease switch
        {
            Ease.Linear => t,
            Ease.InExpo => t == 0f ? 0f : MathF.Pow(2f, 10f * (t - 1f)),
            _ => -t * (t - 2f),
        };
    }

    public static class DOTween
    {
        private static readonly List<Tween> s_Tweens = new List<Tween>();

        internal static Tween Add(UnityEngine.Object target, float duration, Action<float> apply)
        {
            var tween = new Tween { m_Target = target, m_Duration = duration, m_Apply = apply };
            s_Tweens.Add(tween);
            return tween;
        }

        internal static void Clear() => s_Tweens.Clear();

        internal static void Update(float deltaTime)
        {
            foreach (Tween tween in s_Tweens.ToList())
            {
                if (!ReferenceEquals(tween.m_Target, null) && tween.m_Target == null)
                {
                    s_Tweens.Remove(tween);
                    continue;
                }
                tween.m_Elapsed += deltaTime;
                float t = tween.m_Duration <= 0f ? 1f : Mathf.Clamp01(tween.m_Elapsed / tween.m_Duration);
                tween.m_Apply(tween.Eased(t));
                if (t >= 1f)
                {
                    s_Tweens.Remove(tween);
                    tween.m_OnComplete?.Invoke();
                }
            }
        }
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration)
        {
            Vector3 start = target.position;
            return DOTween.Add(target, duration, t => target.position = start + (endValue - start) * t);
        }

        public static Tween DOMoveY(this Transform target, float endValue, float duration)
        {
            float start = target.position.y;
            return DOTween.Add(target, duration, t =>
            {
                Vector3 p = target.position;
                target.position = new Vector3(p.x, start + (endValue - start) * t, p.z);
            });
        }

        /// <summary>Random offsets within strength, fading out, then back to the start.</summary>
        public static Tween DOShakePosition(this Transform target, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false)
        {
            // vibrato, randomness and snapping are ignored: each frame picks a fresh random offset
            // inside strength, scaled by the remaining fraction, whereas DOTween uses vibrato and
            // randomness to shape the shake and snapping to round positions to whole numbers.
            Vector3 start = target.localPosition;
            return DOTween.Add(target, duration, t =>
            {
                float fade = 1f - t;
                target.localPosition = t >= 1f ? start : start + new Vector3(
                    UnityEngine.Random.Range(-strength.x, strength.x) * fade,
                    UnityEngine.Random.Range(-strength.y, strength.y) * fade,
                    UnityEngine.Random.Range(-strength.z, strength.z) * fade);
            }).SetEase(Ease.Linear);
        }
    }

    public static class DOVirtual
    {
        public static Tween Float(float from, float to, float duration, TweenCallback<float> onVirtualUpdate) =>
            DOTween.Add(null, duration, t => onVirtualUpdate(from + (to - from) * t));
    }
}
