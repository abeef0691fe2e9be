// Stand-in for Unity's Random (UnityEngine): seedable random numbers from one System.Random.
namespace UnityEngine {
	public static class Random {
		static int s_Seed;
		static System.Random s_Rng = new System.Random(0);

		// EngineHost reseeds so that runs repeat exactly
		internal static void Reset (int seed) { Random.seed = seed; }

		public static int seed {
			get { return s_Seed; }
			set { s_Seed = value; s_Rng = new System.Random(value); }
		}

		// [min, max] inclusive
		public static float Range (float min, float max) { return min + (float)s_Rng.NextDouble() * (max - min); }

		// [min, max) exclusive max; min when max <= min
		public static int Range (int min, int max) { return max <= min ? min : s_Rng.Next(min, max); }

		/// <summary>
		/// Gives a value in [0, 1), since NextDouble never returns 1, whereas Unity's Random.value
		/// can return 1.0 as well.
		/// </summary>
		public static float value { get { return (float)s_Rng.NextDouble(); } }

		public static Vector3 onUnitSphere {
			get {
				float z = Range(-1f, 1f);
				float t = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(1f - z * z);
				return new Vector3(r * Mathf.Cos(t), r * Mathf.Sin(t), z);
			}
		}

		public static Vector3 insideUnitSphere { get { return onUnitSphere * Mathf.Pow(value, 1f / 3f); } }

		public static Vector2 insideUnitCircle {
			get {
				float t = Range(0f, 2f * Mathf.PI);
				float r = Mathf.Sqrt(value);
				return new Vector2(r * Mathf.Cos(t), r * Mathf.Sin(t));
			}
		}

		public static Quaternion rotation {
			get {
				float u1 = value, u2 = value * 2f * Mathf.PI, u3 = value * 2f * Mathf.PI;
				float a = Mathf.Sqrt(1f - u1), b = Mathf.Sqrt(u1);
				return new Quaternion(a * Mathf.Sin(u2), a * Mathf.Cos(u2), b * Mathf.Sin(u3), b * Mathf.Cos(u3));
			}
		}
	}
}
