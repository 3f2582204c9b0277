/*
 * Drives the in-game dialogs and scene changes. ShowDialog opens the completion (0), time-out (1)
 * or pause (2) panel under the first child of dialogs and pauses the game through
 * GamePlayController; the button handlers close it or load another scene. LevelNo is read
 * unchanged, one-based, to size the reward and to unlock the next level.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class Game_Play_UI_Script : MonoBehaviour {

	public GameObject dialogs;
	GamePlayController gp_Script;
	public Text level_complete_bonus;
	public Text total_bonus;
	int level_no,money_to_add;
	AudioSource game_play_sound;
	public AudioClip click_sound;
	public GameObject loading;

	void Start () {
		
		game_play_sound = GetComponent <AudioSource>();
		setGamePlaySoundVolumeValues ();
		gp_Script = GetComponent<GamePlayController> ();
		level_no = PlayerPrefs.GetInt ("LevelNo", 0);

	}

	public void ShowDialog(int i)
	{
		// Levels 1 to 4 pay 200 coins and level 5 onward pays 400.
		if (level_no < 5) {
			money_to_add = 200;
		} else {
			money_to_add = 400;
		}

		Time.timeScale = 0;
		dialogs.transform.GetChild (0).gameObject.SetActive (true);
		switch (i) {
		    case 0:

			gp_Script.DialogAppearActions ();
			dialogs.transform.GetChild (0).transform.GetChild (i).gameObject.SetActive (true);
			level_complete_bonus.text = ""+money_to_add;
			// The total is computed from the stored coins before AddCoinsAndUnlockLevels saves the
			// new sum, so the shown value matches what is stored.
			total_bonus.text = "" + (PlayerPrefs.GetInt ("coins", 0) + money_to_add);
			AddCoinsAndUnlockLevels ();
			// On even level numbers the rate prompt, child 3, opens over the completion panel;
			// OnRate and OnLater hide it.
			if (level_no % 2 == 0) {
				dialogs.transform.GetChild (0).transform.GetChild (3).gameObject.SetActive (true);
			}
			break;

		    case 1:
			gp_Script.DialogAppearActions ();
			dialogs.transform.GetChild (0).transform.GetChild (i).gameObject.SetActive (true);
			break;
		    case 2:
			gp_Script.DialogAppearActions ();
			dialogs.transform.GetChild (0).transform.GetChild (i).gameObject.SetActive (true);
			break;
}
	}

	public void OnPause()
	{
		ClickSound ();
		ShowDialog (2);

	}
	public void OnResume()
	{
		ClickSound ();
		gp_Script.DialogHideActions ();
		dialogs.transform.GetChild (0).gameObject.SetActive (false);
		// Only child 2, the pause panel opened by OnPause, is hidden here.
		dialogs.transform.GetChild (0).transform.GetChild (2).gameObject.SetActive (false);
	}

	public void OnRestart()
	{
		ClickSound ();
AdsManager.Instance.showInterstatial ();
		loading.SetActive (true);
		SceneManager.LoadScene ("GamePlay");

	}

	public void OnRestart1()
	{
		ClickSound ();
		loading.SetActive (true);
		SceneManager.LoadScene ("GamePlay");

	}
	public void OnHome()
	{
		ClickSound ();
		AdsManager.Instance.showInterstatial ();
		loading.SetActive (true);
		SceneManager.LoadScene ("MainMenu");

	}

	public void OnRate()
	{
		ClickSound ();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.citybus.driver");
		dialogs.transform.GetChild (0).transform.GetChild (3).gameObject.SetActive (false);
	}

	public void OnLater()
	{
		ClickSound ();
		dialogs.transform.GetChild (0).transform.GetChild (3).gameObject.SetActive (false);
	}

	public void OnNext()
	{
		ClickSound ();
		// Advances the one-based LevelNo so GamePlayController loads the next index after the
		// reload.
		level_no++;
		PlayerPrefs.SetInt ("LevelNo", level_no);
		loading.SetActive (true);
		SceneManager.LoadScene ("GamePlay");
	}

	/// <summary>
	/// Unlocking happens only when the finished level is the highest unlocked one and below 10.
	/// With UnlockedLevelNumber 3, finishing level 3 stores 4, while replaying level 2 leaves it at
	/// 3. Coins are added on every call.
	/// </summary>
	public void AddCoinsAndUnlockLevels()
	{
		int prev_coins = PlayerPrefs.GetInt ("coins", 0);
		int unlocked_level_number = PlayerPrefs.GetInt ("UnlockedLevelNumber", 1);
		if (unlocked_level_number == level_no)
		if(level_no < 10) 
		{
				
					PlayerPrefs.SetInt ("UnlockedLevelNumber", unlocked_level_number + 1);
				}
			PlayerPrefs.SetInt ("coins", prev_coins + money_to_add);
		}

	public void setGamePlaySoundVolumeValues()
	{
		// Uses the volume saved from the main menu slider, defaulting to full.
		float volume = PlayerPrefs.GetFloat ("game_play_sound_volume", 1.0f);
		game_play_sound.volume = volume;
		game_play_sound.Play ();
	}

	public void ClickSound()
	{
		game_play_sound.PlayOneShot (click_sound);
	}
}
