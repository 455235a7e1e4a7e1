using System;
using UnityEngine;

// Audio is a blank placeholder here: the clips are their names, and lastSound / musicPlaying
// tell what plays.
public class SoundManager : MonoBehaviour
{
	public static SoundManager instance = null;
	public string[] sounds = { "blockClickSound", "bonusAnimation", "bubbleSound", "congratulationSound", "countTime", "disableBlockSound", "gameOverSound", "magicSound", "plopSound" };
	public string lastSound;
	public bool musicPlaying;

	void Awake()
	{
		if (instance == null) {
			instance = this;
		} else if (instance != this) {
			Destroy(gameObject);
		}
		DontDestroyOnLoad(gameObject);
	}

	public void PlaySound(string name)
	{
		if (Settings.isSoundActive && Array.IndexOf(sounds, name) >= 0) {
			lastSound = name;
		}
	}

	public void PlayBackgroundMusic()
	{
		if (Settings.isMusicActive) {
			musicPlaying = true;
		}
	}

	public void StopBackgroundMusic()
	{
		musicPlaying = false;
	}
}
