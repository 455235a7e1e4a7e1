// Stand-in for Unity's UnityEngine.Transform and RectTransform: ordered children, paths, plain (unrotated, unscaled) positions.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform parent_;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = Vector3.one;
		public Vector3 localEulerAngles;

		public Transform parent { get { return parent_; } set { SetParent(value); } }
		internal Transform root { get { return parent_ == null ? this : parent_.root; } }
		public int childCount { get { return children.Count; } }
		public Transform GetChild(int index) { return children[index]; }
		public IEnumerator GetEnumerator() { return children.ToArray().GetEnumerator(); }

		public Vector3 position
		{
			get { return parent_ == null ? localPosition : parent_.position + localPosition; }
			set { localPosition = parent_ == null ? value : value - parent_.position; }
		}

		// Rotation is kept per object and does not compose with the parents'.
		public Vector3 eulerAngles { get { return localEulerAngles; } set { localEulerAngles = value; } }
		public Quaternion rotation { get { return Quaternion.Euler(localEulerAngles); } set { localEulerAngles = value.eulerAngles; } }

		// The local position is kept as it is, whatever worldPositionStays says.
		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			bool was = gameObject.activeInHierarchy;
			if (parent_ != null) parent_.children.Remove(this);
			parent_ = p;
			if (p != null) p.children.Add(this);
			if (was != gameObject.activeInHierarchy) GameObject.Notify(gameObject, !was);
		}

		public void SetAsFirstSibling() { SetSiblingIndex(0); }
		public void SetAsLastSibling() { SetSiblingIndex(int.MaxValue); }
		/// <summary>
		/// A root object always gives 0 here, while Unity gives its place among the scene's root
		/// objects.
		/// </summary>
		public int GetSiblingIndex() { return parent_ == null ? 0 : parent_.children.IndexOf(this); }

		void SetSiblingIndex(int i)
		{
			// A root object keeps its place here, unlike Unity, which reorders it among the
			// scene's roots.
			if (parent_ == null) return;
			parent_.children.Remove(this);
			parent_.children.Insert(System.Math.Min(i, parent_.children.Count), this);
		}

		// Relative path; missing children are made, except names ending in "(Clone)", which give null.
		public Transform Find(string path)
		{
			Transform t = this;
			foreach (string n in path.Split('/'))
			{
				Transform next = null;
				foreach (Transform ch in t.children)
					if (ch.name == n) { next = ch; break; }
				if (next == null)
				{
					if (n.EndsWith("(Clone)")) return null;
					next = new GameObject(n).transform;
					next.SetParent(t);
				}
				t = next;
			}
			return t;
		}

		public Transform FindChild(string path) { return Find(path); }
	}

	public class RectTransform : Transform
	{
		public Vector2 sizeDelta;
		public Vector2 anchoredPosition
		{
			get { return localPosition; }
			set { localPosition = new Vector3(value.x, value.y, localPosition.z); }
		}
	}
}
