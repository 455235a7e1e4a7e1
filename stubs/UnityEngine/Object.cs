// Stand-in for Unity's UnityEngine.Object: name, deferred Destroy, DontDestroyOnLoad, Instantiate (hierarchy copy), Unity's null rule.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed;

		public virtual string name { get { return _name; } set { _name = value; } }

		static bool Dead(Object o) { return ReferenceEquals(o, null) || o.destroyed; }
		public static bool operator ==(Object a, Object b) { return Dead(a) || Dead(b) ? Dead(a) && Dead(b) : ReferenceEquals(a, b); }
		public static bool operator !=(Object a, Object b) { return !(a == b); }
		public static implicit operator bool(Object o) { return !Dead(o); }
		public override bool Equals(object o) { return o is Object x ? this == x : o == null && destroyed; }
		public override int GetHashCode() { return base.GetHashCode(); }

		public static void Destroy(Object o)
		{
			if (!Dead(o)) Engine.toDestroy.Add(o);
		}

		public static void DontDestroyOnLoad(Object o)
		{
			GameObject g = o is Component c ? c.gameObject : o as GameObject;
			// A child object marks its root as kept here, whereas Unity only warns that
			// DontDestroyOnLoad works for root objects.
			if (g != null) g.transform.root.gameObject.keep = true;
		}

		public static T Instantiate<T>(T original) where T : Object
		{
			Transform t = original is Component c ? c.transform : (original as GameObject).transform;
			return Instantiate(original, t.position, t.rotation);
		}

		public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
		{
			GameObject src = original is Component c ? c.gameObject : original as GameObject;
			var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject g = Copy(src, null, map);
			g.name = src.name + "(Clone)";
			g.transform.localPosition = position;
			g.transform.rotation = rotation;
			foreach (Object o in map.Values)
				if (o is MonoBehaviour) Repoint(o, map);
			if (g.activeInHierarchy) GameObject.Notify(g, true);
			return (T)map[original];
		}

		static GameObject Copy(GameObject o, Transform parent, Dictionary<Object, Object> map)
		{
			var t = (RectTransform)o.transform.MemberwiseClone();
			var g = new GameObject(o.name, t) { tag = o.tag, active = o.active };
			map[o] = g;
			map[o.transform] = t;
			if (parent != null) t.SetParent(parent);
			for (int i = 1; i < o.comps.Count; i++)
			{
				// Every field is copied, private and non-serialized ones included, while Unity's
				// Instantiate copies only serialized fields and leaves the rest at their initial
				// values.
				var c = (Component)o.comps[i].MemberwiseClone();
				c.go = g;
				if (c is MonoBehaviour m)
				{
					m.awoken = m.started = m.on = false;
					Engine.behaviours.Add(m);
				}
				g.comps.Add(c);
				map[o.comps[i]] = c;
			}
			foreach (Transform ch in o.transform.children) Copy(ch.gameObject, t, map);
			return g;
		}

		static readonly Dictionary<Type, List<FieldInfo>> refFields = new Dictionary<Type, List<FieldInfo>>();

		// Points fields that refer into the original hierarchy at the copies; arrays and lists get their own copy.
		static void Repoint(Object c, Dictionary<Object, Object> map)
		{
			Type type = c.GetType();
			if (!refFields.TryGetValue(type, out List<FieldInfo> fields))
			{
				fields = new List<FieldInfo>();
				for (Type t = type; t != typeof(MonoBehaviour); t = t.BaseType)
					foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						if (typeof(Object).IsAssignableFrom(f.FieldType) || f.FieldType.IsArray || f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
							fields.Add(f);
				refFields[type] = fields;
			}
			Func<object, object> to = v => v is Object o && map.TryGetValue(o, out Object n) ? n : v;
			foreach (FieldInfo f in fields)
			{
				object v = f.GetValue(c);
				if (v is Object)
					f.SetValue(c, to(v));
				else if (v is Array a)
				{
					var b = (Array)a.Clone();
					if (b.Rank == 1)
						for (int i = 0; i < b.Length; i++) b.SetValue(to(b.GetValue(i)), i);
					f.SetValue(c, b);
				}
				else if (v is IList l)
				{
					var n = (IList)Activator.CreateInstance(f.FieldType);
					foreach (object e in l) n.Add(to(e));
					f.SetValue(c, n);
				}
			}
		}
	}
}
