// Stand-in for Unity's Time (UnityEngine): a fixed 1/60 s per frame, so runs repeat exactly.
namespace UnityEngine {

	public static class Time {
		const float frameStep = 1f / 60f;
		internal static double timeD;
		static int frames;
		static float m_fixedDeltaTime = frameStep;

		public static float deltaTime { get { return frameStep; } }
		// one physics step runs per frame, whatever this is set to
		public static float fixedDeltaTime { get { return m_fixedDeltaTime; } set { m_fixedDeltaTime = value; } }
		public static float time { get { return (float)timeD; } }
		public static int frameCount { get { return frames; } }

		internal static void NextFrame () {
			frames++;
			timeD += frameStep;
		}
		internal static void Reset () {
			timeD = 0;
			frames = 0;
			m_fixedDeltaTime = frameStep;
		}
	}
}
