// Stand-in for Unity's UnityEngine.SceneManagement: LoadScene clears the scene (but DontDestroyOnLoad roots and prefabs) and asks Engine.sceneBuilder for the new one.
namespace UnityEngine.SceneManagement
{
	public struct Scene
	{
		public string name { get; internal set; }

		// The scene's own roots; with DontDestroyOnLoad ones the host sees every root.
		public GameObject[] GetRootGameObjects(bool withKept = false)
		{
			return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(GameObject.Roots(), g => withKept || !g.keep));
		}
	}

	public static class SceneManager
	{
		internal static string active;

		public static Scene GetActiveScene() { return new Scene { name = active }; }

		// During a frame the load happens at its end; outside a frame at once.
		public static void LoadScene(string sceneName)
		{
			if (Engine.inFrame) Engine.pendingScene = sceneName;
			else Load(sceneName);
		}

		internal static void Load(string sceneName)
		{
			foreach (GameObject g in GameObject.Roots())
				if (!g.keep) Engine.Kill(g, true);
			active = sceneName;
			if (Engine.sceneBuilder != null) Engine.sceneBuilder(sceneName);
		}
	}
}
