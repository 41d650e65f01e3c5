// Stand-in for DOTween (DG.Tweening): tweens and sequences moved by the stand-in's game time, with
// linear easing. Not DOTween: only what src/ calls.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
    public delegate void TweenCallback();
    public enum Ease { Linear, InSine, OutSine, OutQuad, OutCubic, OutQuart, InQuint, OutQuint, InBack, OutBack, InOutBack, OutBounce, OutFlash }
    public enum ShakeRandomnessMode { Full, Harmonic }

    public abstract class Tween
    {
        internal object target;
        internal bool complete, killed;
        internal TweenCallback onComplete;

        public void Kill() => killed = true;

        public YieldInstruction WaitForCompletion() => new WaitUntilTrue(() => complete || killed);

        // Runs dt of game time; returns the time left over once the tween is done, else -1.
        internal abstract float Run(float dt);

        internal void Finish()
        {
            complete = true;
            if (onComplete != null) Engine.Try(() => onComplete());
        }
    }

    public class Tweener : Tween
    {
        readonly float duration;
        readonly Func<Action<float>> setup;
        Action<float> apply;
        float elapsed;

        // setup reads the start value when the tween starts and returns the setter for a progress of 0 to 1.
        internal Tweener(object target, float duration, Func<Action<float>> setup)
        {
            this.target = target;
            this.duration = duration;
            this.setup = setup;
        }

        internal override float Run(float dt)
        {
            apply ??= setup();
            elapsed += dt;
            apply(duration > 0 ? Math.Min(1, elapsed / duration) : 1);
            return elapsed >= duration ? elapsed - duration : -1;
        }
    }

    public sealed class Sequence : Tween
    {
        readonly List<object> items = new List<object>();
        int index;

        public Sequence Append(Tween t) { DOTween.active.Remove(t); items.Add(t); return this; }
        public Sequence AppendCallback(TweenCallback callback) { items.Add(callback); return this; }

        internal override float Run(float dt)
        {
            for (; index < items.Count; index++)
            {
                if (items[index] is TweenCallback callback) { Engine.Try(() => callback()); continue; }
                var t = (Tween)items[index];
                dt = t.Run(dt);
                if (dt < 0) return -1;
                t.Finish();
            }
            return dt;
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> active = new List<Tween>();

        public static Sequence Sequence() => Add(new Sequence());

        /// <summary>
        /// complete is ignored here, so tweens are only marked killed and never reach their end
        /// value or OnComplete. DOTween, with complete true, first jumps each tween to its end and
        /// fires its callback.
        /// </summary>
        public static int Kill(object targetOrId, bool complete = false)
        {
            var killed = active.FindAll(t => Equals(t.target, targetOrId) && !t.killed);
            killed.ForEach(t => t.killed = true);
            return killed.Count;
        }

        internal static T Add<T>(T t) where T : Tween { active.Add(t); return t; }

        internal static void Step(float dt)
        {
            foreach (var t in active.ToArray())
            {
                if (t.killed || t.complete) continue;
                float left = -1;
                if (!Engine.Try(() => left = t.Run(dt))) t.killed = true;
                else if (left >= 0) t.Finish();
            }
            active.RemoveAll(t => t.killed || t.complete);
        }

        internal static void KillAll()
        {
            active.ForEach(t => t.killed = true);
            active.Clear();
        }
    }

    public static class ShortcutExtensions
    {
        /// <summary>
        /// The ease is dropped and every tween stays linear, while DOTween applies the chosen curve
        /// and uses OutQuad when none is set.
        /// </summary>
        public static T SetEase<T>(this T t, Ease ease) where T : Tween => t;
        public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween { t.onComplete = action; return t; }

        static Tweener To(object target, Func<Vector3> get, Action<Vector3> set, Vector3 end, float duration) =>
            DOTween.Add(new Tweener(target, duration, () => { var from = get(); return k => set(from + (end - from) * k); }));

        // Punch and shake swing around the start value, fade out and end where they began.
        static Tweener Swing(object target, Func<Vector3> get, Action<Vector3> set, Vector3 amount, float duration, int vibrato) =>
            DOTween.Add(new Tweener(target, duration, () => { var from = get(); return k => set(from + amount * ((1 - k) * MathF.Sin(k * vibrato * MathF.PI))); }));

        public static Tweener DOLocalMove(this Transform t, Vector3 endValue, float duration) =>
            To(t, () => t.localPosition, v => t.localPosition = v, endValue, duration);

        public static Tweener DOScale(this Transform t, Vector3 endValue, float duration) =>
            To(t, () => t.localScale, v => t.localScale = v, endValue, duration);

        public static Tweener DORotate(this Transform t, Vector3 endValue, float duration) =>
            To(t, () => t.eulerAngles, v => t.eulerAngles = v, endValue, duration);

        public static Tweener DORotateQuaternion(this Transform t, Quaternion endValue, float duration) =>
            t.DORotate(endValue.eulerAngles, duration);

        public static Tweener DOAnchorPos(this RectTransform t, Vector2 endValue, float duration) =>
            To(t, () => t.anchoredPosition, v => t.anchoredPosition = v, endValue, duration);

        public static Tweener DOFade(this Graphic g, float endValue, float duration) =>
            To(g, () => new Vector3(g.color.a, 0, 0), v => g.color.a = v.x, new Vector3(endValue, 0, 0), duration);

        /// <summary>
        /// elasticity is ignored here and the swing is a plain fading sine, while DOTween uses
        /// elasticity to set how far the punch swings back.
        /// </summary>
        public static Tweener DOPunchPosition(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1) =>
            Swing(t, () => t.localPosition, v => t.localPosition = v, punch, duration, vibrato);

        /// <summary>
        /// randomness, snapping and fadeOut are ignored, so the shake is the same fading sine along
        /// strength every time, while DOTween shakes in random directions.
        /// </summary>
        public static Tweener DOShakePosition(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool snapping = false, bool fadeOut = true) =>
            Swing(t, () => t.localPosition, v => t.localPosition = v, strength, duration, vibrato);

        public static Tweener DOShakeRotation(this Transform t, float duration, Vector3 strength, int vibrato = 10, float randomness = 90, bool fadeOut = true, ShakeRandomnessMode randomnessMode = ShakeRandomnessMode.Full) =>
            Swing(t, () => t.eulerAngles, v => t.eulerAngles = v, strength, duration, vibrato);

        public static int DOKill(this Component target, bool complete = false) => DOTween.Kill(target, complete);
    }
}
