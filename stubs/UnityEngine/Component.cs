// Stand-in for Unity's Component, Behaviour and MonoBehaviour (UnityEngine): the life cycle, coroutines, Invoke, messages found by reflection.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine {

	public class Component : Object {
		internal GameObject m_gameObject;
		internal bool awoken, live, started;

		public GameObject gameObject { get { return m_gameObject; } }
		public Transform transform { get { return m_gameObject == null ? null : m_gameObject.transform; } }
		internal override string GetName () { return m_gameObject == null ? base.GetName() : m_gameObject.name; }
		internal override void SetName (string value) { if (m_gameObject == null) base.SetName(value); else m_gameObject.name = value; }
		public string tag { get { return m_gameObject.tag; } set { m_gameObject.tag = value; } }

		internal static Component Create (Type t) {
			Component c;
			try {
				c = (Component)Activator.CreateInstance(t, true);
			} catch (MissingMethodException) {
				c = (Component)RuntimeHelpers.GetUninitializedObject(t);
			}
			// Unity's serializer gives a script's public string fields "" rather than null.
			if (c is MonoBehaviour) {
				foreach (System.Reflection.FieldInfo f in t.GetFields(System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance)) {
					if (f.FieldType == typeof(string) && !f.IsInitOnly && f.GetValue(c) == null) f.SetValue(c, string.Empty);
				}
			}
			return c;
		}

		// the component's GameObject became active (or it was added to an active one)
		internal void ComeAlive () {
			if (destroyed) return;
			if (!awoken) {
				awoken = true;
				OnAwake();
				if (this is MonoBehaviour) Messages.Call((MonoBehaviour)this, "Awake");
			}
			Behaviour b = this as Behaviour;
			if (b != null && b.m_enabled && !live && !destroyed && m_gameObject.activeInHierarchy) {
				live = true;
				if (this is MonoBehaviour) Messages.Call((MonoBehaviour)this, "OnEnable");
			}
		}
		internal virtual void OnAwake () {}
		internal void GoDormant () {
			if (!live) return;
			live = false;
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null) {
				Messages.Call(mb, "OnDisable");
				EngineHost.StopRoutines(mb, null);
			}
		}
		internal override void DestroyNow () {
			// Destroying a Transform while its GameObject lives does nothing here, with no
			// message; Unity also refuses it, but logs an error telling you to destroy the
			// GameObject instead.
			if (destroyed || this is Transform && !m_gameObject.destroyed) return;
			GoDormant();
			MonoBehaviour mb = this as MonoBehaviour;
			if (mb != null && awoken) Messages.Call(mb, "OnDestroy");
			destroyed = true;
			if (mb != null) EngineHost.StopRoutines(mb, null);
			if (m_gameObject != null) m_gameObject.components.Remove(this);
		}

		// ---- lookups on the GameObject ----
		public T GetComponent<T> () { return m_gameObject.GetComponent<T>(); }
		public Component GetComponent (Type type) { return m_gameObject.GetComponent(type); }
		public Component GetComponent (string type) { return m_gameObject.GetComponent(type); }
		public T[] GetComponents<T> () { return m_gameObject.GetComponents<T>(); }
		public Component[] GetComponents (Type type) { return m_gameObject.GetComponents(type); }
		public T GetComponentInChildren<T> () { return m_gameObject.GetComponentInChildren<T>(); }
		public Component GetComponentInChildren (Type type) { return m_gameObject.GetComponentInChildren(type); }
		public T[] GetComponentsInChildren<T> () { return m_gameObject.GetComponentsInChildren<T>(); }
		public T[] GetComponentsInChildren<T> (bool includeInactive) { return m_gameObject.GetComponentsInChildren<T>(includeInactive); }
		public Component[] GetComponentsInChildren (Type type) { return m_gameObject.GetComponentsInChildren(type); }
		public Component[] GetComponentsInChildren (Type type, bool includeInactive) { return m_gameObject.GetComponentsInChildren(type, includeInactive); }

		public Rigidbody rigidbody { get { return m_gameObject.rigidbody; } }
		public Collider collider { get { return m_gameObject.collider; } }
		public Renderer renderer { get { return m_gameObject.renderer; } }
		public AudioSource audio { get { return m_gameObject.audio; } }
		public Camera camera { get { return m_gameObject.camera; } }
		public Light light { get { return m_gameObject.light; } }

		public void SendMessage (string methodName) { m_gameObject.SendMessage(methodName); }
		public void SendMessage (string methodName, object value) { m_gameObject.SendMessage(methodName, value); }
		public void SendMessage (string methodName, object value, SendMessageOptions options) { m_gameObject.SendMessage(methodName, value, options); }
		public void SendMessage (string methodName, SendMessageOptions options) { m_gameObject.SendMessage(methodName, options); }
		public void BroadcastMessage (string methodName) { m_gameObject.BroadcastMessage(methodName); }
		public void BroadcastMessage (string methodName, object parameter) { m_gameObject.BroadcastMessage(methodName, parameter); }
		public void BroadcastMessage (string methodName, object parameter, SendMessageOptions options) { m_gameObject.BroadcastMessage(methodName, parameter, options); }
	}

	public class Behaviour : Component {
		internal bool m_enabled = true;
		public bool enabled {
			get { return m_enabled; }
			set {
				if (m_enabled == value) return;
				m_enabled = value;
				if (m_gameObject == null || !m_gameObject.activeInHierarchy) return;
				if (value) ComeAlive(); else if (live) {
					live = false;
					if (this is MonoBehaviour) Messages.Call((MonoBehaviour)this, "OnDisable");
				}
			}
		}
	}

	public class MonoBehaviour : Behaviour {
		public static void print (object message) { Debug.Log(message); }

		public Coroutine StartCoroutine (IEnumerator routine) { return EngineHost.StartRoutine(this, routine, null); }
		public Coroutine StartCoroutine (string methodName) { return StartCoroutine(methodName, null); }
		public Coroutine StartCoroutine (string methodName, object value) {
			MethodInfo m = Messages.Find(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			object r = m.Invoke(this, m.GetParameters().Length == 0 ? null : new object[] { value });
			return EngineHost.StartRoutine(this, (IEnumerator)r, methodName);
		}
		public void StopCoroutine (string methodName) { EngineHost.StopRoutines(this, methodName); }
		public void StopCoroutine (IEnumerator routine) { EngineHost.StopRoutines(this, routine); }
		public void StopCoroutine (Coroutine routine) { EngineHost.StopRoutines(this, routine); }
		public void StopAllCoroutines () { EngineHost.StopRoutines(this, null); }

		public void Invoke (string methodName, float time) { EngineHost.AddInvoke(this, methodName, time, -1f); }
		public void InvokeRepeating (string methodName, float time, float repeatRate) { EngineHost.AddInvoke(this, methodName, time, repeatRate); }
		public void CancelInvoke () { EngineHost.CancelInvokes(this, null); }
		public void CancelInvoke (string methodName) { EngineHost.CancelInvokes(this, methodName); }
		public bool IsInvoking () { return EngineHost.IsInvoking(this, null); }
		public bool IsInvoking (string methodName) { return EngineHost.IsInvoking(this, methodName); }
	}

	// Unity's messages: methods found by name on a MonoBehaviour (private and inherited too), cached per type
	internal static class Messages {
		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

		internal static MethodInfo Find (Type type, string name) {
			MethodInfo found;
			if (cache.TryGetValue((type, name), out found)) return found;
			for (Type k = type; found == null && k != null && k != typeof(MonoBehaviour); k = k.BaseType)
				foreach (MethodInfo m in k.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length <= 1 && !m.IsGenericMethodDefinition && (found == null || m.GetParameters().Length == 0)) found = m;
			cache[(type, name)] = found;
			return found;
		}
		internal static bool Has (MonoBehaviour mb, string name) { return Find(mb.GetType(), name) != null; }

		// calls the message if the script has it; false when it has none
		internal static bool Send (MonoBehaviour mb, string name, object arg) { return Send(mb, name, arg, false); }
		static bool Send (MonoBehaviour mb, string name, object arg, bool noArgOnly) {
			MethodInfo m = Find(mb.GetType(), name);
			if (m == null || noArgOnly && m.GetParameters().Length > 0) return false;
			object r;
			try {
				r = m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[] { arg });
			} catch (TargetInvocationException e) {
				Debug.LogException(e.InnerException);
				return true;
			} catch (ArgumentException e) {
				Debug.LogException(e);
				return true;
			}
			IEnumerator routine = r as IEnumerator;
			if (routine != null && !mb.destroyed) EngineHost.StartRoutine(mb, routine, name);
			return true;
		}
		// the life-cycle messages take no argument
		internal static void Call (MonoBehaviour mb, string name) { Send(mb, name, null, true); }
	}
}
