// One test for each thing a player can do, then the rules they rest on. The scripts run in the scenes
// that example/ builds, on the engine stand-in, driven by the commands a player types.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

[assembly: CollectionBehavior (DisableTestParallelization = true)]

/// <summary>
/// xUnit makes a new instance for each test. Parallel runs are off because the engine, prefs and
/// scripts keep static state.
/// </summary>
public class JobTests
{
	public JobTests ()
	{
		// Resets the shared static state each test depends on. Boot makes the SoundManager only on
		// the first test; later tests reuse it, so its music is stopped here.
		PlayerPrefs.DeleteAll ();
		Time.timeScale = 1;
		Application.quitRequested = false;
		RCC_Settings.Instance.useSteeringWheelForSteering = RCC_Settings.Instance.useAccelerometerForSteering = false;
		Game.Boot ();
		Music.Stop ();
	}

	/// <summary>
	/// The persistent music source, which outlives every scene load.
	/// </summary>
	static AudioSource Music => SoundManager.Instance.GetComponent<AudioSource> ();
	static GameObject Find (string name) => Game.Find (name);
	static bool Active (string name) => Find (name).activeInHierarchy;
	static string Text (string name) => Find (name).GetComponent<Text> ().text;
	static bool CanControl => Find ("bus").GetComponent<RCC_CarControllerV3> ().canControl;
	static int Ads => AdsManager.Instance.interstitialsShown;

	static void Run (params string [] commands)
	{
		foreach (var command in commands)
			Game.Run (command);
	}

	/// <summary>
	/// The level is handed to GamePlay through the LevelNo pref, the key that Select saves.
	/// </summary>
	static void Level (int number)
	{
		PlayerPrefs.SetInt ("LevelNo", number);
		Game.Open ("GamePlay");
	}

	/// <summary>
	/// Levels above 5 have two passengers, so they need two pickup rounds. "wait 3.1" outlasts the
	/// lock after boarding, which ends between 2.9 and 3.1 s. "wait 10.6" outlasts the drop-off,
	/// whose dialog comes between 10.4 and 10.6 s.
	/// </summary>
	static void Win (int number)
	{
		Level (number);
		for (int i = number > 5 ? 2 : 1; i > 0; i--)
			Run ("drive pickup_point", "board", "wait 3.1");
		Run ("drive end_point", "wait 10.6");
	}

	[Fact]
	public void MenuOpensWithMusicPromotionCoinsAndSoundIcons ()
	{
		PlayerPrefs.SetInt ("coins", 600);
		Game.Open ("MainMenu");
		Assert.True (Music.isPlaying);
		Assert.True (Active ("cross_promotion_dialog"));
		Assert.Equal ("600", Text ("coins_text"));
		Assert.True (Active ("sound_on_icon"));
		Assert.False (Active ("sound_off_icon"));
	}

	[Fact]
	public void SettingsSaveTheControlsAndClose ()
	{
		Game.Open ("MainMenu");
		Run ("click onSettings");
		Assert.True (Active ("settings"));
		// Choice 2 saves tilt_controls and closes the whole dialog panel.
		Run ("click OnControls 2");
		Assert.Equal ("tilt_controls", PlayerPrefs.GetString ("controls"));
		Assert.False (Active ("dialog_panel"));
		Run ("click onSettings", "click hideDialog");
		Assert.False (Active ("dialog_panel"));
	}

	[Fact]
	public void VolumeIsSavedAppliedAndPutBack ()
	{
		Game.Open ("MainMenu");
		Run ("slide 0.3");
		Assert.Equal (0.3f, PlayerPrefs.GetFloat ("game_play_sound_volume"));
		Assert.Equal (0.3f, Find ("menu").GetComponent<AudioSource> ().volume);
		// Reopening the menu checks that the volume is read back from prefs, not kept in the old
		// scene.
		Game.Open ("MainMenu");
		Run ("click setGamePlaySoundVolumeValues");
		Assert.Equal (0.3f, Find ("volume_slider").GetComponent<Slider> ().value);
		Assert.Equal (0.3f, Find ("menu").GetComponent<AudioSource> ().volume);
	}

	[Fact]
	public void SoundOffAndOnSwitchTheMusicAndAreRemembered ()
	{
		Game.Open ("MainMenu");
		Run ("click SoundOff");
		Assert.False (Music.isPlaying);
		Assert.Equal (0, PlayerPrefs.GetInt ("sound"));
		Game.Open ("MainMenu");
		Assert.False (Music.isPlaying);
		Assert.True (Active ("sound_off_icon"));
		Assert.False (Active ("sound_on_icon"));
		Run ("click SoundOn");
		Assert.True (Music.isPlaying);
		Assert.True (Active ("sound_on_icon"));
		Assert.False (Active ("sound_off_icon"));
		Assert.Equal (1, PlayerPrefs.GetInt ("sound"));
	}

	[Fact]
	public void PlayShowsAnAdAndLoadingThenTheLevelList ()
	{
		Game.Open ("MainMenu");
		// The ad counter is static and grows across tests, so each test compares against a
		// baseline.
		var ads = Ads;
		var loading = Find ("loading");
		Run ("click onPlay");
		Assert.Equal (ads + 1, Ads);
		Assert.True (loading.activeInHierarchy);
		Assert.Equal ("VehicleSelection", Game.Scene.name);
	}

	[Fact]
	public void LinksOpenTheirPagesAndThePromotionCloses ()
	{
		Game.Open ("MainMenu");
		// openedURL is cleared before each click, so a button that opens nothing gives null and
		// fails StartsWith.
		var urls = new [] { "onRate", "onMore", "onFacebook", "onTwitter", "onGooglePlus", "onCpClick", "onCpIcon1" }.Select (button => {
			Application.openedURL = null;
			Run ("click " + button);
			return Application.openedURL;
		}).ToList ();
		Assert.All (urls, url => Assert.StartsWith ("https://", url));
		Assert.Equal (urls.Count, urls.Distinct ().Count ());
		Run ("click onCpCancel");
		Assert.False (Active ("cross_promotion_dialog"));
	}

	[Fact]
	public void ExitAsksAndYesQuits ()
	{
		Game.Open ("MainMenu");
		var ads = Ads;
		Run ("click onExit");
		Assert.Equal (ads + 1, Ads);
		Assert.True (Active ("exit_confirm"));
		Run ("click OnNo");
		Assert.False (Active ("exit_confirm"));
		Run ("click onExit");
		// Game.Run returns false once Application.Quit has set quitRequested.
		Assert.False (Game.Run ("click OnYes"));
		Assert.True (Application.quitRequested);
	}

	[Theory]
	[InlineData (0, 0f)]
	[InlineData (4, 0.1f)]
	[InlineData (7, 0.4f)]
	[InlineData (8, 0.65f)]
	public void LevelListOpensTheUnlockedLevelsAndScrollsToThem (int unlocked, float scroll)
	{
		// 0 leaves the key unset; only level 1 is then open and the list stays at 0.
		if (unlocked > 0)
			PlayerPrefs.SetInt ("UnlockedLevelNumber", unlocked);
		PlayerPrefs.SetInt ("coins", 800);
		Game.Open ("VehicleSelection");
		Assert.Equal ("800", Text ("coins_text"));
		for (int i = 1; i <= 10; i++) {
			Assert.Equal (i <= System.Math.Max (unlocked, 1), Find ("level_button_" + i).transform.GetChild (1).gameObject.activeSelf);
			Assert.Equal (i > System.Math.Max (unlocked, 1), Find ("level_button_" + i).transform.GetChild (2).gameObject.activeSelf);
		}
		Assert.Equal (scroll, Find ("level_list").GetComponent<ScrollRect> ().horizontalNormalizedPosition);
	}

	[Fact]
	public void SelectSavesTheLevelStopsTheMusicAndLoadsIt_BackReloadsTheList ()
	{
		PlayerPrefs.SetFloat ("game_play_sound_volume", 0.5f);
		Game.Open ("MainMenu");
		// The second click goes to the level list's UI script, because onPlay already loaded
		// VehicleSelection.
		Run ("click onPlay", "click setGamePlaySoundVolumeValues");
		Assert.Equal (0.5f, Find ("level_selection").GetComponent<AudioSource> ().volume);
		var list = Game.Scene;
		Run ("click OnBack");
		// A different root object proves that the list scene was built again.
		Assert.NotSame (list, Game.Scene);
		Assert.Equal ("VehicleSelection", Game.Scene.name);
		var ads = Ads;
		var loading = Find ("loading");
		Run ("click Select 4");
		Assert.Equal (ads + 1, Ads);
		Assert.Equal (4, PlayerPrefs.GetInt ("LevelNo"));
		Assert.False (Music.isPlaying);
		// loading was found in the old scene; activeSelf is used because its root is no longer
		// loaded.
		Assert.True (loading.activeSelf);
		Assert.Equal ("GamePlay", Game.Scene.name);
	}

	[Fact]
	public void LevelStartsAtItsSpawnWithPaintSteeringCountdownArrowAndMusic ()
	{
		PlayerPrefs.SetInt ("vehicle_id", 2);
		PlayerPrefs.SetString ("controls", "tilt_controls");
		PlayerPrefs.SetFloat ("game_play_sound_volume", 0.4f);
		Level (3);
		Assert.True (Active ("level_3"));
		Assert.False (Active ("level_2"));
		// Child 0 of a level is its spawn point.
		Assert.Equal (Find ("level_3").transform.GetChild (0).position, Find ("bus").transform.position);
		Assert.Equal ("paint_2", Find ("bus").GetComponent<Renderer> ().sharedMaterial.name);
		Assert.True (RCC_Settings.Instance.useAccelerometerForSteering);
		Assert.False (RCC_Settings.Instance.useSteeringWheelForSteering);
		Assert.Equal ("01:59", Text ("timer_text"));
		Run ("wait 1.5");
		Assert.Equal ("01:58", Text ("timer_text"));
		Assert.Equal ("pickup_point", Game.ArrowTarget ());
		var sound = Find ("game").GetComponent<AudioSource> ();
		Assert.True (sound.isPlaying);
		Assert.Equal (0.4f, sound.volume);
	}

	[Fact]
	public void PickupLocksTheBusUntilThePassengerIsSeated ()
	{
		Level (5);
		Run ("wait 1");
		var time = Text ("timer_text");
		// The timer stays still during the two seconds of the pickup.
		Run ("drive pickup_point", "wait 2");
		Assert.Equal (time, Text ("timer_text"));
		Assert.False (CanControl);
		Assert.True (Find ("bus").GetComponent<Rigidbody> ().isKinematic);
		Assert.True (Active ("stop_camera"));
		Assert.False (Active ("main_camera"));
		Assert.Equal ("doors_open", Find ("doors").GetComponent<Animator> ().lastTrigger);
		Assert.True (Find ("passenger").GetComponent<SWS.splineMove> ().enabled);
		Assert.Equal ("Walk", Find ("passenger").GetComponent<Animator> ().lastTrigger);
		Run ("board");
		Assert.True (Active ("seated_passengers_5"));
		Assert.False (Active ("passenger"));
		Assert.Equal ("doors_close", Find ("doors").GetComponent<Animator> ().lastTrigger);
		// Control comes back between 2.9 and 3.1 s after boarding.
		Run ("wait 2.9");
		Assert.False (CanControl);
		Run ("wait 0.2");
		Assert.True (CanControl);
		Assert.False (Find ("bus").GetComponent<Rigidbody> ().isKinematic);
		Assert.True (Active ("main_camera"));
		Assert.False (Active ("stop_camera"));
		// Level 5 has no second passenger.
		Assert.Equal ("end_point", Game.ArrowTarget ());
		Run ("wait 2");
		Assert.NotEqual (time, Text ("timer_text"));
	}

	[Fact]
	public void SecondPassengerIsPickedUpBeforeTheDropOff ()
	{
		Level (7);
		Run ("drive pickup_point", "board", "wait 3.1");
		Assert.Equal ("second_pickup_point", Game.ArrowTarget ());
		Assert.True (Active ("second_passenger"));
		Assert.False (Active ("end_point"));
		// The drive command matches by tag, and second_pickup_point carries the pickup_point tag.
		Run ("drive pickup_point");
		Assert.True (Find ("second_passenger").GetComponent<SWS.splineMove> ().enabled);
		Run ("board", "wait 3.1");
		Assert.True (Active ("seated_second_passengers_2"));
		Assert.Equal ("end_point", Game.ArrowTarget ());
	}

	[Fact]
	public void DropOffPaysTheBonusUnlocksTheNextLevelAndAsksForARating ()
	{
		PlayerPrefs.SetInt ("UnlockedLevelNumber", 2);
		PlayerPrefs.SetInt ("coins", 100);
		Level (2);
		Run ("drive pickup_point", "board", "wait 3.1", "drive end_point");
		// On drop-off the seated passenger is hidden and the exiting passenger with the same
		// number starts walking.
		Assert.False (Active ("seated_passengers_2"));
		Assert.True (Find ("exiting_passengers_2").GetComponent<SWS.splineMove> ().enabled);
		Run ("wait 10.4");
		Assert.False (Active ("level_complete"));
		Run ("wait 0.2");
		Assert.True (Active ("level_complete"));
		// Level 2 pays 200, and 100 + 200 gives the 300 total that is also saved as coins.
		Assert.Equal ("200", Text ("bonus_text"));
		Assert.Equal ("300", Text ("total_text"));
		Assert.Equal (300, PlayerPrefs.GetInt ("coins"));
		Assert.Equal (3, PlayerPrefs.GetInt ("UnlockedLevelNumber"));
		Assert.True (Active ("rate"));
		Run ("click OnRate");
		Assert.Contains ("details?id=", Application.openedURL);
		Assert.False (Active ("rate"));
	}

	[Fact]
	public void TimeUpShowsItsDialogOnceAtZero ()
	{
		Level (1);
		// 119.9 s already shows 00:00, but the dialog waits until the full 120 s have passed.
		Run ("wait 119.9");
		Assert.Equal ("00:00", Text ("timer_text"));
		Assert.False (Active ("time_up"));
		Run ("wait 0.2");
		Assert.True (Active ("time_up"));
		Assert.Equal (0, Time.timeScale);
		// Hiding the panel by hand and waiting proves the time-up dialog is not shown again.
		Find ("dialog_panel").SetActive (false);
		Run ("wait 1");
		Assert.False (Active ("dialog_panel"));
	}

	[Fact]
	public void PauseStopsTimeAndResumeRunsIt ()
	{
		Level (1);
		Run ("click OnPause");
		Assert.True (Active ("pause"));
		Assert.Equal (0, Time.timeScale);
		var time = Text ("timer_text");
		// Frames still run while paused, but deltaTime is 0, so the timer cannot move.
		Run ("wait 5");
		Assert.Equal (time, Text ("timer_text"));
		Run ("click OnResume", "wait 2");
		Assert.False (Active ("dialog_panel"));
		Assert.Equal (1, Time.timeScale);
		Assert.NotEqual (time, Text ("timer_text"));
	}

	[Fact]
	public void LeavingReloadsTheLevelGoesHomeOrToTheNext ()
	{
		Level (3);
		var ads = Ads;
		var scene = Game.Scene;
		Run ("click OnRestart");
		Assert.NotSame (scene, Game.Scene);
		Assert.Equal (ads + 1, Ads);
		scene = Game.Scene;
		// OnRestart1 reloads without an ad; the count stays at ads + 1 until OnHome.
		Run ("click OnRestart1");
		Assert.NotSame (scene, Game.Scene);
		Assert.Equal ("GamePlay", Game.Scene.name);
		Assert.Equal (ads + 1, Ads);
		Run ("click OnNext");
		Assert.Equal (4, PlayerPrefs.GetInt ("LevelNo"));
		Assert.True (Active ("level_4"));
		Run ("click OnHome");
		Assert.Equal (ads + 2, Ads);
		Assert.Equal ("MainMenu", Game.Scene.name);
	}

	[Fact]
	public void OnlyBeatingTheHighestUnlockedLevelBelowTenUnlocksTheNext_CoinsOnEveryWin ()
	{
		PlayerPrefs.SetInt ("UnlockedLevelNumber", 3);
		// Level 1 is below the highest unlocked level (3), so only coins change: 0 + 200. Winning
		// level 10 adds 400 for 600 and unlocks nothing.
		Win (1);
		Assert.Equal (3, PlayerPrefs.GetInt ("UnlockedLevelNumber"));
		Assert.Equal (200, PlayerPrefs.GetInt ("coins"));
		PlayerPrefs.SetInt ("UnlockedLevelNumber", 10);
		Win (10);
		Assert.Equal (10, PlayerPrefs.GetInt ("UnlockedLevelNumber"));
		Assert.Equal (600, PlayerPrefs.GetInt ("coins"));
	}

	[Fact]
	public void BonusIs200BelowLevelFiveAnd400From_RateOnEvenLevelsOnly ()
	{
		Win (4);
		Assert.Equal ("200", Text ("bonus_text"));
		Assert.True (Active ("rate"));
		Run ("click OnLater");
		Assert.False (Active ("rate"));
		// Coins carry over from Win(4), so the total is 200 + 400 = 600.
		Win (5);
		Assert.Equal ("400", Text ("bonus_text"));
		Assert.Equal ("600", Text ("total_text"));
		Assert.False (Active ("rate"));
	}

	[Fact]
	public void CountdownIs120sToLevelFourAnd180sFromFive ()
	{
		// Both texts are read after the first frame, one second below 2:00 and 3:00.
		Level (4);
		Assert.Equal ("01:59", Text ("timer_text"));
		Level (5);
		Assert.Equal ("02:59", Text ("timer_text"));
	}

	[Fact]
	public void UnknownSteeringChoicesChangeNothing ()
	{
		Game.Open ("MainMenu");
		// Choice 1 saves steering_controls; choice 3 leaves the saved value as it is.
		Run ("click OnControls 1", "click OnControls 3");
		Assert.Equal ("steering_controls", PlayerPrefs.GetString ("controls"));
		Level (1);
		Assert.True (RCC_Settings.Instance.useSteeringWheelForSteering);
		PlayerPrefs.SetString ("controls", "joystick");
		Level (1);
		// RCC_Settings.Instance is static, so an unknown choice leaves what the previous Level(1)
		// set.
		Assert.True (RCC_Settings.Instance.useSteeringWheelForSteering);
		Assert.False (RCC_Settings.Instance.useAccelerometerForSteering);
	}

	[Fact]
	public void PauseAlsoHoldsTheDropOffWait ()
	{
		Level (1);
		// The 20 s wait happens with time stopped, so the full 10.6 s are still needed after
		// resuming.
		Run ("drive pickup_point", "board", "wait 3.1", "drive end_point", "click OnPause", "wait 20");
		Assert.False (Active ("level_complete"));
		Run ("click OnResume", "wait 10.6");
		Assert.True (Active ("level_complete"));
	}

	[Fact]
	public void BusAndPassengerIgnoreTriggersWithOtherTags ()
	{
		Level (1);
		var time = Text ("timer_text");
		// The bus meets the passenger directly. The passenger is Untagged and the bus is not
		// bus_cube, so neither script reacts.
		EngineLoop.Trigger (Find ("bus"), Find ("passenger"));
		Run ("wait 1.5");
		Assert.NotEqual (time, Text ("timer_text"));
		Assert.True (CanControl);
		Assert.True (Active ("passenger"));
		Assert.False (Active ("seated_passengers_1"));
	}
}
