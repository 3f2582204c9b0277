// Does Unity's part for the scripts in src/: builds the scenes MainMenu, VehicleSelection and GamePlay
// from objects laid out as the scripts expect (blank placeholders for art), runs the frames on the
// engine stand-in and takes typed commands, one a line (see README.md).
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Builds each scene as a tree of GameObjects and drives it through EngineLoop. Scene and UI are
/// static and are replaced together by Open, so every command acts on the newest scene only.
/// </summary>
public static class Game
{
	/// <summary>
	/// Each EngineLoop.Step is one frame of this many seconds, so "wait 1.5" runs 75 frames.
	/// </summary>
	public const float FrameTime = 0.02f;
	/// <summary>
	/// The root of the current scene. Find and Active search only below it, so the persistent
	/// sound_manager root is never matched; only Show lists it.
	/// </summary>
	public static GameObject Scene;
	/// <summary>The scene's UI script, whose public methods the buttons call.</summary>
	public static MonoBehaviour UI;

	/// <summary>
	/// Boot runs before the first Open so that the SoundManager already exists when MainMenu's
	/// scripts wake. The loop ends at end of input or when Run returns false.
	/// </summary>
	static void Main ()
	{
		Boot ();
		Open ("MainMenu");
		string line;
		while ((line = Console.ReadLine ()) != null && Run (line)) { }
	}

	/// <summary>Makes the SoundManager once, before the first scene; it lives on through scene loads.</summary>
	public static void Boot ()
	{
		// Instance is set in SoundManager.Awake, so a second Boot, which every test constructor
		// makes, does nothing. The first object survives because Awake puts it in EngineLoop's
		// persistent list.
		if (SoundManager.Instance != null)
			return;
		var music = new GameObject ("sound_manager");
		music.AddComponent<AudioSource> ().clip = new AudioClip ("background_music");
		music.AddComponent<SoundManager> ();
		EngineLoop.Load (music);
	}

	/// <summary>Builds the scene in place of the current one, starts it and runs its first frame.</summary>
	public static void Open (string name)
	{
		// Cleared before building, so the request that led here is not acted on again. A LoadScene
		// made while the new scene starts stays set until the next Run checks it.
		SceneManager.requestedScene = null;
		// Any name other than the two menus builds GamePlay.
		Scene = name == "MainMenu" ? MainMenu () : name == "VehicleSelection" ? VehicleSelection () : GamePlay ();
		EngineLoop.Load (Scene);
		// One frame runs at once, so texts written in Start or Update, such as the timer, are
		// already filled when Open returns.
		EngineLoop.Step (FrameTime);
	}

	/// <summary>Runs one command; false when the game ends.</summary>
	public static bool Run (string line)
	{
		// Empty entries are dropped, so a blank line gives no first word, and case null does
		// nothing.
		var words = line.Split (' ', StringSplitOptions.RemoveEmptyEntries);
		switch (words.FirstOrDefault ()) {
		case null:
			break;
		case "quit":
			return false;
		case "click":
			// Button names are public methods of the scene's UI script, found by reflection. The
			// number of words after the name must match the parameter count; one extra word is
			// parsed as an int, so "click Select 4" calls Select(4).
			var method = UI.GetType ().GetMethod (words [1]);
			if (method == null || method.GetParameters ().Length != words.Length - 2)
				Console.WriteLine ("no button " + string.Join (" ", words.Skip (1)) + " in " + Scene.name);
			else
				method.Invoke (UI, words.Length > 2 ? new object [] { int.Parse (words [2]) } : null);
			break;
		case "slide":
			// Sets the slider and then calls changeVolume, as a slider's change event would. The
			// cast holds only while MainMenu is open.
			Find ("volume_slider").GetComponent<Slider> ().value = float.Parse (words [1], CultureInfo.InvariantCulture);
			((MainMenuController) UI).changeVolume ();
			break;
		case "drive":
			// Takes the first active object, depth first, with that tag and a Collider. Because
			// second_pickup_point is tagged pickup_point, "drive pickup_point" reaches whichever
			// pickup marker is active.
			var marker = Active ().FirstOrDefault (o => o.tag == words [1] && o.GetComponent<Collider> () != null);
			if (marker == null)
				Console.WriteLine ("no active " + words [1] + " marker");
			else
				EngineLoop.Trigger (Find ("bus"), marker);
			break;
		case "board":
			// A walker is a passenger whose splineMove is enabled. It meets bus_cube, not the bus
			// itself.
			var walker = Active ().FirstOrDefault (o => o.GetComponent<Passengers_collide_script> () != null && o.GetComponent<SWS.splineMove> ().enabled);
			if (walker == null)
				Console.WriteLine ("no passenger is walking");
			else
				EngineLoop.Trigger (walker, Find ("bus_cube"));
			break;
		case "wait":
			// The seconds become a whole number of frames: "wait 3.1" is 155 frames.
			// Time.timeScale changes each frame's deltaTime, not the frame count, so waiting while
			// paused still steps scripts.
			for (int i = (int) Math.Round (float.Parse (words [1], CultureInfo.InvariantCulture) / FrameTime); i > 0; i--)
				EngineLoop.Step (FrameTime);
			break;
		case "show":
			Show ();
			break;
		default:
			Console.WriteLine ("unknown command: " + line);
			break;
		}
		// A scene that a script asked for during the command is built now, before the next command
		// runs.
		if (SceneManager.requestedScene != null)
			Open (SceneManager.requestedScene);
		// Application.Quit only sets this flag, so the game ends here.
		return !Application.quitRequested;
	}

	/// <summary>The object of that name, one in a shown part of the scene (such as the active level) first.</summary>
	public static GameObject Find (string name) => Scene.transform.Walk ().Where (t => t.gameObject.name == name)
		.OrderBy (t => t.parent?.gameObject.activeInHierarchy == false).First ().gameObject;

	/// <summary>
	/// Objects of the current scene that are shown, meaning they and all their parents are active.
	/// </summary>
	static IEnumerable<GameObject> Active () => Scene.transform.Walk ().Select (t => t.gameObject).Where (o => o.activeInHierarchy);

	/// <summary>The marker of the active level that the arrow faces.</summary>
	public static string ArrowTarget ()
	{
		// A marker counts as faced when the unit vector from the arrow to it differs from
		// arrow.forward by less than 1e-3. Only markers whose level is active are tried, and the
		// name is returned, so second_pickup_point is told apart from pickup_point.
		var arrow = Find ("arrow").transform;
		return Scene.transform.Walk ().FirstOrDefault (t => t.gameObject.tag.EndsWith ("_point")
			&& t.parent.gameObject.activeSelf
			&& ((t.position - arrow.position).normalized - arrow.forward).magnitude < 1e-3f)?.gameObject.name;
	}

	static void Show ()
	{
		Console.WriteLine ("scene " + Scene.name + ", timeScale " + Time.timeScale);
		// Walks every root, including the persistent sound manager, and indents each object two
		// spaces per ancestor.
		foreach (var t in EngineLoop.Roots.SelectMany (r => r.transform.Walk ()).Where (t => t.gameObject.activeInHierarchy)) {
			var indent = "";
			for (var p = t.parent; p != null; p = p.parent)
				indent += "  ";
			// Skip(1) drops the Transform, which the GameObject constructor always adds first.
			Console.WriteLine ((indent + t.gameObject.name + " " + string.Join (", ", t.gameObject.GetComponents ().Skip (1))).TrimEnd ());
		}
		if (Scene.name == "GamePlay")
			Console.WriteLine ("arrow points at " + ArrowTarget ());
	}

	static GameObject Obj (string name, GameObject parent, bool active = true, string tag = "Untagged")
	{
		var o = new GameObject (name) { tag = tag, activeSelf = active };
		o.transform.SetParent (parent?.transform);
		return o;
	}

	static T Add<T> (string name, GameObject parent, bool active = true) where T : Component, new() => Obj (name, parent, active).AddComponent<T> ();

	/// <summary>dialogs: child 0 is the panel that holds the dialogs in the given order.</summary>
	static GameObject Dialogs (GameObject scene, params string [] names)
	{
		var dialogs = Obj ("dialogs", scene);
		var panel = Obj ("dialog_panel", dialogs, false);
		foreach (var name in names)
			Obj (name, panel, false);
		return dialogs;
	}

	static GameObject MainMenu ()
	{
		var scene = Obj ("MainMenu", null);
		var menu = Obj ("menu", scene);
		menu.AddComponent<AudioSource> ().clip = new AudioClip ("menu_sound");
		var script = menu.AddComponent<MainMenuController> ();
		script.click_button_clip = new AudioClip ("click");
		script.volume_slider = Add<Slider> ("volume_slider", scene);
		script.coins_text = Add<Text> ("coins_text", scene);
		script.cpDlg = Obj ("cross_promotion_dialog", scene, false);
		script.soundOn = Obj ("sound_on_icon", scene);
		script.soundOff = Obj ("sound_off_icon", scene);
		script.dialogs = Dialogs (scene, "settings", "exit_confirm", "loading");
		UI = script;
		return scene;
	}

	static GameObject VehicleSelection ()
	{
		var scene = Obj ("VehicleSelection", null);
		var list = Obj ("level_selection", scene);
		list.AddComponent<AudioSource> ().clip = new AudioClip ("menu_sound");
		var script = list.AddComponent<LevelSelectionController> ();
		script.ButtonSoundMusic = new AudioClip ("click");
		script.coins_text = Add<Text> ("coins_text", scene);
		script.LoadingImg = Obj ("loading", scene, false);
		script._Rect = Add<ScrollRect> ("level_list", scene);
		// Each level button has a label as child 0, "open" as child 1 and "lock" as child 2. The
		// tests read children 1 and 2.
		script.Levels = new GameObject [10];
		for (int i = 0; i < 10; i++) {
			var button = script.Levels [i] = Obj ("level_button_" + (i + 1), script._Rect.gameObject);
			Add<Text> ("label", button).text = "" + (i + 1);
			Obj ("open", button);
			Obj ("lock", button);
		}
		UI = script;
		return scene;
	}

	static GameObject GamePlay ()
	{
		var scene = Obj ("GamePlay", null);
		var game = Obj ("game", scene);
		game.AddComponent<AudioSource> ().clip = new AudioClip ("game_play_sound");
		var gp = game.AddComponent<GamePlayController> ();
		var ui = game.AddComponent<Game_Play_UI_Script> ();
		game.AddComponent<TimeScript> ().timebar = Add<Text> ("timer_text", scene);
		ui.click_sound = new AudioClip ("click");
		ui.dialogs = Dialogs (scene, "level_complete", "time_up", "pause", "rate");
		var complete = ui.dialogs.transform.GetChild (0).GetChild (0).gameObject;
		ui.level_complete_bonus = Add<Text> ("bonus_text", complete);
		ui.total_bonus = Add<Text> ("total_text", complete);
		ui.loading = Obj ("loading", scene, false);

		gp.arrow = Obj ("arrow", scene);
		// The arrow is raised 10 above the markers, which lie at y 0.
		gp.arrow.transform.position = new Vector3 (0, 10, 0);
		gp.main_camera = Add<RCC_Camera> ("main_camera", scene).gameObject;
		gp.bus_second_camera = Obj ("stop_camera", scene, false);
		gp.open_doors_animator = Add<Animator> ("doors", scene);

		// The bus starts inactive.
		gp.bus = Obj ("bus", scene, false);
		gp.bus.AddComponent<Rigidbody> ();
		gp.bus.AddComponent<Collider> ();
		gp.bus.AddComponent<RCC_CarControllerV3> ();
		gp.bus.AddComponent<vehicle_collide_script> ().gameplay_script = gp;
		gp.bus.AddComponent<Renderer> ();
		gp.bus.AddComponent<change_material> ().materials = new [] { new Material ("paint_0"), new Material ("paint_1"), new Material ("paint_2") };
		// The passenger's trigger target, tagged bus_cube. The board command triggers passengers
		// against this child, not against the bus.
		Obj ("bus_cube", gp.bus, true, "bus_cube").AddComponent<Collider> ();
		Walkers ("exiting_passengers", gp.bus, 10);
		Obj ("drop_off", gp.bus, false);
		Walkers ("second_exiting_passengers", gp.bus, 5);

		gp.level = new GameObject [10];
		for (int i = 0; i < 10; i++) {
			// Level i+1 is level_(i+1), with its spawn as child 0 at x = i*100. Its pickup marker
			// is active and its end marker starts hidden.
			var level = gp.level [i] = Obj ("level_" + (i + 1), scene, false);
			Obj ("spawn", level).transform.position = new Vector3 (i * 100, 0, 0);
			Marker ("pickup_point", "pickup_point", level, true, new Vector3 (i * 100, 0, 50));
			var waiting = Obj ("waiting_passengers", level);
			Walker ("passenger", waiting, true).AddComponent<Passengers_collide_script> ().gameplay_script = gp;
			// Only levels 6 to 10 (i > 4) get a second passenger and a second pickup point. For
			// level 7, i = 6, so the second point lies at x 550, z 80.
			if (i > 4)
				Walker ("second_passenger", waiting, false).AddComponent<Passengers_collide_script> ().gameplay_script = gp;
			Marker ("end_point", "end_point", level, false, new Vector3 (i * 100 + 50, 0, 100));
			if (i > 4)
				Marker ("second_pickup_point", "pickup_point", level, false, new Vector3 (i * 100 - 50, 0, 80));
		}
		gp.sitting_passenger = Walkers ("seated_passengers", scene, 10);
		gp.sitting_passenger2 = Walkers ("seated_second_passengers", scene, 5);
		UI = ui;
		return scene;
	}

	static void Marker (string name, string tag, GameObject level, bool active, Vector3 position)
	{
		// The Collider is what lets the drive command find the marker.
		Obj (name, level, active, tag).AddComponent<Collider> ().transform.position = position;
	}

	/// <summary>A passenger that walks a path (splineMove, off until a script turns it on) with an Animator.</summary>
	static GameObject Walker (string name, GameObject parent, bool active)
	{
		var passenger = Obj (name, parent, active);
		passenger.AddComponent<Animator> ();
		// splineMove starts disabled; board only finds a passenger once a script has enabled it.
		passenger.AddComponent<SWS.splineMove> ().enabled = false;
		passenger.AddComponent<Collider> ();
		return passenger;
	}

	/// <summary>A group of count hidden passengers, returned in child order.</summary>
	static GameObject [] Walkers (string name, GameObject parent, int count)
	{
		var group = Obj (name, parent);
		// Names run from _1 to _count, such as seated_passengers_5, in the same order as the
		// array.
		return Enumerable.Range (1, count).Select (i => Walker (name + "_" + i, group, false)).ToArray ();
	}
}
