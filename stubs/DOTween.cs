// Stand-in for DOTween (DG.Tweening), which no registry serves: a small tween engine written from the game's calls.
// A tween takes its start value when it first moves, then sets its target's value every frame, eased and looped.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public enum Ease { Linear, InSine, OutSine, InOutSine }

    public enum LoopType { Restart, Yoyo }

    public enum RotateMode { Fast, LocalAxisAdd, WorldAxisAdd }

    public class Tween
    {
        internal static List<Tween> playing = new();
        internal Component target;
        internal object id;
        internal float duration, time;
        internal int loops = 1;
        internal LoopType loopType;
        /// <summary>
        /// Left alone this is Linear, whereas DOTween's default ease is OutQuad.
        /// </summary>
        internal Ease ease;
        internal Action onComplete;
        Func<Action<float>> begin;
        Action<float> set;

        internal static Tween Play(Component target, float duration, Func<Action<float>> begin)
        {
            var tween = new Tween { target = target, duration = duration, begin = begin };
            playing.Add(tween);
            return tween;
        }

        // Moves the tween on by dt and tells whether it has ended.
        internal virtual bool Step(float dt)
        {
            set = set ?? begin();
            time += dt;
            var n = (int)(time / duration);
            var done = loops >= 0 && n >= loops;
            var p = done ? 1 : time / duration - n;
            if (loopType == LoopType.Yoyo && (done ? loops - 1 : n) % 2 == 1)
                p = 1 - p;
            set(ease == Ease.InSine ? 1 - (float)Math.Cos(p * Math.PI / 2)
                : ease == Ease.OutSine ? (float)Math.Sin(p * Math.PI / 2)
                : ease == Ease.InOutSine ? (1 - (float)Math.Cos(p * Math.PI)) / 2 : p);
            return done;
        }

        internal static void Update(float dt)
        {
            foreach (var tween in playing.ToArray())
                if (playing.Contains(tween) && tween.Step(dt))
                {
                    playing.Remove(tween);
                    tween.onComplete?.Invoke();
                }
        }
    }

    // Plays its tweens one after the other.
    public class Sequence : Tween
    {
        List<Tween> tweens = new();
        int index, loop;

        public Sequence Append(Tween tween)
        {
            playing.Remove(tween);
            tweens.Add(tween);
            return this;
        }

        internal override bool Step(float dt)
        {
            // A tween that ends inside a sequence never runs its OnComplete here, while DOTween
            // calls it. Any time past its end is dropped rather than passed on to the next tween.
            if (!tweens[index].Step(dt) || ++index < tweens.Count)
                return false;
            index = 0;
            tweens.ForEach(t => t.time = 0);
            return loops >= 0 && ++loop >= loops;
        }
    }

    public static class DOTween
    {
        public static Sequence Sequence()
        {
            var sequence = new Sequence();
            Tween.playing.Add(sequence);
            return sequence;
        }
    }

    public static class DOVirtual
    {
        public static Tween Float(float from, float to, float duration, Action<float> onVirtualUpdate) =>
            Tween.Play(null, duration, () => p => onVirtualUpdate(from + (to - from) * p));
    }

    public static class ShortcutExtensions
    {
        public static Tween DOMove(this Transform target, Vector3 endValue, float duration) => Tween.Play(target, duration, () =>
        {
            var start = target.position;
            return p => target.position = start + (endValue - start) * p;
        });

        public static Tween DOMoveX(this Transform target, float endValue, float duration) => Tween.Play(target, duration, () =>
        {
            var start = target.position.x;
            return p => target.position = new Vector3(start + (endValue - start) * p, target.position.y, target.position.z);
        });

        public static Tween DOScale(this Transform target, float endValue, float duration) => Tween.Play(target, duration, () =>
        {
            var start = target.localScale;
            return p => target.localScale = start + (Vector3.one * endValue - start) * p;
        });

        // Fast turns the shortest way to the angles; the other modes add them.
        public static Tween DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast) => Tween.Play(target, duration, () =>
        {
            var start = target.rotation.eulerAngles;
            var by = mode == RotateMode.Fast ? new Vector3(Turn(start.x, endValue.x), Turn(start.y, endValue.y), Turn(start.z, endValue.z)) : endValue;
            return p => target.rotation = Quaternion.Euler(start + by * p);
        });

        /// <summary>
        /// The height follows the absolute value of a sine, one plain arc per jump, and a Tween is
        /// returned, whereas DOTween builds a Sequence with an eased rise and fall.
        /// </summary>
        public static Tween DOLocalJump(this Transform target, Vector3 endValue, float jumpPower, int numJumps, float duration) => Tween.Play(target, duration, () =>
        {
            var start = target.localPosition;
            return p => target.localPosition = start + (endValue - start) * p + Vector3.up * (jumpPower * (float)Math.Abs(Math.Sin(Math.PI * numJumps * p)));
        });

        // Stops the target's tweens without completing them.
        public static void DOKill(this Component target) => Tween.playing.RemoveAll(t => t.target == target);

        public static T SetEase<T>(this T tween, Ease ease) where T : Tween
        {
            tween.ease = ease;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops) where T : Tween
        {
            tween.loops = loops;
            return tween;
        }

        public static T SetLoops<T>(this T tween, int loops, LoopType loopType) where T : Tween
        {
            tween.loopType = loopType;
            return tween.SetLoops(loops);
        }

        public static T SetId<T>(this T tween, object id) where T : Tween
        {
            tween.id = id;
            return tween;
        }

        public static T OnComplete<T>(this T tween, Action action) where T : Tween
        {
            tween.onComplete = action;
            return tween;
        }

        static float Turn(float from, float to) => ((to - from) % 360 + 540) % 360 - 180;
    }
}
