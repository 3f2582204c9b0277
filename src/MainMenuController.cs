/*
 * Handles the main menu. Start plays background sound through SoundManager according to the saved
 * sound flag, and shows the cross-promotion panel and the coin total. The button handlers open
 * panels under the first child of dialogs, open store or social pages, or load vehicle selection.
 * It also writes the settings that later scenes read: volume, control scheme and sound on or off.
 */
using UnityEngine.SceneManagement;
using UnityEngine;
using DG.Tweening;
using UnityEngine.UI;

public class MainMenuController : MonoBehaviour {

	AudioSource game_play_sound;
	public AudioClip click_button_clip;
	public Slider volume_slider;
	public GameObject dialogs;
	public Text coins_text;
	public GameObject cpDlg,soundOn,soundOff;


	void Start () {
		SoundManager.Instance.StartGamePlaySound ();
		cpDlg.SetActive (true);
		// Runs before game_play_sound is set, which works because OnSetSound touches only
		// SoundManager and the two sound icons.
		OnSetSound ();
		game_play_sound = GetComponent <AudioSource>();
		int coins = PlayerPrefs.GetInt ("coins", 0);
		coins_text.text = "" + coins;

	}

	public void onSettings()
	{
		clickSound ();
		dialogs.transform.GetChild (0).gameObject.SetActive (true);
		dialogs.transform.GetChild (0).transform.GetChild (0).gameObject.SetActive (true);
	
	}

	public void onPlay()
	{
		clickSound ();
		AdsManager.Instance.showInterstatial ();
		dialogs.transform.GetChild (0).transform.gameObject.SetActive (true);
		dialogs.transform.GetChild (0).transform.GetChild (2).gameObject.SetActive (true);
		SceneManager.LoadScene ("VehicleSelection");

	}

	public void onRate()
	{
		clickSound ();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.citybus.driver");

	}

	public void onMore()
	{
		clickSound ();
		Application.OpenURL("https://play.google.com/store/apps/developer?id=Example+Studio");

	}

	public void onExit()
	{
		clickSound ();
		AdsManager.Instance.showInterstatial ();
		// Panel 1 is the exit prompt, answered by OnYes, which quits, or OnNo, which hides it.
		dialogs.transform.GetChild (0).gameObject.SetActive (true);
		dialogs.transform.GetChild (0).transform.GetChild (1).gameObject.SetActive (true);
	
	}

	public void onFacebook()
	{
		clickSound ();
		Application.OpenURL("https://www.facebook.com/examplestudio/");
	}

	public void onTwitter()
	{
		clickSound ();
		Application.OpenURL("https://twitter.com/ExampleStudio");
	}
	public void onGooglePlus()
	{
		Application.OpenURL("https://plus.google.com/communities/000000000000000000000?sqinv=INVITE_TOKEN_PLACEHOLDER");
	}


	public void onCpClick()
	{
		clickSound ();
		Application.OpenURL ("https://play.google.com/store/apps/details?id=com.example.hero.rescue");
	}

	public void onCpIcon1()
	{
		clickSound ();
		Application.OpenURL("https://play.google.com/store/apps/details?id=com.example.formula.parking");

	}

	public void onCpCancel()
	{
		clickSound ();
		cpDlg.SetActive (false);
	}

	public void setGamePlaySoundVolumeValues()
	{
		float volume = PlayerPrefs.GetFloat ("game_play_sound_volume", 1.0f);
		game_play_sound.volume = volume; 
		volume_slider.value = volume;
		game_play_sound.Play ();

	}

	/// <summary>
	/// Saves the slider value under game_play_sound_volume, the key the gameplay and level
	/// selection scripts read for their own volume.
	/// </summary>
	public void changeVolume()
	{
		PlayerPrefs.SetFloat ("game_play_sound_volume", volume_slider.value);
		game_play_sound.volume = volume_slider.value;

	}

	public void OnNo()
	{
		clickSound ();
		dialogs.transform.GetChild (0).transform.gameObject.SetActive (false);
		dialogs.transform.GetChild (0).transform.GetChild (1).gameObject.SetActive (false);
	}

	public void OnYes()
	{
		clickSound ();
		Application.Quit ();
	}

	/// <summary>
	/// Stores the string GamePlayController.Start compares: 0 gives buttons, 1 the steering wheel
	/// and 2 tilt. Any other index leaves the saved choice unchanged.
	/// </summary>
	public void OnControls(int i)
	{
		hideDialog();
		switch (i) {
		    case 0:
			PlayerPrefs.SetString ("controls", "button_controls");
			break;
		    case 1:
				PlayerPrefs.SetString ("controls", "steering_controls");
			break;
		    case 2:
				PlayerPrefs.SetString ("controls", "tilt_controls");
			break;
		}
	}

	public void hideDialog()
	{
		clickSound ();
		dialogs.transform.GetChild (0).gameObject.SetActive (false);
		dialogs.transform.GetChild (0).transform.GetChild (0).gameObject.SetActive (false);
	
	}

	public void clickSound()
	{
		game_play_sound.PlayOneShot (click_button_clip);

	}
	/// <summary>
	/// The sound flag defaults to 1, so a first launch starts with sound on; SoundOn and SoundOff
	/// keep the icons and the flag in step.
	/// </summary>
	public void OnSetSound()
	{
		if (PlayerPrefs.GetInt ("sound", 1) == 1) {
			SoundManager.Instance.StartGamePlaySound ();
			soundOn.SetActive (true);
			soundOff.SetActive (false);

		} else {
			SoundManager.Instance.StopGamePlaySound ();
			soundOn.SetActive (false);
			soundOff.SetActive (true);
		}
	} 

	public void SoundOn()
	{
		SoundManager.Instance.StartGamePlaySound ();
		soundOff.SetActive (false);
		soundOn.SetActive (true);
		PlayerPrefs.SetInt ("sound", 1);
	}


	public void SoundOff()
	{
		SoundManager.Instance.StopGamePlaySound ();
		soundOff.SetActive (true);
		soundOn.SetActive (false);
		PlayerPrefs.SetInt ("sound", 0);

	}
}
