using UnityEngine;

/// <summary>
/// Plays the background music. There is one, kept through scene loads; the menus start and stop it.
/// </summary>
public class SoundManager : MonoBehaviour {

	public static SoundManager Instance;
	AudioSource game_play_sound;

	void Awake () {
		Instance = this;
		DontDestroyOnLoad (gameObject);
		game_play_sound = GetComponent <AudioSource>();
	}

	public void StartGamePlaySound()
	{
		if (!game_play_sound.isPlaying)
			game_play_sound.Play ();
	}

	public void StopGamePlaySound()
	{
		game_play_sound.Stop ();
	}
}
