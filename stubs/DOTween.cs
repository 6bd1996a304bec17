// A small working replacement for the DOTween calls the game makes (not DOTween's code): moves of a
// transform's world position, sequences of tweens, intervals and callbacks, kill and complete.
// Tweens play on their own from the next frame and move linearly by frame time.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public abstract class Tween
    {
        internal float duration, elapsed;
        internal readonly int born = Host.FrameCount;
        internal bool started, completed, killed;
        internal TweenCallback onStart, onComplete;

        /// <summary>Puts the tween at time t from its start and fires what came due, each once.</summary>
        internal void Goto(float t)
        {
            if (completed) return;
            if (!started)
            {
                started = true;
                Begin();
                onStart?.Invoke();
            }
            Apply(Math.Min(t, duration));
            if (t >= duration && !completed)
            {
                completed = true;
                onComplete?.Invoke();
            }
        }

        internal virtual void Begin() { }
        internal abstract void Apply(float t);
    }

    public sealed class Tweener : Tween
    {
        readonly Transform target;
        readonly Vector3 end;
        readonly bool moveX, moveY, moveZ;
        Vector3 from;

        internal Tweener(Transform target, Vector3 end, float duration, bool x, bool y, bool z)
        {
            this.target = target;
            this.end = end;
            this.duration = duration;
            moveX = x;
            moveY = y;
            moveZ = z;
            DOTween.Active.Add(this);
        }

        internal override void Begin() => from = target.position;

        internal override void Apply(float t)
        {
            if (!target) return;
            float f = duration <= 0 ? 1 : t / duration;
            Vector3 p = target.position;
            if (moveX) p.x = from.x + (end.x - from.x) * f;
            if (moveY) p.y = from.y + (end.y - from.y) * f;
            if (moveZ) p.z = from.z + (end.z - from.z) * f;
            target.position = p;
        }
    }

    public sealed class Sequence : Tween
    {
        class Item
        {
            public float At;
            public Tween Tween;
            public TweenCallback Call;
            public bool Fired;
        }

        readonly List<Item> items = new List<Item>();

        public Sequence Append(Tween t)
        {
            DOTween.Active.Remove(t);
            items.Add(new Item { At = duration, Tween = t });
            duration += t.duration;
            return this;
        }

        public Sequence AppendInterval(float interval)
        {
            duration += interval;
            return this;
        }

        public Sequence AppendCallback(TweenCallback callback)
        {
            items.Add(new Item { At = duration, Call = callback });
            return this;
        }

        public Sequence OnStart(TweenCallback action)
        {
            onStart = action;
            return this;
        }

        public Sequence OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }

        public Sequence Play() => this;
        /// <summary>
        /// Does nothing in this stub, while DOTween's PlayForward plays the sequence forward; here
        /// sequences start on their own anyway.
        /// </summary>
        public void PlayForward() { }

        internal override void Apply(float t)
        {
            foreach (Item i in items.TakeWhile(i => t >= i.At).ToList())
            {
                if (i.Tween != null) i.Tween.Goto(t - i.At);
                else if (!i.Fired)
                {
                    i.Fired = true;
                    i.Call();
                }
                if (killed) break;
            }
        }
    }

    public static class DOTween
    {
        internal static readonly List<Tween> Active = new List<Tween>();

        /// <summary>
        /// Empty in this stub; DOTween's Init sets up its engine and settings.
        /// </summary>
        public static void Init() { }

        public static Sequence Sequence()
        {
            var s = new Sequence();
            Active.Add(s);
            return s;
        }

        /// <summary>With complete, every tween goes to its end and fires what has not fired yet.</summary>
        public static void KillAll(bool complete = false)
        {
            foreach (Tween t in Active.ToList()) t.Kill(complete);
        }

        internal static void Step(float step)
        {
            foreach (Tween t in Active.ToList().Where(t => !t.killed && t.born != Host.FrameCount))
            {
                t.elapsed += step;
                try { t.Goto(t.elapsed); }
                catch (Exception e) { Host.Fail(e); }
                if (t.completed) Active.Remove(t);
            }
        }
    }

    public static class TweenExtensions
    {
        /// <summary>Safe on a tween never made.</summary>
        public static void Kill(this Tween t, bool complete = false)
        {
            if (t == null || t.killed) return;
            if (complete) t.Goto(t.duration);
            t.killed = true;
            DOTween.Active.Remove(t);
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOMoveX(this Transform target, float endValue, float duration) => new Tweener(target, new Vector3(endValue, 0), duration, true, false, false);
        public static Tweener DOMoveY(this Transform target, float endValue, float duration) => new Tweener(target, new Vector3(0, endValue), duration, false, true, false);

        /// <summary>Goes to the end point; the jumps are not drawn.</summary>
        public static Tweener DOJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration) => new Tweener(target, endValue, duration, true, true, true);
    }
}
