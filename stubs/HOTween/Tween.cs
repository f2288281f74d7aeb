// Stand-in for HOTween's tween components: ABSTweenComponent, Tweener, Sequence and their parameters.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Holoville.HOTween.Core;
using Holoville.HOTween.Plugins;
using UnityEngine;

namespace Holoville.HOTween
{
    public interface IHOTweenComponent { }

    public abstract class ABSTweenComponent : IHOTweenComponent
    {
        internal TweenDelegate.TweenCallback onStart, onUpdate, onComplete;
        internal LoopType loopType;
        internal float timeScale = 1f, delay;
        float elapsed;
        bool started;
        internal bool isComplete, isKilled, inSequence;

        public string id { get; set; }
        public int loops { get; set; } = 1;

        /// <summary>Seconds of one loop.</summary>
        internal abstract float Duration { get; }

        public float fullDuration { get { return loops < 0 ? float.PositiveInfinity : Duration * loops; } }

        public void Play()
        {
            if (inSequence || isComplete || isKilled) return;
            if (!HOTween.running.Contains(this)) HOTween.running.Add(this);
        }

        internal void Pause() { HOTween.running.Remove(this); }

        public IEnumerator WaitForCompletion()
        {
            while (!isComplete && !isKilled) yield return null;
        }

        internal virtual bool HasTarget(object target) { return false; }

        internal void Kill()
        {
            isKilled = true;
            HOTween.running.Remove(this);
        }

        internal void Complete()
        {
            if (isComplete || isKilled || loops < 0) return;
            SetElapsed(delay + fullDuration);
        }

        internal void Advance(float dt) { SetElapsed(elapsed + dt * timeScale); }

        /// <summary>Moves to that time since the component began (its delay included).</summary>
        internal void SetElapsed(float time)
        {
            if (isComplete || isKilled) return;
            if (IsTargetGone()) { Kill(); return; }
            elapsed = time;
            float t = elapsed - delay;
            if (t < 0) return;
            if (!started)
            {
                started = true;
                Begin();
                if (onStart != null) onStart();
            }
            bool done = loops >= 0 && t >= fullDuration;
            if (done) t = fullDuration;
            float d = Duration;
            int loop = d <= 0 ? 0 : (int)(t / d);
            float local = d <= 0 ? 0 : t - loop * d;
            if (done) { loop = Math.Max(0, loops - 1); local = d; }
            if (loopType == LoopType.Yoyo && loop % 2 == 1) local = d - local;
            ApplyAt(local, loop);
            if (onUpdate != null) onUpdate();
            if (done)
            {
                isComplete = true;
                HOTween.running.Remove(this);
                if (onComplete != null) onComplete();
            }
        }

        internal virtual bool IsTargetGone() { return false; }

        internal abstract void Begin();

        internal abstract void ApplyAt(float time, int loop);
    }

    public class Tweener : ABSTweenComponent
    {
        readonly object target;
        readonly float duration;
        readonly List<KeyValuePair<string, object>> props;
        readonly List<Action<float>> setters = new List<Action<float>>();

        internal Tweener(object target, float duration, TweenParms parms)
        {
            this.target = target;
            this.duration = duration;
            props = parms.props;
            parms.CopyTo(this);
        }

        internal override float Duration { get { return duration; } }

        internal override bool HasTarget(object t) { return ReferenceEquals(target, t); }

        internal override bool IsTargetGone()
        {
            var o = target as UnityEngine.Object;
            return !ReferenceEquals(o, null) && o == null;
        }

        internal override void Begin()
        {
            foreach (var p in props) setters.Add(Setter(p.Key, p.Value));
        }

        internal override void ApplyAt(float time, int loop)
        {
            // The fraction is the plain share of elapsed time, so the motion stays linear whatever
            // ease was asked for, where HOTween would pass it through the ease curve; for example,
            // 0.5 s into a 2 s tween gives f = 0.25.
            float f = duration <= 0 ? 1f : Mathf.Clamp01(time / duration);
            foreach (var s in setters) s(f);
        }

        Action<float> Setter(string name, object end)
        {
            var type = target.GetType();
            const BindingFlags all = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;
            var prop = type.GetProperty(name, all);
            var field = prop == null ? type.GetField(name, all) : null;
            Func<object> get = () => prop != null ? prop.GetValue(target) : field.GetValue(target);
            Action<object> set = v => { if (prop != null) prop.SetValue(target, v); else field.SetValue(target, v); };
            object start = get();
            var plugin = end as ABSTweenPlugin;
            if (plugin != null) return f => set(plugin.At(start, f));
            if (end is Vector3) { var a = (Vector3)start; var b = (Vector3)end; return f => set(Vector3.Lerp(a, b, f)); }
            if (end is Vector2) { var a = (Vector2)start; var b = (Vector2)end; return f => set((Vector2)Vector3.Lerp(a, b, f)); }
            if (end is Color) { var a = (Color)start; var b = (Color)end; return f => set(Color.Lerp(a, b, f)); }
            if (end is float) { var a = Convert.ToSingle(start); var b = (float)end; return f => set(a + (b - a) * f); }
            // Values of types this stub does not handle, such as int or Rect, jump to the end
            // value only when the tween completes, while HOTween tweens them through its own
            // plugins.
            return f => { if (f >= 1f) set(end); };
        }
    }

    public class Sequence : ABSTweenComponent
    {
        class Item
        {
            public float time;
            public ABSTweenComponent component;
            public TweenDelegate.TweenCallback callback;
            public bool fired;
        }

        readonly List<Item> items = new List<Item>();
        float length;

        public Sequence() { }

        public Sequence(SequenceParms p_parms) { p_parms.CopyTo(this); }

        internal override float Duration { get { return length; } }

        internal override bool HasTarget(object target) { return items.Any(i => i.component != null && i.component.HasTarget(target)); }

        public float Append(IHOTweenComponent p_twMember) { return Insert(length, p_twMember); }

        public float AppendInterval(float p_duration)
        {
            length += p_duration;
            return length;
        }

        public float AppendCallback(TweenDelegate.TweenCallback p_callback) { return InsertCallback(length, p_callback); }

        public float Insert(float p_time, IHOTweenComponent p_twMember)
        {
            var c = (ABSTweenComponent)p_twMember;
            HOTween.running.Remove(c);
            c.inSequence = true;
            items.Add(new Item { time = p_time, component = c });
            length = Math.Max(length, p_time + c.delay + c.fullDuration);
            return length;
        }

        public float InsertCallback(float p_time, TweenDelegate.TweenCallback p_callback)
        {
            items.Add(new Item { time = p_time, callback = p_callback });
            length = Math.Max(length, p_time);
            return length;
        }

        internal override void Begin() { }

        int lastLoop;

        internal override void ApplyAt(float time, int loop)
        {
            if (loop != lastLoop)
            {
                lastLoop = loop;
                foreach (var i in items) i.fired = false;
            }
            foreach (var i in items.OrderBy(i => i.time).ToArray())
            {
                if (time < i.time) continue;
                if (i.callback != null)
                {
                    if (!i.fired) { i.fired = true; i.callback(); }
                }
                else if (!i.component.isComplete)
                {
                    i.component.SetElapsed(time - i.time);
                }
            }
        }
    }

    public class TweenParms
    {
        internal readonly List<KeyValuePair<string, object>> props = new List<KeyValuePair<string, object>>();
        TweenDelegate.TweenCallback onStart, onUpdate, onComplete;
        int loops = 1;
        LoopType loopType;
        float delay, timeScale = 1f;

        public TweenParms Prop(string p_propName, object p_endValOrPlugin)
        {
            props.Add(new KeyValuePair<string, object>(p_propName, p_endValOrPlugin));
            return this;
        }

        /// <summary>
        /// The ease type is dropped, so every tween in this stub moves linearly, unlike HOTween,
        /// which shapes the motion by the chosen ease type.
        /// </summary>
        public TweenParms Ease(EaseType p_easeType) { return this; }

        /// <summary>
        /// The amplitude is dropped as well, where HOTween uses it to shape its elastic and back
        /// eases.
        /// </summary>
        public TweenParms Ease(EaseType p_easeType, float p_amplitude) { return this; }

        public TweenParms Delay(float p_delay) { delay = p_delay; return this; }

        public TweenParms TimeScale(float p_timeScale) { timeScale = p_timeScale; return this; }

        public TweenParms Loops(int p_loops) { loops = p_loops; return this; }

        public TweenParms Loops(int p_loops, LoopType p_loopType) { loops = p_loops; loopType = p_loopType; return this; }

        public TweenParms OnStart(TweenDelegate.TweenCallback p_function) { onStart = p_function; return this; }

        public TweenParms OnUpdate(TweenDelegate.TweenCallback p_function) { onUpdate = p_function; return this; }

        public TweenParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }

        internal void CopyTo(ABSTweenComponent c)
        {
            c.onStart = onStart; c.onUpdate = onUpdate; c.onComplete = onComplete;
            c.loops = loops; c.loopType = loopType; c.delay = delay; c.timeScale = timeScale;
        }
    }

    public class SequenceParms
    {
        TweenDelegate.TweenCallback onStart, onComplete;

        public SequenceParms OnStart(TweenDelegate.TweenCallback p_function) { onStart = p_function; return this; }

        public SequenceParms OnComplete(TweenDelegate.TweenCallback p_function) { onComplete = p_function; return this; }

        internal void CopyTo(ABSTweenComponent c)
        {
            c.onStart = onStart;
            c.onComplete = onComplete;
        }
    }
}

namespace Holoville.HOTween.Plugins
{
    /// <summary>A value a tween moves to that is worked out by the plugin from the start value.</summary>
    public abstract class ABSTweenPlugin
    {
        internal abstract object At(object start, float f);
    }

    public class PlugQuaternion : ABSTweenPlugin
    {
        readonly Vector3 end;
        readonly bool relative;

        public PlugQuaternion(Vector3 p_endVal) { end = p_endVal; }

        /// <summary>
        /// The ease type is ignored here, whereas HOTween lets a plugin carry its own ease.
        /// </summary>
        public PlugQuaternion(Vector3 p_endVal, EaseType p_easeType, bool p_isRelative) { end = p_endVal; relative = p_isRelative; }

        /// <summary>Turns the whole angle given, beyond 360 degrees too.</summary>
        public PlugQuaternion Beyond360() { return this; }

        internal override object At(object start, float f)
        {
            var a = ((Quaternion)start).eulerAngles;
            var b = relative ? a + end : end;
            return Quaternion.Euler(a + (b - a) * f);
        }
    }

    public class PlugVector3Path : ABSTweenPlugin
    {
        readonly Vector3[] path;
        readonly bool relative;

        /// <summary>
        /// The path type is ignored, so even PathType.Curved gives straight segments between the
        /// points (see At), where HOTween draws a curve through them.
        /// </summary>
        public PlugVector3Path(Vector3[] p_path, PathType p_type) { path = p_path; }

        /// <summary>
        /// Both the ease type and the path type are ignored here.
        /// </summary>
        public PlugVector3Path(Vector3[] p_path, EaseType p_easeType, PathType p_type) { path = p_path; }

        public PlugVector3Path(Vector3[] p_path, bool p_isRelative, PathType p_type) { path = p_path; relative = p_isRelative; }

        /// <summary>Along straight lines from the start through each point of the path.</summary>
        internal override object At(object start, float f)
        {
            var s = (Vector3)start;
            var points = new[] { s }.Concat(path.Select(p => relative ? s + p : p)).ToArray();
            if (f >= 1f) return points[points.Length - 1];
            float x = f * (points.Length - 1);
            int i = (int)x;
            return Vector3.Lerp(points[i], points[i + 1], x - i);
        }
    }
}
