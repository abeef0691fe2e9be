// Stand-in for Unity's Transform (UnityEngine): a real parent/child hierarchy with local and world position, rotation and scale.
using System.Collections.Generic;

namespace UnityEngine {

	public class Transform : Component {
		Vector3 m_localPosition;
		Quaternion m_localRotation = Quaternion.identity;
		Vector3 m_localScale = Vector3.one;
		Transform m_parent;
		internal readonly List<Transform> children = new List<Transform>();

		internal Transform () {}

		internal void CopyLocal (Transform t) {
			m_localPosition = t.m_localPosition;
			m_localRotation = t.m_localRotation;
			m_localScale = t.m_localScale;
		}

		public Vector3 localPosition { get { return m_localPosition; } set { m_localPosition = value; } }
		public Quaternion localRotation { get { return m_localRotation; } set { m_localRotation = value; } }
		public Vector3 localScale { get { return m_localScale; } set { m_localScale = value; } }
		public Vector3 localEulerAngles { get { return m_localRotation.eulerAngles; } set { m_localRotation = Quaternion.Euler(value); } }

		public Vector3 position {
			get { return m_parent == null ? m_localPosition : m_parent.TransformPoint(m_localPosition); }
			set { m_localPosition = m_parent == null ? value : m_parent.InverseTransformPoint(value); }
		}
		public Quaternion rotation {
			get { return m_parent == null ? m_localRotation : m_parent.rotation * m_localRotation; }
			set { m_localRotation = m_parent == null ? value : Quaternion.Inverse(m_parent.rotation) * value; }
		}
		public Vector3 eulerAngles { get { return rotation.eulerAngles; } set { rotation = Quaternion.Euler(value); } }
		public Vector3 lossyScale { get { return m_parent == null ? m_localScale : Vector3.Scale(m_parent.lossyScale, m_localScale); } }

		public Vector3 forward { get { return rotation * Vector3.forward; } set { rotation = Quaternion.LookRotation(value); } }
		public Vector3 right { get { return rotation * Vector3.right; } }
		/// <summary>
		/// Unity also lets right and up be set, by a FromToRotation from the matching axis. In this
		/// stub only forward has a setter.
		/// </summary>
		public Vector3 up { get { return rotation * Vector3.up; } }

		// ---- hierarchy ----
		public Transform parent { get { return m_parent; } set { SetParent(value, true); } }
		public void SetParent (Transform parent) { SetParent(parent, true); }
		public void SetParent (Transform parent, bool worldPositionStays) {
			if (parent == m_parent) return;
			Vector3 p = position, s = lossyScale;
			Quaternion r = rotation;
			SetParentRaw(parent);
			if (!worldPositionStays) return;
			position = p;
			rotation = r;
			if (parent != null) {
				Vector3 ps = parent.lossyScale;
				m_localScale = new Vector3(ps.x == 0f ? s.x : s.x / ps.x, ps.y == 0f ? s.y : s.y / ps.y, ps.z == 0f ? s.z : s.z / ps.z);
			} else m_localScale = s;
		}
		internal void SetParentRaw (Transform parent) {
			if (m_parent != null) m_parent.children.Remove(this);
			m_parent = parent;
			if (parent != null) parent.children.Add(this);
		}
		public Transform root { get { Transform t = this; while (t.m_parent != null) t = t.m_parent; return t; } }
		public int childCount { get { return children.Count; } }
		/// <summary>
		/// An index outside 0..childCount-1 throws the List's ArgumentOutOfRangeException here.
		/// Unity throws a UnityException reporting the child is out of bounds.
		/// </summary>
		public Transform GetChild (int index) { return children[index]; }
		// the direct children as an array (not Unity API; the game calls it)
		public Transform[] Children () { return children.ToArray(); }

		// a child by name, or by path "a/b/c"
		public Transform Find (string name) {
			Transform t = this;
			foreach (string part in name.Split('/')) {
				Transform next = null;
				foreach (Transform c in t.children) if (c.name == part) { next = c; break; }
				if (next == null) return null;
				t = next;
			}
			return t;
		}
		public Transform FindChild (string name) { return Find(name); }
		internal Transform FindDeep (string name) {
			foreach (Transform c in children) if (c.name == name) return c;
			foreach (Transform c in children) {
				Transform r = c.FindDeep(name);
				if (r != null) return r;
			}
			return null;
		}

		// ---- space conversions ----
		public Vector3 TransformPoint (Vector3 p) {
			Vector3 v = m_localPosition + m_localRotation * Vector3.Scale(m_localScale, p);
			return m_parent == null ? v : m_parent.TransformPoint(v);
		}
		public Vector3 TransformPoint (float x, float y, float z) { return TransformPoint(new Vector3(x, y, z)); }
		public Vector3 InverseTransformPoint (Vector3 p) {
			Vector3 v = Quaternion.Inverse(m_localRotation) * ((m_parent == null ? p : m_parent.InverseTransformPoint(p)) - m_localPosition);
			return new Vector3(m_localScale.x == 0f ? 0f : v.x / m_localScale.x, m_localScale.y == 0f ? 0f : v.y / m_localScale.y, m_localScale.z == 0f ? 0f : v.z / m_localScale.z);
		}
		public Vector3 InverseTransformPoint (float x, float y, float z) { return InverseTransformPoint(new Vector3(x, y, z)); }
		public Vector3 TransformDirection (Vector3 d) { return rotation * d; }
		public Vector3 TransformDirection (float x, float y, float z) { return TransformDirection(new Vector3(x, y, z)); }
		public Vector3 InverseTransformDirection (Vector3 d) { return Quaternion.Inverse(rotation) * d; }
		public Vector3 InverseTransformDirection (float x, float y, float z) { return InverseTransformDirection(new Vector3(x, y, z)); }

		// ---- movement ----
		public void Rotate (Vector3 eulerAngles) { Rotate(eulerAngles, Space.Self); }
		public void Rotate (Vector3 eulerAngles, Space relativeTo) {
			Quaternion q = Quaternion.Euler(eulerAngles);
			if (relativeTo == Space.Self) m_localRotation = m_localRotation * q;
			else rotation = q * rotation;
		}
		public void Rotate (float xAngle, float yAngle, float zAngle) { Rotate(new Vector3(xAngle, yAngle, zAngle), Space.Self); }
		public void Rotate (float xAngle, float yAngle, float zAngle, Space relativeTo) { Rotate(new Vector3(xAngle, yAngle, zAngle), relativeTo); }
		public void Rotate (Vector3 axis, float angle) { Rotate(axis, angle, Space.Self); }
		public void Rotate (Vector3 axis, float angle, Space relativeTo) {
			if (relativeTo == Space.Self) m_localRotation = m_localRotation * Quaternion.AngleAxis(angle, axis);
			else rotation = Quaternion.AngleAxis(angle, axis) * rotation;
		}
		public void Translate (Vector3 translation) { Translate(translation, Space.Self); }
		public void Translate (Vector3 translation, Space relativeTo) {
			position += relativeTo == Space.Self ? TransformDirection(translation) : translation;
		}
		public void Translate (float x, float y, float z) { Translate(new Vector3(x, y, z), Space.Self); }
		public void Translate (float x, float y, float z, Space relativeTo) { Translate(new Vector3(x, y, z), relativeTo); }
		public void Translate (Vector3 translation, Transform relativeTo) {
			position += relativeTo == null ? translation : relativeTo.TransformDirection(translation);
		}
		public void LookAt (Vector3 worldPosition) { LookAt(worldPosition, Vector3.up); }
		public void LookAt (Vector3 worldPosition, Vector3 worldUp) {
			Vector3 d = worldPosition - position;
			if (d != Vector3.zero) rotation = Quaternion.LookRotation(d, worldUp);
		}
		public void LookAt (Transform target) { if (target != null) LookAt(target.position, Vector3.up); }
		public void LookAt (Transform target, Vector3 worldUp) { if (target != null) LookAt(target.position, worldUp); }
	}
}
