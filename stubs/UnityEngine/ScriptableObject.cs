// Stand-in for Unity's ScriptableObject (UnityEngine): a data object outside the scene.
namespace UnityEngine {

	public class ScriptableObject : Object {}
}
