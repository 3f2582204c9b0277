/*
 * Shows the level buttons with their lock state from UnlockedLevelNumber and scrolls the list
 * toward the newest unlocked level. On selection it saves the chosen one-based level as LevelNo
 * and loads the gameplay scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class LevelSelectionController : MonoBehaviour {

	public AudioClip ButtonSoundMusic;
	AudioSource game_play_sound;
	public ScrollRect _Rect;
	public GameObject LoadingImg;
	public GameObject[] Levels;
	int UnlockedLevel;
	public Text coins_text;

	void Start () 
	{
		game_play_sound = GetComponent <AudioSource>();
		LoadLevels ();
		int coins = PlayerPrefs.GetInt ("coins", 0);
		coins_text.text = "" + coins;

	}

	void ButtonSound()
	{
		game_play_sound.PlayOneShot (ButtonSoundMusic);

	}
	
	public void OnBack()
	{
		ButtonSound ();
		LoadingImg.SetActive (true);
		SceneManager.LoadScene ("VehicleSelection");
	}

	public void Select(int LevelNumber)
	{
		ButtonSound ();
		AdsManager.Instance.showInterstatial ();
		PlayerPrefs.SetInt ("LevelNo", LevelNumber);
		LoadingImg.SetActive (true);
		SoundManager.Instance.StopGamePlaySound ();
		SceneManager.LoadScene ("GamePlay");


	}

	/// <summary>
	/// Buttons at index UnlockedLevel and above get child 2 shown and child 1 hidden, and lower
	/// ones the reverse, so with UnlockedLevel 3 buttons 0 to 2 are unlocked. The scroll position
	/// then follows the count: 6 gives 0.4, and a count of 1 leaves it unchanged.
	/// </summary>
	public void LoadLevels()
	{
		UnlockedLevel = PlayerPrefs.GetInt ("UnlockedLevelNumber", 1);
		for (int i = UnlockedLevel; i < Levels.Length; i++) {
			Levels [i].transform.GetChild (2).gameObject.SetActive (true);
			Levels [i].transform.GetChild (1).gameObject.SetActive (false);
		}
		for (int i = UnlockedLevel-1; i >=0; i--) {
			Levels [i].transform.GetChild (2).gameObject.SetActive (false);
			Levels [i].transform.GetChild (1).gameObject.SetActive (true);
		}
	   if (UnlockedLevel >= 5 && UnlockedLevel <= 7)
				_Rect.horizontalNormalizedPosition = 0.4f;
		else if (UnlockedLevel >= 8 && UnlockedLevel <= 10)
				_Rect.horizontalNormalizedPosition = 0.65f;
		   
		   else if (UnlockedLevel >= 11 && UnlockedLevel <= 15)
				_Rect.horizontalNormalizedPosition = 1f;
		else if (UnlockedLevel >= 2 && UnlockedLevel <= 4)
				_Rect.horizontalNormalizedPosition = 0.1f;
	}

	public void setGamePlaySoundVolumeValues()
	{
		float volume = PlayerPrefs.GetFloat ("game_play_sound_volume", 1.0f);
		game_play_sound.volume = volume;
		game_play_sound.Play ();

	}
}
