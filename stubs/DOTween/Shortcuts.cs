// Stand-in for the DOTween tweening library: the DO* shortcuts on Transform (move, scale, rotate, paths, DOKill)
// and the path of waypoints that path tweens follow at constant speed.
using System;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Core.PathCore;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.position, v => target.position = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.position.x, x =>
            {
                Vector3 p = target.position;
                p.x = snapping ? Mathf.Round(x) : x;
                target.position = p;
            }, endValue, duration);
        }

        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration, bool snapping = false)
        {
            return Vector(target, () => target.localPosition, v => target.localPosition = Snap(v, snapping), endValue, duration);
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition.x, x => target.localPosition = new Vector3(snapping ? Mathf.Round(x) : x, target.localPosition.y, target.localPosition.z), endValue, duration);
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration, bool snapping = false)
        {
            return Axis(target, () => target.localPosition.y, y => target.localPosition = new Vector3(target.localPosition.x, snapping ? Mathf.Round(y) : y, target.localPosition.z), endValue, duration);
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return Vector(target, () => target.localScale, v => target.localScale = v, endValue, duration);
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        public static Tweener DOScaleX(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale.x, x => target.localScale = new Vector3(x, target.localScale.y, target.localScale.z), endValue, duration);
        }

        public static Tweener DOScaleY(this Transform target, float endValue, float duration)
        {
            return Axis(target, () => target.localScale.y, y => target.localScale = new Vector3(target.localScale.x, y, target.localScale.z), endValue, duration);
        }

        /// <summary>Fast turns the shortest way to the given angles; LocalAxisAdd turns by them about the local axes.</summary>
        public static Tweener DORotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.rotation, q => target.rotation = q, endValue, duration, mode);
        }

        public static Tweener DOLocalRotate(this Transform target, Vector3 endValue, float duration, RotateMode mode = RotateMode.Fast)
        {
            return Rotate(target, () => target.localRotation, q => target.localRotation = q, endValue, duration, mode);
        }

        /// <summary>Moves through the waypoints (world space), starting from where the target is.</summary>
        public static Tweener DOPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // The pathMode argument is ignored in this stub, while DOTween uses it to orient the
            // target along the path when a look-at is set.
            return FollowPath(target, () => target.position, v => target.position = v, path, duration, pathType, resolution);
        }

        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType = PathType.Linear,
            PathMode pathMode = PathMode.Full3D, int resolution = 10)
        {
            // As in DOPath, pathMode is ignored in this stub.
            return FollowPath(target, () => target.localPosition, v => target.localPosition = v, path, duration, pathType, resolution);
        }

        /// <summary>Kills the tweens whose target or id is this component.</summary>
        public static int DOKill(this Component target, bool complete = false)
        {
            return DOTween.Kill(target, complete);
        }

        static Vector3 Snap(Vector3 v, bool snapping)
        {
            return snapping ? new Vector3(Mathf.Round(v.x), Mathf.Round(v.y), Mathf.Round(v.z)) : v;
        }

        static Tweener Vector(Transform target, DOGetter<Vector3> getter, DOSetter<Vector3> setter, Vector3 endValue, float duration)
        {
            Tweener t = DOTween.To(getter, setter, endValue, duration);
            t.target = target;
            return t;
        }

        static Tweener Axis(Transform target, DOGetter<float> getter, DOSetter<float> setter, float endValue, float duration)
        {
            Tweener t = DOTween.To(getter, setter, endValue, duration);
            t.target = target;
            return t;
        }

        static Tweener Rotate(Transform target, Func<Quaternion> get, Action<Quaternion> set, Vector3 endValue, float duration, RotateMode mode)
        {
            if (mode == RotateMode.LocalAxisAdd)
            {
                // The tweened value is the turn added so far to the rotation held at the start.
                Quaternion from = Quaternion.identity;
                return Vector(target, () =>
                {
                    from = get();
                    return Vector3.zero;
                }, v => set(from * Quaternion.Euler(v)), endValue, duration);
            }
            ValueTweener<Vector3> t = (ValueTweener<Vector3>)Vector(target, () => get().eulerAngles, v => set(Quaternion.Euler(v)), endValue, duration);
            t.fixStart = (start, end) => end - new Vector3(Turn(end.x - start.x), Turn(end.y - start.y), Turn(end.z - start.z));
            return t;
        }

        /// <summary>An angle difference brought into -180..180.</summary>
        static float Turn(float delta)
        {
            delta %= 360f;
            if (delta > 180f)
            {
                delta -= 360f;
            }
            else if (delta < -180f)
            {
                delta += 360f;
            }
            return delta;
        }

        static Tweener FollowPath(Transform target, DOGetter<Vector3> get, DOSetter<Vector3> set, Vector3[] waypoints, float duration, PathType type, int resolution)
        {
            // The tweened value is the share of the path's length covered; the path begins where the target is when it starts.
            Path path = null;
            Tweener t = DOTween.To(() =>
            {
                Vector3[] points = new Vector3[waypoints.Length + 1];
                points[0] = get();
                waypoints.CopyTo(points, 1);
                path = new Path(type, points, resolution);
                return 0f;
            }, p => set(path.GetPoint(p)), 1f, duration);
            t.target = target;
            return t;
        }
    }
}

namespace DG.Tweening.Plugins.Core.PathCore
{
    /// <summary>A path through points, straight or Catmull-Rom, measured so that a share of its length maps to a point.</summary>
    public class Path
    {
        readonly PathType type;
        readonly Vector3[] points;
        readonly int resolution;
        readonly float[] lengths; // length covered at each sample, resolution samples a segment

        public Path(PathType type, Vector3[] points, int subdivisionsXSegment)
        {
            this.type = type;
            this.points = points;
            resolution = Math.Max(1, subdivisionsXSegment);
            int samples = (points.Length - 1) * resolution;
            lengths = new float[samples + 1];
            Vector3 last = points[0];
            for (int i = 1; i <= samples; i++)
            {
                Vector3 p = Sample((float)i / resolution);
                lengths[i] = lengths[i - 1] + (p - last).magnitude;
                last = p;
            }
        }

        /// <summary>The point at the given share (0..1) of the path's length.</summary>
        public Vector3 GetPoint(float perc)
        {
            int samples = lengths.Length - 1;
            if (perc <= 0f || samples == 0)
            {
                return points[0];
            }
            if (perc >= 1f || lengths[samples] <= 0f)
            {
                return points[points.Length - 1];
            }
            float distance = perc * lengths[samples];
            int i = 1;
            while (i < samples && lengths[i] < distance)
            {
                i++;
            }
            float span = lengths[i] - lengths[i - 1];
            float f = span > 0f ? (distance - lengths[i - 1]) / span : 0f;
            return Sample((i - 1 + f) / resolution);
        }

        /// <summary>The point at a parameter counted in segments (1.5 is halfway along the second segment).</summary>
        Vector3 Sample(float u)
        {
            int n = points.Length - 1;
            int i = Math.Min((int)u, n - 1);
            float t = u - i;
            Vector3 p1 = points[i];
            Vector3 p2 = points[i + 1];
            if (type == PathType.Linear)
            {
                return p1 + (p2 - p1) * t;
            }
            Vector3 p0 = i > 0 ? points[i - 1] : p1 * 2f - p2;
            Vector3 p3 = i + 2 <= n ? points[i + 2] : p2 * 2f - p1;
            float t2 = t * t;
            float t3 = t2 * t;
            return 0.5f * (p1 * 2f + (p2 - p0) * t + (p0 * 2f - p1 * 5f + p2 * 4f - p3) * t2 + (p1 * 3f - p0 - p2 * 3f + p3) * t3);
        }
    }
}
