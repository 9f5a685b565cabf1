// Stand-in for DOTween's shortcut extensions (the real library is not available): the shortcuts the game calls.
using System.Collections.Generic;
using UnityEngine;

namespace DG.Tweening
{
    public static class ShortcutExtensions
    {
        public static Tweener DOLocalMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, endValue, duration, () => target.localPosition,
                (s, e, t) => target.localPosition = Vector3.Lerp((Vector3)s, (Vector3)e, t));
        }

        public static Tweener DOLocalMoveX(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, endValue, duration, () => target.localPosition.x, (s, e, t) =>
            {
                Vector3 p = target.localPosition;
                p.x = (float)s + ((float)e - (float)s) * t;
                target.localPosition = p;
            });
        }

        public static Tweener DOLocalMoveY(this Transform target, float endValue, float duration)
        {
            return new Tweener(target, endValue, duration, () => target.localPosition.y, (s, e, t) =>
            {
                Vector3 p = target.localPosition;
                p.y = (float)s + ((float)e - (float)s) * t;
                target.localPosition = p;
            });
        }

        public static Tweener DOMove(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, endValue, duration, () => target.position,
                (s, e, t) => target.position = Vector3.Lerp((Vector3)s, (Vector3)e, t));
        }

        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            return new Tweener(target, endValue, duration, () => target.localScale,
                (s, e, t) => target.localScale = Vector3.Lerp((Vector3)s, (Vector3)e, t));
        }

        public static Tweener DOScale(this Transform target, float endValue, float duration)
        {
            return target.DOScale(new Vector3(endValue, endValue, endValue), duration);
        }

        /// <summary>
        /// pathType and pathMode are ignored here, so the stub always moves along straight segments
        /// between the points. DOTween instead follows the chosen type, such as a curved
        /// Catmull-Rom path.
        /// </summary>
        public static Tweener DOLocalPath(this Transform target, Vector3[] path, float duration, PathType pathType, PathMode pathMode)
        {
            return new Tweener(target, path, duration, () => target.localPosition,
                (s, e, t) => target.localPosition = PointOnPath((Vector3)s, path, t));
        }

        public static Tweener DOShakeRotation(this Transform target, float duration, float strength)
        {
            return new Tweener(target, null, duration, () => target.localRotation,
                (s, e, t) => target.localRotation = (Quaternion)s * Quaternion.Euler(0f, 0f, strength * (1f - t) * Mathf.Sin(t * 60f)));
        }

        public static Tweener DOColor(this SpriteRenderer target, Color endValue, float duration)
        {
            return new Tweener(target, endValue, duration, () => target.color,
                (s, e, t) => target.color = Color.Lerp((Color)s, (Color)e, t));
        }

        static Vector3 PointOnPath(Vector3 start, Vector3[] path, float t)
        {
            List<Vector3> points = new List<Vector3> { start };
            points.AddRange(path);
            float length = 0f;
            for (int i = 1; i < points.Count; i++)
            {
                length += Vector3.Distance(points[i - 1], points[i]);
            }
            float left = t * length;
            for (int i = 1; i < points.Count; i++)
            {
                float d = Vector3.Distance(points[i - 1], points[i]);
                if (d > 0f && left <= d)
                {
                    return Vector3.Lerp(points[i - 1], points[i], left / d);
                }
                left -= d;
            }
            return points[points.Count - 1];
        }
    }
}
