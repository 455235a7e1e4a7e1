using UnityEngine;
using UnityEngine.UI;

public class LoadingAnimator : MonoBehaviour
{
	public Sprite[] sprites;
	private int count;
	// index for displaying images in the above array
	private int index;
	// Use this for initialization
	void Start()
	{
		count = sprites.Length;
		// Changes the frame every 0.05 seconds, which is 20 frames per second.
		InvokeRepeating("UpdateInterval", 0.05f, 0.05f);
	}
	void UpdateInterval()
	{
		index++;
		// Wraps to 0 after the last sprite; an empty array still throws on the index below.
		if (index >= count)
			index = 0;
		GetComponent<Image>().overrideSprite = sprites[index];
	}
}
