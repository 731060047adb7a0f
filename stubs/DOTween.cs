// Stand-in for the DOTween library (DG.Tweening): Transform.DOScale scales over the frames of its
// duration, then runs the OnComplete callback.
using System.Collections;
using UnityEngine;

namespace DG.Tweening
{
    public delegate void TweenCallback();

    public class Tweener
    {
        internal TweenCallback onComplete;

        public Tweener OnComplete(TweenCallback action)
        {
            onComplete = action;
            return this;
        }
    }

    public static class ShortcutExtensions
    {
        public static Tweener DOScale(this Transform target, Vector3 endValue, float duration)
        {
            Tweener tween = new Tweener();
            Engine.Run(Scale(target, endValue, duration, tween), target);
            return tween;
        }

        static IEnumerator Scale(Transform target, Vector3 endValue, float duration, Tweener tween)
        {
            Vector3 start = target.localScale;
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                // Scales linearly in this stub; DOTween eases by its default ease, OutQuad, rather
                // than linearly.
                target.localScale = Vector3.Lerp(start, endValue, t / duration);
                yield return null;
            }
            target.localScale = endValue;
            tween.onComplete?.Invoke();
        }
    }
}
