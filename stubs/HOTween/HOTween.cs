// Stand-in for HOTween (Holoville.HOTween): tweens and sequences advanced by the engine stand-in's
// frame loop with its scaled time. A tween moves a property or field of its target (Vector3, Vector2,
// Color, float, Quaternion through PlugQuaternion, a path through PlugVector3Path) linearly from the
// value it finds when it starts to its end value, which it sets exactly when it completes. Ease
// types are accepted and not applied.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Holoville.HOTween.Core
{
    public static class TweenDelegate
    {
        public delegate void TweenCallback();
    }
}

namespace Holoville.HOTween
{
    using Holoville.HOTween.Core;

    public enum EaseType { Linear, EaseInQuad, EaseOutQuad, EaseInCubic, EaseInCirc, EaseOutBack, EaseOutBounce, EaseOutElastic }

    public enum LoopType { Restart, Yoyo }

    public enum PathType { Linear, Curved }

    public static class HOTween
    {
        internal static readonly List<ABSTweenComponent> running = new List<ABSTweenComponent>();

        static HOTween()
        {
            EngineHost.AfterUpdate += () =>
            {
                foreach (var t in running.ToArray()) t.Advance(Time.deltaTime);
            };
            EngineHost.Resetting += () => running.Clear();
        }

        public static Tweener To(object p_target, float p_duration, TweenParms p_parms)
        {
            var t = new Tweener(p_target, p_duration, p_parms);
            t.Play();
            return t;
        }

        static ABSTweenComponent[] With(object target)
        {
            return running.Where(t => t.HasTarget(target)).ToArray();
        }

        static ABSTweenComponent[] WithId(string id)
        {
            return running.Where(t => t.id == id).ToArray();
        }

        public static int Complete(object p_target) { return Each(With(p_target), t => t.Complete()); }

        public static int Complete(string p_id) { return Each(WithId(p_id), t => t.Complete()); }

        public static int Kill(object p_target) { return Each(With(p_target), t => t.Kill()); }

        public static int Kill(string p_id) { return Each(WithId(p_id), t => t.Kill()); }

        public static int Pause(string p_id) { return Each(WithId(p_id), t => t.Pause()); }

        static int Each(ABSTweenComponent[] list, Action<ABSTweenComponent> action)
        {
            foreach (var t in list) action(t);
            return list.Length;
        }
    }
}
