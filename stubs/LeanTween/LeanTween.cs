// Stand-in for LeanTween: colour tweens of a UI Graphic on game time (Engine.onFrame), with tags, ease and ping-pong loops.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public enum LeanTweenType { linear, easeInExpo }

public class LTDescr
{
	internal Graphic graphic;
	internal Color from, to;
	internal float time, elapsed;
	internal string tag;
	internal bool started, pingPong;
	internal LeanTweenType ease;
	internal Action<object> onComplete;

	public LTDescr setTag(string tag)
	{
		this.tag = tag;
		return this;
	}

	public LTDescr setOnComplete(Action<object> onComplete)
	{
		this.onComplete = onComplete;
		return this;
	}

	public LTDescr setEase(LeanTweenType ease)
	{
		this.ease = ease;
		return this;
	}

	// Back and forth forever, until cancelled.
	public LTDescr setLoopPingPong()
	{
		pingPong = true;
		return this;
	}

	// Returns true when the tween has ended.
	internal bool Step(float dt)
	{
		if (!started)
		{
			started = true;
			from = graphic.color;
		}
		elapsed += dt;
		float c = time > 0 ? elapsed / time : 1f;
		float p = pingPong ? (c % 2 <= 1 ? c % 2 : 2 - c % 2) : Math.Min(1f, c);
		float k = ease == LeanTweenType.easeInExpo ? (p <= 0 ? 0 : MathF.Pow(2, 10 * (p - 1))) : p;
		graphic.color = Color.Lerp(from, to, k);
		return !pingPong && p >= 1;
	}
}

public static class LeanTween
{
	static List<LTDescr> tweens;

	public static LTDescr color(RectTransform rectTransform, Color to, float time)
	{
		if (tweens == null)
		{
			tweens = new List<LTDescr>();
			Engine.onFrame += Tick;
		}
		LTDescr d = new LTDescr { graphic = rectTransform.GetComponent<Graphic>(), to = to, time = time };
		tweens.Add(d);
		return d;
	}

	// Stops every tween with this tag; their callbacks do not run.
	public static void cancel(string tag)
	{
		if (tweens != null)
			tweens.RemoveAll(d => d.tag == tag);
	}

	static void Tick(float dt)
	{
		foreach (LTDescr d in tweens.ToArray())
		{
			if (!tweens.Contains(d))
				continue;
			if (d.graphic == null)
				tweens.Remove(d);
			else if (d.Step(dt))
			{
				tweens.Remove(d);
				if (d.onComplete != null)
					d.onComplete(null);
			}
		}
	}
}
