// Stand-in for Unity's UnityEngine.MonoBehaviour, Coroutine and WaitForSeconds: lifecycle state, coroutines and Invoke on game time.
using System;
using System.Collections;

namespace UnityEngine
{
	public class MonoBehaviour : Component
	{
		bool _enabled = true;
		internal bool awoken, started, on;

		public bool enabled
		{
			get { return _enabled; }
			set
			{
				_enabled = value;
				if (!awoken || !go.activeInHierarchy) return;
				if (value) Wake();
				else Sleep();
			}
		}

		internal void Wake()
		{
			if (!awoken)
			{
				awoken = true;
				Engine.Call(this, "Awake");
			}
			if (_enabled && !on && !destroyed && go.activeInHierarchy)
			{
				on = true;
				Engine.Call(this, "OnEnable");
			}
		}

		internal void Sleep()
		{
			if (!go.activeInHierarchy) StopAllCoroutines();
			if (!on) return;
			on = false;
			Engine.Call(this, "OnDisable");
		}

		// The first step runs at once, as in Unity.
		public Coroutine StartCoroutine(IEnumerator routine)
		{
			var c = new Coroutine { owner = this, e = routine };
			if (!go.activeInHierarchy)
			{
				Debug.LogError("Coroutine couldn't be started because the the game object '" + name + "' is inactive!");
				// Unity logs this error and returns null; this stub hands back a Coroutine already
				// marked done.
				c.done = true;
				return c;
			}
			Engine.coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(Coroutine routine)
		{
			if (routine != null) routine.done = true;
		}

		public void StopAllCoroutines()
		{
			foreach (Coroutine c in Engine.coroutines)
				if (c.owner == this) c.done = true;
		}

		public void Invoke(string methodName, float time) { InvokeRepeating(methodName, time, 0); }

		// A repeat rate of 0 or less calls once.
		public void InvokeRepeating(string methodName, float time, float repeatRate)
		{
			Engine.invokes.Add(new Engine.Invocation { owner = this, method = methodName, next = Engine.now + time, rate = repeatRate });
		}

		public void CancelInvoke() { Engine.invokes.RemoveAll(v => v.owner == this); }
	}

	public class YieldInstruction { }

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour owner;
		internal IEnumerator e;
		internal bool done;
		internal int frame = -1;
		object wait;
		double until;

		internal bool Ready { get { return wait is Coroutine c ? c.done : wait is WWW w ? w.isDone : Engine.now + 1e-6 >= until; } }

		internal void Step()
		{
			frame = Engine.frameCount;
			wait = null;
			until = 0;
			try
			{
				if (!e.MoveNext()) { done = true; return; }
			}
			catch (Exception x)
			{
				done = true;
				Engine.Report(x);
				return;
			}
			object y = e.Current;
			if (y is WaitForSeconds s) until = Engine.now + s.seconds;
			else if (y is IEnumerator n) wait = owner.StartCoroutine(n);
			else if (y is Coroutine || y is WWW) wait = y;
		}
	}
}
