// Stand-in for Unity's Resources and TextAsset (UnityEngine): text files, JSON prefabs and blank art placeholders read from EngineHost.ResourcesPath.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using System.Text.Json;

namespace UnityEngine {

	public class TextAsset : Object {
		string m_text;
		byte[] m_bytes;
		internal TextAsset (string name, byte[] bytes) {
			this.name = name;
			m_bytes = bytes;
		}
		public string text {
			get {
				if (m_text == null) m_text = new StreamReader(new MemoryStream(m_bytes), true).ReadToEnd();
				return m_text;
			}
		}
		public byte[] bytes { get { return m_bytes; } }
	}

	public static class Resources {
		static readonly string[] textExtensions = { ".txt", ".json", ".bytes", ".html", ".css" };
		static readonly Type[] artTypes = { typeof(Texture), typeof(Material), typeof(AudioClip), typeof(Font), typeof(Mesh), typeof(Shader), typeof(GUISkin), typeof(PhysicMaterial) };
		static readonly Dictionary<string, Object> cache = new Dictionary<string, Object>();

		internal static void ClearCache () { cache.Clear(); }

		public static Object Load (string path) { return Load(path, typeof(Object)); }
		public static Object Load (string path, Type systemTypeInstance) {
			Type t = systemTypeInstance;
			string key = path.ToLowerInvariant() + "|" + t.FullName;
			Object o;
			if (cache.TryGetValue(key, out o) && o) return o;
			o = Find(path, t);
			if (o != null) cache[key] = o;
			return o;
		}

		static Object Find (string path, Type t) {
			bool wantsObject = t == typeof(Object);
			if (wantsObject || t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
				string file = FindFile(path + ".prefab");
				if (file != null) {
					GameObject prefab = wantsObject || t == typeof(GameObject) ? null : (GameObject)Load(path, typeof(GameObject));
					if (prefab != null) return prefab.GetComponent(t);
					try {
						using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(file), new JsonDocumentOptions { CommentHandling = JsonCommentHandling.Skip, AllowTrailingCommas = true })) {
							var fields = new List<KeyValuePair<Component, JsonElement>>();
							prefab = BuildPrefab(doc.RootElement, fields);
							// known before its fields are read, so they may name this prefab (or one that names it back)
							cache[path.ToLowerInvariant() + "|" + typeof(GameObject).FullName] = prefab;
							cache[path.ToLowerInvariant() + "|" + typeof(Object).FullName] = prefab;
							foreach (var f in fields) Fill(f.Key, f.Value);
						}
					} catch (Exception e) {
						Debug.LogError("Resources.Load: bad prefab " + path + ": " + e.Message);
						return null;
					}
					return prefab;
				}
			}
			if (wantsObject || t == typeof(TextAsset)) {
				foreach (string ext in textExtensions) {
					string file = FindFile(path + ext);
					if (file != null) return new TextAsset(Path.GetFileNameWithoutExtension(file), File.ReadAllBytes(file));
				}
			}
			foreach (Type art in artTypes) {
				if (!art.IsAssignableFrom(t) || t.IsAbstract) continue;
				// A request for any Texture, Material, AudioClip, Font, Mesh, Shader, GUISkin or
				// PhysicMaterial gets a new blank object named after the last part of the path,
				// even when no file exists. Unity's Resources.Load returns null when no asset is
				// at that path.
				Object o = (Object)Activator.CreateInstance(t, true);
				o.name = path.Substring(path.LastIndexOf('/') + 1);
				return o;
			}
			return null;
		}

		// the file under the resources folder, matching names without regard to case
		static string FindFile (string relative) {
			string dir = EngineHost.ResourcesPath;
			if (!Directory.Exists(dir)) return null;
			string exact = Path.Combine(dir, relative);
			if (File.Exists(exact)) return exact;
			string[] parts = relative.Split('/');
			for (int i = 0; i < parts.Length; i++) {
				string found = null;
				bool last = i == parts.Length - 1;
				IEnumerable<string> entries = last ? Directory.EnumerateFiles(dir) : Directory.EnumerateDirectories(dir);
				foreach (string e in entries)
					if (string.Equals(Path.GetFileName(e), parts[i], StringComparison.OrdinalIgnoreCase)) { found = e; break; }
				if (found == null) return null;
				dir = found;
			}
			return dir;
		}

		public static Object[] FindObjectsOfTypeAll (Type type) {
			var r = new List<Object>();
			var seen = new HashSet<Object>(ReferenceEqualityComparer.Instance);
			foreach (GameObject g in EngineHost.objects) AddAll(g, type, r, seen);
			foreach (Object o in cache.Values) {
				GameObject g = o as GameObject;
				if (g != null) AddAll(g, type, r, seen);
				else if (type.IsInstanceOfType(o) && seen.Add(o)) r.Add(o);
			}
			return r.ToArray();
		}
		static void AddAll (GameObject g, Type type, List<Object> r, HashSet<Object> seen) {
			if (!seen.Add(g)) return;
			if (type.IsInstanceOfType(g)) r.Add(g);
			foreach (Component c in g.components) if (type.IsInstanceOfType(c)) r.Add(c);
			foreach (Transform t in g.transform.children) AddAll(t.gameObject, type, r, seen);
		}

		// ---- prefabs: { "name", "tag", "layer", "active", "components": { "Class": { "field": value } }, "children": [ ... ] } ----
		static GameObject BuildPrefab (JsonElement e, List<KeyValuePair<Component, JsonElement>> fields) {
			JsonElement v;
			GameObject g = new GameObject(e.TryGetProperty("name", out v) ? v.GetString() : "GameObject", false);
			g.hideFlags = HideFlags.NotEditable;
			if (e.TryGetProperty("tag", out v)) g.tag = v.GetString();
			if (e.TryGetProperty("layer", out v)) g.layer = v.GetInt32();
			if (e.TryGetProperty("active", out v)) g.activeSelf = v.GetBoolean();
			if (e.TryGetProperty("components", out v)) {
				foreach (JsonProperty p in v.EnumerateObject()) {
					Type t = EngineHost.FindComponentType(p.Name);
					if (t == null) { Debug.LogError("Prefab " + g.name + ": no component class " + p.Name); continue; }
					Component c = g.GetComponent(t) ?? g.AddComponent(t);
					if (p.Value.ValueKind == JsonValueKind.Object) fields.Add(new KeyValuePair<Component, JsonElement>(c, p.Value));
				}
			}
			if (e.TryGetProperty("children", out v))
				foreach (JsonElement child in v.EnumerateArray()) BuildPrefab(child, fields).transform.SetParentRaw(g.transform);
			return g;
		}

		const BindingFlags members = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic;

		static void Fill (object target, JsonElement e) {
			Type t = target.GetType();
			foreach (JsonProperty p in e.EnumerateObject()) {
				FieldInfo f = null;
				for (Type k = t; f == null && k != null; k = k.BaseType) f = k.GetField(p.Name, members | BindingFlags.DeclaredOnly);
				if (f != null) { f.SetValue(target, Convert(p.Value, f.FieldType)); continue; }
				PropertyInfo pi = t.GetProperty(p.Name, BindingFlags.Instance | BindingFlags.Public);
				if (pi != null && pi.CanWrite) pi.SetValue(target, Convert(p.Value, pi.PropertyType));
				else Debug.LogError("Prefab: " + t.Name + " has no field " + p.Name);
			}
		}

		static float F (JsonElement a, int i) { return a.GetArrayLength() > i ? a[i].GetSingle() : 0f; }

		static object Convert (JsonElement e, Type t) {
			if (e.ValueKind == JsonValueKind.Null) return t.IsValueType ? Activator.CreateInstance(t) : null;
			if (t == typeof(string)) return e.ValueKind == JsonValueKind.String ? e.GetString() : e.GetRawText();
			if (t == typeof(bool)) return e.ValueKind == JsonValueKind.Number ? e.GetDouble() != 0 : e.GetBoolean();
			if (t.IsEnum) return e.ValueKind == JsonValueKind.String ? Enum.Parse(t, e.GetString(), true) : Enum.ToObject(t, e.GetInt64());
			if (t.IsPrimitive || t == typeof(decimal)) return System.Convert.ChangeType(e.GetDouble(), t);
			if (t == typeof(Vector2)) return new Vector2(F(e, 0), F(e, 1));
			if (t == typeof(Vector3)) return new Vector3(F(e, 0), F(e, 1), F(e, 2));
			if (t == typeof(Vector4)) return new Vector4(F(e, 0), F(e, 1), F(e, 2), F(e, 3));
			if (t == typeof(Color)) return new Color(F(e, 0), F(e, 1), F(e, 2), e.GetArrayLength() > 3 ? F(e, 3) : 1f);
			if (t == typeof(Rect)) return new Rect(F(e, 0), F(e, 1), F(e, 2), F(e, 3));
			if (t == typeof(Quaternion)) return e.GetArrayLength() > 3 ? new Quaternion(F(e, 0), F(e, 1), F(e, 2), F(e, 3)) : Quaternion.Euler(F(e, 0), F(e, 1), F(e, 2));
			if (typeof(Object).IsAssignableFrom(t)) {
				string path = e.GetString();
				if (t == typeof(GameObject) || typeof(Component).IsAssignableFrom(t)) {
					GameObject g = (GameObject)Load(path, typeof(GameObject));
					if (g == null) return null;
					return t == typeof(GameObject) ? g : (object)g.GetComponent(t);
				}
				return Load(path, t);
			}
			if (t.IsArray) {
				Type et = t.GetElementType();
				Array a = Array.CreateInstance(et, e.GetArrayLength());
				for (int i = 0; i < a.Length; i++) a.SetValue(Convert(e[i], et), i);
				return a;
			}
			if (t.IsGenericType && t.GetGenericTypeDefinition() == typeof(List<>)) {
				IList l = (IList)Activator.CreateInstance(t);
				foreach (JsonElement x in e.EnumerateArray()) l.Add(Convert(x, t.GetGenericArguments()[0]));
				return l;
			}
			if (t == typeof(object)) {
				switch (e.ValueKind) {
					case JsonValueKind.String: return e.GetString();
					case JsonValueKind.Number: return e.GetDouble();
					case JsonValueKind.True: return true;
					case JsonValueKind.False: return false;
				}
				return e.GetRawText();
			}
			object o = Activator.CreateInstance(t, true);
			Fill(o, e);
			return o;
		}
	}
}
