// Stand-in for Unity's UnityEngine.GameObject and Component: components, active state, Find by path (creating missing objects), SendMessage.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> comps = new List<Component>();
		internal bool active = true, keep, prefab;
		readonly RectTransform tr;
		public string tag = "Untagged";

		public GameObject(string name) : this(name, new RectTransform()) { }

		internal GameObject(string name, RectTransform t)
		{
			this.name = name;
			tr = t;
			t.go = this;
			t.parent_ = null;
			t.children = new List<Transform>();
			comps.Add(t);
			Engine.objects.Add(this);
		}

		public Transform transform { get { return tr; } }
		public GameObject gameObject { get { return this; } }
		public bool activeSelf { get { return active; } }
		public bool activeInHierarchy { get { return active && (tr.parent_ == null ? !prefab : tr.parent_.gameObject.activeInHierarchy); } }

		public void SetActive(bool value)
		{
			if (active == value) return;
			bool was = activeInHierarchy;
			active = value;
			if (was != activeInHierarchy) Notify(this, value);
		}

		// Runs Awake/OnEnable (on) or OnDisable (off) over an object and its active children.
		internal static void Notify(GameObject g, bool on)
		{
			foreach (Component c in g.comps.ToArray())
				if (c is MonoBehaviour m && !m.destroyed)
				{
					if (on) m.Wake();
					else m.Sleep();
				}
			foreach (Transform ch in g.tr.children.ToArray())
				if (ch.gameObject.active) Notify(ch.gameObject, on);
		}

		public T GetComponent<T>()
		{
			foreach (Component c in comps)
				if (c is T t) return t;
			Type type = typeof(T);
			// When the object has no such component, this stub adds a new one if T is a concrete
			// component type from a UnityEngine namespace, unlike Unity, which gives null instead
			// of adding anything.
			if (type.Namespace != null && type.Namespace.StartsWith("UnityEngine") && typeof(Component).IsAssignableFrom(type) && !type.IsAbstract)
				return (T)(object)Add((Component)Activator.CreateInstance(type));
			return default(T);
		}

		public T GetComponentInChildren<T>()
		{
			foreach (Component c in comps)
				if (c is T t) return t;
			foreach (Transform ch in tr.children)
				if (ch.gameObject.active)
				{
					T t = ch.gameObject.GetComponentInChildren<T>();
					if (t != null) return t;
				}
			return default(T);
		}

		public T AddComponent<T>() where T : Component, new()
		{
			return (T)Add(new T());
		}

		Component Add(Component c)
		{
			c.go = this;
			comps.Add(c);
			if (c is MonoBehaviour m)
			{
				Engine.behaviours.Add(m);
				if (activeInHierarchy) m.Wake();
			}
			return c;
		}

		public void SendMessage(string methodName, object value = null)
		{
			// A name that no component answers passes silently here, while Unity's SendMessage,
			// with its default RequireReceiver option, logs an error.
			foreach (Component c in comps.ToArray())
				if (c is MonoBehaviour) Engine.Call(c, methodName, value);
		}

		internal static IEnumerable<GameObject> Roots()
		{
			foreach (GameObject g in Engine.objects.ToArray())
				if (g.tr.parent_ == null && !g.prefab) yield return g;
		}

		public T[] GetComponents<T>() { return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.OfType<T>(comps)); }

		static GameObject Search(Transform t, string name)
		{
			if (t.name == name) return t.gameObject;
			foreach (Transform ch in t.children)
			{
				GameObject g = Search(ch, name);
				if (g != null) return g;
			}
			return null;
		}

		// A single name is looked for in the whole scene; a path starts at a root. Missing objects are made, except "(Clone)" ones.
		public static GameObject Find(string path)
		{
			int slash = path.IndexOf('/');
			string first = slash < 0 ? path : path.Substring(0, slash);
			Transform t = null;
			// Inactive objects match too, unlike Unity's GameObject.Find, which returns only
			// active objects.
			foreach (GameObject r in Roots())
			{
				GameObject g = slash < 0 ? Search(r.tr, first) : r.name == first ? r : null;
				if (g != null) { t = g.tr; break; }
			}
			if (t == null)
			{
				if (first.EndsWith("(Clone)")) return null;
				t = new GameObject(first).tr;
			}
			if (slash >= 0) t = t.Find(path.Substring(slash + 1));
			return t == null ? null : t.gameObject;
		}
	}

	public class Component : Object
	{
		internal GameObject go;
		public GameObject gameObject { get { return go; } }
		public Transform transform { get { return go.transform; } }
		public override string name { get { return go.name; } set { go.name = value; } }
		public T GetComponent<T>() { return go.GetComponent<T>(); }
	}
}
