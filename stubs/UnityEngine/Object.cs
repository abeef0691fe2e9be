// Stand-in for Unity's Object (UnityEngine): name, "fake null" once destroyed, Instantiate as a deep copy, Destroy at the end of the frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

	public class Object {
		static int nextId = 1;
		int instanceId = nextId++;
		string m_name = "";
		internal bool destroyed;
		internal bool dontDestroyOnLoad;
		public HideFlags hideFlags;

		public string name { get { return GetName(); } set { SetName(value); } }
		internal virtual string GetName () { return m_name; }
		internal virtual void SetName (string value) { m_name = value; }

		public override int GetHashCode () { return instanceId; }
		public override bool Equals (object other) { return Same(this, other as Object) && (other == null || other is Object); }
		public override string ToString () { return name + " (" + GetType().FullName + ")"; }

		static bool Same (Object a, Object b) {
			bool an = (object)a == null || a.destroyed, bn = (object)b == null || b.destroyed;
			if (an || bn) return an && bn;
			return ReferenceEquals(a, b);
		}
		public static bool operator == (Object a, Object b) { return Same(a, b); }
		public static bool operator != (Object a, Object b) { return !Same(a, b); }
		public static implicit operator bool (Object o) { return (object)o != null && !o.destroyed; }

		// ---- Instantiate ----
		public static Object Instantiate (Object original) { return Clone(original, null, null); }
		public static Object Instantiate (Object original, Vector3 position, Quaternion rotation) { return Clone(original, position, rotation); }

		static Object Clone (Object original, Vector3? position, Quaternion? rotation) {
			if ((object)original == null) throw new ArgumentException("The Object you want to instantiate is null.");
			GameObject go = original as GameObject;
			Component comp = original as Component;
			if (go == null && comp != null) go = comp.gameObject;
			if (go == null) {
				Object o = original.CloneMemberwise();
				o.destroyed = false;
				o.instanceId = nextId++;
				o.dontDestroyOnLoad = false;
				o.m_name = original.m_name + "(Clone)";
				return o;
			}
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			GameObject clone = CloneGameObject(go, map);
			clone.name = go.name + "(Clone)";
			foreach (var pair in new List<KeyValuePair<object, object>>(map)) {
				Component src = pair.Key as Component;
				if (src != null && !(src is Transform)) CopyFields(src, (Component)pair.Value, map);
			}
			if (position.HasValue) clone.transform.position = position.Value;
			if (rotation.HasValue) clone.transform.rotation = rotation.Value;
			clone.AddToScene();
			clone.Awaken();
			if (comp != null) return (Object)map[comp];
			return clone;
		}

		protected virtual Object CloneMemberwise () { return (Object)MemberwiseClone(); }

		static GameObject CloneGameObject (GameObject src, Dictionary<object, object> map) {
			GameObject g = new GameObject(src.name, false);
			g.tag = src.tag;
			g.layer = src.layer;
			g.activeSelf = src.activeSelf;
			map[src] = g;
			Transform st = src.transform;
			g.transform.CopyLocal(st);
			map[st] = g.transform;
			foreach (Component c in src.components) {
				if (c is Transform) continue;
				Component nc = Component.Create(c.GetType());
				map[c] = nc;
				g.Attach(nc);
			}
			foreach (Transform child in st.children) {
				GameObject cg = CloneGameObject(child.gameObject, map);
				cg.transform.SetParentRaw(g.transform);
			}
			return g;
		}

		static readonly Dictionary<Type, FieldInfo[]> fieldCache = new Dictionary<Type, FieldInfo[]>();

		// the fields a copy carries: every instance field below the engine's own bookkeeping classes
		internal static FieldInfo[] CopiedFields (Type t) {
			FieldInfo[] r;
			if (fieldCache.TryGetValue(t, out r)) return r;
			var list = new List<FieldInfo>();
			// Takes every instance field, including private fields without SerializeField and
			// NonSerialized ones, so a copy here carries values that Unity, which copies only
			// serialized fields, would leave at their defaults.
			for (Type k = t; k != null && k != typeof(MonoBehaviour) && k != typeof(Behaviour) && k != typeof(Component) && k != typeof(Object) && k != typeof(object); k = k.BaseType)
				foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					list.Add(f);
			r = list.ToArray();
			fieldCache[t] = r;
			return r;
		}

		static void CopyFields (Component src, Component dst, Dictionary<object, object> map) {
			Behaviour sb = src as Behaviour;
			if (sb != null) ((Behaviour)dst).m_enabled = sb.m_enabled;
			foreach (FieldInfo f in CopiedFields(src.GetType())) {
				object v = f.GetValue(src);
				if (!Plain(v)) f.SetValue(dst, CopyValue(v, map));
			}
		}

		// a plain object (a Dictionary, a delegate, a class that is not [Serializable]) is not carried over: the copy keeps
		// the one its own constructor made, as Unity's serializer would, so prefab and copies never share one
		static bool Plain (object v) {
			if (v == null || v is Object || v is string || v is Array) return false;
			Type t = v.GetType();
			if (t.IsValueType || t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) return false;
			return !Serialized(t);
		}
		static bool Serialized (Type t) { return t.IsClass && t.IsDefined(typeof(SerializableAttribute), false) && !typeof(Delegate).IsAssignableFrom(t) && !(t.Namespace ?? "").StartsWith("System"); }

		static object CopyValue (object v, Dictionary<object, object> map) {
			if (v == null || v is string || v.GetType().IsPrimitive || v.GetType().IsEnum) return v;
			object m;
			if (map.TryGetValue(v, out m)) return m;
			if (v is Object) return v;
			Array a = v as Array;
			if (a != null) {
				Array na = (Array)a.Clone();
				map[v] = na;
				// A multi-dimensional array is cloned without copying its elements one by one, so
				// the copy shares their referenced objects; Unity does not serialize such arrays,
				// so its copy would not carry them over.
				if (a.Rank == 1) for (int i = 0; i < na.Length; i++) na.SetValue(CopyValue(a.GetValue(i), map), i);
				return na;
			}
			Type t = v.GetType();
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList nl = (IList)Activator.CreateInstance(t);
				map[v] = nl;
				foreach (object e in (IList)v) nl.Add(CopyValue(e, map));
				return nl;
			}
			if (Serialized(t)) {
				object n = RuntimeHelpers.GetUninitializedObject(t);
				map[v] = n;
				for (Type k = t; k != null && k != typeof(object); k = k.BaseType)
					foreach (FieldInfo f in k.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
						f.SetValue(n, CopyValue(f.GetValue(v), map));
				return n;
			}
			return v;
		}

		// ---- Destroy ----
		public static void Destroy (Object obj) { Destroy(obj, 0f); }
		public static void Destroy (Object obj, float t) {
			if ((object)obj == null || obj.destroyed) return;
			EngineHost.ScheduleDestroy(obj, t);
		}
		public static void DestroyImmediate (Object obj) {
			if ((object)obj == null || obj.destroyed) return;
			obj.DestroyNow();
		}
		internal virtual void DestroyNow () { destroyed = true; }

		public static void DontDestroyOnLoad (Object target) {
			if ((object)target == null) return;
			GameObject go = target as GameObject;
			Component c = target as Component;
			if (go == null && c != null) go = c.gameObject;
			// For an object that is not a root, the root is marked and kept here, where Unity only
			// logs a warning that DontDestroyOnLoad works for root objects.
			if (go != null) go.transform.root.gameObject.dontDestroyOnLoad = true;
			else target.dontDestroyOnLoad = true;
		}

		// ---- Find ----
		public static Object FindObjectOfType (Type type) {
			Object[] all = FindObjectsOfType(type);
			return all.Length > 0 ? all[0] : null;
		}
		public static Object[] FindObjectsOfType (Type type) {
			var r = new List<Object>();
			foreach (GameObject g in EngineHost.objects) {
				if (!g.activeInHierarchy) continue;
				if (type.IsInstanceOfType(g)) r.Add(g);
				foreach (Component c in g.components) if (type.IsInstanceOfType(c)) r.Add(c);
			}
			return r.ToArray();
		}
	}
}
