// Stand-in for DOTween (DG.Tweening): tweens on game time, driven by Engine.onFrame; sequences run their tweens in order.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace DG.Tweening
{
	public delegate void TweenCallback();

	public enum Ease { Linear, InQuad, OutQuad, InCubic, OutCubic, InQuint, OutQuint, InExpo, OutExpo }

	public enum RotateMode { Fast, FastBeyond360, LocalAxisAdd }

	public abstract class Tween
	{
		static List<Tween> running;
		internal TweenCallback onComplete;
		internal Ease ease = Ease.OutQuad;
		internal bool done;

		internal Tween()
		{
			if (running == null)
			{
				running = new List<Tween>();
				Engine.onFrame += Tick;
			}
			running.Add(this);
		}

		static void Tick(float dt)
		{
			running.RemoveAll(t => t.done);
			foreach (Tween t in running.ToArray())
				if (!t.done && running.Contains(t))
					t.Step(dt);
		}

		internal void Detach()
		{
			running.Remove(this);
		}

		// Advances by dt; returns the time left over once the tween has ended, or -1 while it runs.
		internal abstract float Step(float dt);

		internal float Finish(float left)
		{
			done = true;
			if (onComplete != null)
				onComplete();
			return left;
		}
	}

	public class Tweener : Tween
	{
		UnityEngine.Object target;
		float duration, elapsed;
		Func<Action<float>> begin;
		Action<float> set;

		// begin reads the start value (on the first update) and returns the setter for an eased fraction.
		internal Tweener(UnityEngine.Object target, float duration, Func<Action<float>> begin)
		{
			this.target = target;
			this.duration = duration;
			this.begin = begin;
		}

		internal override float Step(float dt)
		{
			if (target == null)
			{
				done = true;
				return dt;
			}
			if (set == null)
				set = begin();
			elapsed += dt;
			float p = elapsed >= duration - 1e-4f ? 1f : elapsed / duration;
			set(Curve(ease, p));
			return p < 1 ? -1 : Finish(Math.Max(0, elapsed - duration));
		}

		static float Curve(Ease e, float p)
		{
			switch (e)
			{
				case Ease.InQuad: return p * p;
				case Ease.OutQuad: return 1 - (1 - p) * (1 - p);
				case Ease.InCubic: return p * p * p;
				case Ease.OutCubic: return 1 - MathF.Pow(1 - p, 3);
				case Ease.InQuint: return MathF.Pow(p, 5);
				case Ease.OutQuint: return 1 - MathF.Pow(1 - p, 5);
				case Ease.InExpo: return p <= 0 ? 0 : MathF.Pow(2, 10 * (p - 1));
				case Ease.OutExpo: return p >= 1 ? 1 : 1 - MathF.Pow(2, -10 * p);
				default: return p;
			}
		}
	}

	public class Sequence : Tween
	{
		List<Tween> queue = new List<Tween>();
		float delay;
		int index;

		internal Sequence()
		{
		}

		public Sequence Append(Tween t)
		{
			t.Detach();
			queue.Add(t);
			return this;
		}

		public Sequence PrependInterval(float interval)
		{
			delay += interval;
			return this;
		}

		internal override float Step(float dt)
		{
			delay -= dt;
			if (delay > 0)
				return -1;
			dt = -delay;
			delay = 0;
			for (; index < queue.Count; index++)
			{
				dt = queue[index].Step(dt);
				if (dt < 0)
					return -1;
			}
			return Finish(dt);
		}
	}

	public static class DOTween
	{
		public static Sequence Sequence()
		{
			return new Sequence();
		}
	}

	public static class TweenSettingsExtensions
	{
		public static T SetEase<T>(this T t, Ease ease) where T : Tween
		{
			t.ease = ease;
			return t;
		}

		public static T OnComplete<T>(this T t, TweenCallback action) where T : Tween
		{
			t.onComplete = action;
			return t;
		}
	}

	public static class ShortcutExtensions
	{
		internal static Vector3 Lerp(Vector3 a, Vector3 b, float k)
		{
			return new Vector3(a.x + (b.x - a.x) * k, a.y + (b.y - a.y) * k, a.z + (b.z - a.z) * k);
		}

		// A damped oscillation from 0 through 1 (the punch) and back to 0 at the end; elasticity scales the swing back.
		static float Punch(float k, int vibrato, float elasticity)
		{
			float s = MathF.Sin(k * vibrato * MathF.PI) * (1 - k);
			return s < 0 ? s * elasticity : s;
		}

		/// <summary>
		/// snapping is ignored here and in the X and Y variants; DOTween rounds the values to whole
		/// numbers when it is true.
		/// </summary>
		public static Tweener DOLocalMove(this Transform t, Vector3 to, float duration, bool snapping = false)
		{
			return new Tweener(t, duration, () =>
			{
				Vector3 a = t.localPosition;
				return k => t.localPosition = Lerp(a, to, k);
			});
		}

		public static Tweener DOLocalMoveX(this Transform t, float to, float duration, bool snapping = false)
		{
			return new Tweener(t, duration, () =>
			{
				float a = t.localPosition.x;
				return k => t.localPosition = new Vector3(a + (to - a) * k, t.localPosition.y, t.localPosition.z);
			});
		}

		public static Tweener DOLocalMoveY(this Transform t, float to, float duration, bool snapping = false)
		{
			return new Tweener(t, duration, () =>
			{
				float a = t.localPosition.y;
				return k => t.localPosition = new Vector3(t.localPosition.x, a + (to - a) * k, t.localPosition.z);
			});
		}

		public static Tweener DOScale(this Transform t, Vector3 to, float duration)
		{
			return new Tweener(t, duration, () =>
			{
				Vector3 a = t.localScale;
				return k => t.localScale = Lerp(a, to, k);
			});
		}

		public static Tweener DOScaleX(this Transform t, float to, float duration)
		{
			return new Tweener(t, duration, () =>
			{
				float a = t.localScale.x;
				return k => t.localScale = new Vector3(a + (to - a) * k, t.localScale.y, t.localScale.z);
			});
		}

		// Interpolates the euler angles directly (Fast is treated like FastBeyond360); LocalAxisAdd adds to the current angles.
		public static Tweener DORotate(this Transform t, Vector3 to, float duration, RotateMode mode = RotateMode.Fast)
		{
			return new Tweener(t, duration, () =>
			{
				Vector3 a = t.eulerAngles;
				Vector3 b = mode == RotateMode.LocalAxisAdd ? new Vector3(a.x + to.x, a.y + to.y, a.z + to.z) : to;
				return k => t.eulerAngles = Lerp(a, b, k);
			});
		}

		public static Tweener DOPunchScale(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			return new Tweener(t, duration, () =>
			{
				Vector3 a = t.localScale;
				Vector3 b = new Vector3(a.x + punch.x, a.y + punch.y, a.z + punch.z);
				return k => t.localScale = Lerp(a, b, Punch(k, vibrato, elasticity));
			});
		}

		public static Tweener DOPunchRotation(this Transform t, Vector3 punch, float duration, int vibrato = 10, float elasticity = 1)
		{
			return new Tweener(t, duration, () =>
			{
				Vector3 a = t.eulerAngles;
				Vector3 b = new Vector3(a.x + punch.x, a.y + punch.y, a.z + punch.z);
				return k => t.eulerAngles = Lerp(a, b, Punch(k, vibrato, elasticity));
			});
		}
	}

	public static class DOTweenModuleUI
	{
		public static Tweener DOColor(this Graphic g, Color to, float duration)
		{
			return new Tweener(g, duration, () =>
			{
				Color a = g.color;
				return k => g.color = Color.Lerp(a, to, k);
			});
		}

		public static Tweener DOFillAmount(this Image image, float to, float duration)
		{
			return new Tweener(image, duration, () =>
			{
				float a = image.fillAmount;
				return k => image.fillAmount = a + (to - a) * k;
			});
		}

		public static Tweener DOFade(this CanvasGroup group, float to, float duration)
		{
			return new Tweener(group, duration, () =>
			{
				float a = group.alpha;
				return k => group.alpha = a + (to - a) * k;
			});
		}
	}
}

namespace DG.Tweening.Plugins
{
	static class PluginsNamespace
	{
	}
}

namespace DG.Tweening.Plugins.Options
{
	static class OptionsNamespace
	{
	}
}
