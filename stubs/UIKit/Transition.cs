// Stand-in for the bought UI kit's Transition: loads the scene at once (the colour fade is not shown).
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Transition
{
	public static void LoadLevel(string level, float duration, Color color) { SceneManager.LoadScene(level); }
}
