// Stand-in for Unity's GameObject (UnityEngine): components, tag, layer, active state, Find by name/tag, messages.
using System;
using System.Collections.Generic;

namespace UnityEngine {

	public sealed class GameObject : Object {
		internal readonly List<Component> components = new List<Component>();
		internal bool inScene;
		Transform m_transform;
		public string tag = "Untagged";
		/// <summary>
		/// Any int is accepted here, while Unity reports an error for a layer outside 0 to 31.
		/// </summary>
		public int layer;
		internal bool m_activeSelf = true;

		public GameObject () : this("New Game Object") {}
		public GameObject (string name) : this(name, true) {}
		public GameObject (string name, params Type[] components) : this(name, true) {
			foreach (Type t in components) AddComponent(t);
		}
		internal GameObject (string name, bool scene) {
			this.name = name;
			m_transform = new Transform();
			Attach(m_transform);
			if (scene) AddToScene();
		}

		internal void AddToScene () {
			inScene = true;
			EngineHost.objects.Add(this);
			foreach (Transform c in m_transform.children) c.gameObject.AddToScene();
		}

		public Transform transform { get { return m_transform; } }
		public GameObject gameObject { get { return this; } }

		// ---- active state ----
		public bool activeSelf { get { return m_activeSelf; } internal set { m_activeSelf = value; } }
		public bool activeInHierarchy { get { return inScene && !destroyed && ActiveChain; } }
		internal bool ActiveChain {
			get {
				for (Transform t = m_transform; t != null; t = t.parent) if (!t.gameObject.m_activeSelf) return false;
				return true;
			}
		}
		public bool GetActive () { return m_activeSelf; }
		public void SetActive (bool value) {
			if (value == m_activeSelf) return;
			if (!value) {
				if (activeInHierarchy) Deactivate();
				m_activeSelf = false;
			} else {
				m_activeSelf = true;
				Awaken();
			}
		}

		// Awake/OnEnable for whatever just came alive in this hierarchy
		internal void Awaken () {
			if (!activeInHierarchy) return;
			foreach (Component c in components.ToArray()) c.ComeAlive();
			foreach (Transform t in m_transform.children.ToArray()) t.gameObject.Awaken();
		}
		void Deactivate () {
			foreach (Component c in components.ToArray()) c.GoDormant();
			foreach (Transform t in m_transform.children.ToArray()) if (t.gameObject.m_activeSelf) t.gameObject.Deactivate();
		}

		internal override void DestroyNow () {
			if (destroyed) return;
			foreach (Transform t in m_transform.children.ToArray()) t.gameObject.DestroyNow();
			foreach (Component c in components.ToArray()) c.DestroyNow();
			destroyed = true;
			m_transform.destroyed = true;
			if (m_transform.parent != null) m_transform.parent.children.Remove(m_transform);
			EngineHost.objects.Remove(this);
		}

		// ---- components ----
		internal void Attach (Component c) {
			c.m_gameObject = this;
			components.Add(c);
		}
		public T AddComponent<T> () where T : Component { return (T)AddComponent(typeof(T)); }
		public Component AddComponent (string className) {
			Type t = EngineHost.FindComponentType(className);
			if (t == null) { Debug.LogError("AddComponent: no class named " + className); return null; }
			return AddComponent(t);
		}
		public Component AddComponent (Type componentType) {
			if (componentType == typeof(Transform)) return m_transform;
			Component c = Component.Create(componentType);
			Attach(c);
			if (activeInHierarchy) c.ComeAlive();
			return c;
		}

		public T GetComponent<T> () { return (T)(object)GetComponent(typeof(T)); }
		public Component GetComponent (Type type) {
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) return c;
			return null;
		}
		public Component GetComponent (string type) {
			foreach (Component c in components) if (c.GetType().Name == type && !c.destroyed) return c;
			return null;
		}
		public T[] GetComponents<T> () { return Cast<T>(GetComponents(typeof(T))); }
		public Component[] GetComponents (Type type) {
			var r = new List<Component>();
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
			return r.ToArray();
		}
		public T GetComponentInChildren<T> () { return (T)(object)GetComponentInChildren(typeof(T)); }
		public Component GetComponentInChildren (Type type) {
			if (!ActiveChain) return null;
			Component c = GetComponent(type);
			if (c != null) return c;
			foreach (Transform t in m_transform.children) {
				c = t.gameObject.GetComponentInChildren(type);
				if (c != null) return c;
			}
			return null;
		}
		public T[] GetComponentsInChildren<T> () { return GetComponentsInChildren<T>(false); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return Cast<T>(GetComponentsInChildren(typeof(T), includeInactive)); }
		public Component[] GetComponentsInChildren (Type type) { return GetComponentsInChildren(type, false); }
		public Component[] GetComponentsInChildren (Type type, bool includeInactive) {
			var r = new List<Component>();
			if (includeInactive || ActiveChain) Collect(type, includeInactive, r);
			return r.ToArray();
		}
		void Collect (Type type, bool includeInactive, List<Component> r) {
			if (!includeInactive && !m_activeSelf) return;
			foreach (Component c in components) if (type.IsInstanceOfType(c) && !c.destroyed) r.Add(c);
			foreach (Transform t in m_transform.children) t.gameObject.Collect(type, includeInactive, r);
		}
		internal static T[] Cast<T> (Component[] a) {
			T[] r = new T[a.Length];
			for (int i = 0; i < a.Length; i++) r[i] = (T)(object)a[i];
			return r;
		}

		// the named transform anywhere under this object (not Unity API; the game calls it)
		public Transform FindTransform (string name) { return m_transform.FindDeep(name); }

		// ---- shortcuts ----
		public Rigidbody rigidbody { get { return GetComponent<Rigidbody>(); } }
		public Collider collider { get { return GetComponent<Collider>(); } }
		public Renderer renderer { get { return GetComponent<Renderer>(); } }
		public AudioSource audio { get { return GetComponent<AudioSource>(); } }
		public Camera camera { get { return GetComponent<Camera>(); } }
		public Light light { get { return GetComponent<Light>(); } }


		// ---- messages ----
		public void SendMessage (string methodName) { SendMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, object value) { SendMessage(methodName, value, SendMessageOptions.RequireReceiver); }
		public void SendMessage (string methodName, SendMessageOptions options) { SendMessage(methodName, null, options); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) {
			bool got = false;
			foreach (Component c in components.ToArray()) {
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && !mb.destroyed && Messages.Send(mb, methodName, value)) got = true;
			}
			if (!got && options == SendMessageOptions.RequireReceiver) Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}
		public void BroadcastMessage (string methodName) { BroadcastMessage(methodName, null, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string methodName, object parameter) { BroadcastMessage(methodName, parameter, SendMessageOptions.RequireReceiver); }
		public void BroadcastMessage (string methodName, SendMessageOptions options) { BroadcastMessage(methodName, null, options); }
		public void BroadcastMessage (string methodName, object parameter, SendMessageOptions options) {
			if (!activeInHierarchy) return;
			SendMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
			foreach (Transform t in m_transform.children.ToArray()) t.gameObject.BroadcastMessage(methodName, parameter, SendMessageOptions.DontRequireReceiver);
		}

		// ---- find ----
		public static GameObject Find (string name) {
			if (name == null) return null;
			if (name.IndexOf('/') >= 0) {
				string path = name.TrimStart('/');
				int slash = path.IndexOf('/');
				string first = slash < 0 ? path : path.Substring(0, slash);
				foreach (GameObject g in EngineHost.objects) {
					if (g.m_transform.parent != null || g.name != first || !g.activeInHierarchy) continue;
					if (slash < 0) return g;
					Transform t = g.m_transform.Find(path.Substring(slash + 1));
					if (t != null && t.gameObject.activeInHierarchy) return t.gameObject;
				}
				return null;
			}
			foreach (GameObject g in EngineHost.objects) if (g.name == name && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject FindWithTag (string tag) { return FindGameObjectWithTag(tag); }
		public static GameObject FindGameObjectWithTag (string tag) {
			// A tag that is not defined simply matches nothing here, so this gives null and
			// FindGameObjectsWithTag an empty array, unlike Unity, which throws for an undefined
			// tag.
			foreach (GameObject g in EngineHost.objects) if (g.tag == tag && g.activeInHierarchy) return g;
			return null;
		}
		public static GameObject[] FindGameObjectsWithTag (string tag) {
			var r = new List<GameObject>();
			foreach (GameObject g in EngineHost.objects) if (g.tag == tag && g.activeInHierarchy) r.Add(g);
			return r.ToArray();
		}
	}
}
