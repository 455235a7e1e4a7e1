// Stand-in for the bought UI kit's SceneTransition: loads the scene set in its field.
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneTransition : MonoBehaviour
{
	public string scene;
	public void PerformTransition() { SceneManager.LoadScene(scene); }
}
