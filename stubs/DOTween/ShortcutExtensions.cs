// Stand-in for DOTween (DG.Tweening): the DO... shortcuts the game calls on Transform and RectTransform; each
// starts a tween of that property on the engine clock.
using System;
using UnityEngine;

namespace DG.Tweening
{
	public static class ShortcutExtensions
	{
		public static Tweener DOMove(this Transform target, Vector3 endValue, float duration) =>
			Tween.Start(new ValueTweener<Vector3>(() => target.position, v => target.position = v, endValue, Vector3.LerpUnclamped), target, duration);

		public static Tweener DOScale(this Transform target, Vector3 endValue, float duration) =>
			Tween.Start(new ValueTweener<Vector3>(() => target.localScale, v => target.localScale = v, endValue, Vector3.LerpUnclamped), target, duration);

		public static Tweener DOScale(this Transform target, float endValue, float duration) =>
			target.DOScale(new Vector3(endValue, endValue, endValue), duration);

		/// <summary>
		/// This stub takes no fadeOut argument and always shrinks the shake towards the end, which
		/// matches DOTween's default of fadeOut true.
		/// </summary>
		public static Tweener DOShakeRotation(this Transform target, float duration, float strength = 90f, int vibrato = 10, float randomness = 90f) =>
			Tween.Start(new ShakeRotationTweener(target, strength, vibrato, randomness), target, duration);

		public static Tweener DOAnchorPos(this RectTransform target, Vector2 endValue, float duration) =>
			Tween.Start(new ValueTweener<Vector2>(() => target.anchoredPosition, v => target.anchoredPosition = v, endValue, (a, b, t) => a + (b - a) * t), target, duration);

		public static Tweener DOAnchorPosX(this RectTransform target, float endValue, float duration, bool snapping)
		{
			return Tween.Start(new ValueTweener<float>(() => target.anchoredPosition.x, x =>
			{
				if (snapping) x = (float)Math.Round(x);
				target.anchoredPosition = new Vector2(x, target.anchoredPosition.y);
			}, endValue, Mathf.LerpUnclamped), target, duration);
		}
	}
}
