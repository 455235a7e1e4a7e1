using UnityEngine;

// Holds the sprites that Settings.showCenterMessage shows by index.
public class GameManager : MonoBehaviour
{
	public static GameManager instance = null;
	public Sprite[] sprites;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}
}
