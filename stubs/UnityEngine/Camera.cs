// Stand-in for Unity's Camera (UnityEngine): main camera lookup and a plain perspective projection; it renders nothing.
namespace UnityEngine {

	public class Camera : Behaviour {
		public float fieldOfView = 60f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		public Color backgroundColor = new Color(0.192f, 0.302f, 0.475f, 0.02f);
		public CameraClearFlags clearFlags = CameraClearFlags.Skybox;
		public int cullingMask = -1;
		public Rect rect = new Rect(0f, 0f, 1f, 1f);
		float m_aspect = -1f;

		// the first enabled camera tagged MainCamera
		public static Camera main {
			get {
				foreach (GameObject g in EngineHost.objects) {
					if (g.tag != "MainCamera" || !g.activeInHierarchy) continue;
					Camera c = g.GetComponent<Camera>();
					if (c != null && c.enabled) return c;
				}
				return null;
			}
		}
		public static Camera mainCamera { get { return main; } }

		public float fov { get { return fieldOfView; } set { fieldOfView = value; } }
		public float pixelWidth { get { return Screen.width * rect.width; } }
		public float pixelHeight { get { return Screen.height * rect.height; } }
		public float aspect { get { return m_aspect > 0f ? m_aspect : pixelWidth / pixelHeight; } set { m_aspect = value; } }

		// x, y in 0..1 across the view, z the distance in front of the camera
		public Vector3 WorldToViewportPoint (Vector3 position) {
			Vector3 l = Quaternion.Inverse(transform.rotation) * (position - transform.position);
			float h = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
			float z = l.z == 0f ? 1e-6f : l.z;
			return new Vector3((l.x / (z * h * aspect) + 1f) * 0.5f, (l.y / (z * h) + 1f) * 0.5f, l.z);
		}
		public Vector3 WorldToScreenPoint (Vector3 position) {
			Vector3 v = WorldToViewportPoint(position);
			return new Vector3(rect.x * Screen.width + v.x * pixelWidth, rect.y * Screen.height + v.y * pixelHeight, v.z);
		}
	}
}
