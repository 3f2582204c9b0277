/*
 * Runs one bus level. Awake turns the saved one-based level number into an index into level and
 * caches passenger animators and spline movers found by fixed child positions. Start places the
 * bus at the level's child 0 and sets the steering mode and the countdown. Trigger scripts then
 * call vehicleOnStopPoint and passengerOnStopPoint, which with the door and drop-off coroutines
 * move the level through pickup, boarding, driving to child 3 and drop-off, ending in the
 * completion dialog. For indices above 4, isSecondPassenger adds a second pickup at child 4 before
 * the end point, and Update keeps turning the arrow toward arrow_target as each stage moves it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;


public class GamePlayController : MonoBehaviour {

	public GameObject bus;
	public GameObject[] level;
	public GameObject [] sitting_passenger;
	public GameObject[] sitting_passenger2;
	public GameObject arrow;
	public GameObject main_camera;
	public GameObject bus_second_camera;
	public Animator open_doors_animator;
	Animator boarding_passenger_animator,leaving_passenger_animator,second_boarding_passenger_animator,second_leaving_passenger_animator;
	SWS.splineMove boarding_passenger_move,leaving_passenger_move,second_boarding_passenger_move,second_leaving_passenger_move;
	RCC_CarControllerV3 rcc_carcontroller_v3;
	Transform arrow_transform,arrow_target;
	Rigidbody bus_rigidbody;
	int vehicle_no, level_no;
	Game_Play_UI_Script gameplay_ui_Script;
	TimeScript time_Script;
	RCC_Camera rcc_camera;
	/// <summary>
	/// False until the first boarding finishes; onPickUpPointResumeActions sets it, and for indices
	/// above 4 it then selects the second passenger's objects in every later branch.
	/// </summary>
	bool isSecondPassenger;
	// Use this for initialization

	void Awake () {
		isSecondPassenger = false;
		vehicle_no = PlayerPrefs.GetInt ("vehicle_id", 0);
		level_no = PlayerPrefs.GetInt ("LevelNo", 0);
		// LevelNo is stored one-based, so level 1 becomes index 0 for level, sitting_passenger and
		// the bus's per-level children.
		level_no--;

		bus_rigidbody = bus.GetComponent<Rigidbody> ();
		rcc_carcontroller_v3 = bus.GetComponent <RCC_CarControllerV3>();
		open_doors_animator = open_doors_animator.GetComponent<Animator> ();
		boarding_passenger_animator = level [level_no].transform.GetChild (2).transform.GetChild (0).GetComponent<Animator> ();
		boarding_passenger_move  = level [level_no].transform.GetChild (2).transform.GetChild (0).GetComponent<SWS.splineMove> ();
			
		// Only indices above 4 carry a second passenger; its leaving copy under bus child 3 is
		// indexed from 0, so index 5 uses child 0.
		if (level_no > 4) {
			second_boarding_passenger_move = level [level_no].transform.GetChild (2).transform.GetChild (1).GetComponent<SWS.splineMove> ();
			second_leaving_passenger_move = bus.transform.GetChild (3).transform.GetChild (level_no - 5).GetComponent<SWS.splineMove> ();
			second_boarding_passenger_animator = level [level_no].transform.GetChild (2).transform.GetChild (1).GetComponent<Animator> ();
			second_leaving_passenger_animator = bus.transform.GetChild (3).transform.GetChild (level_no - 5).GetComponent<Animator> ();
		}
		leaving_passenger_animator = bus.transform.GetChild (1).transform.GetChild (level_no).GetComponent<Animator> ();
		leaving_passenger_move  = bus.transform.GetChild (1).transform.GetChild (level_no).GetComponent<SWS.splineMove> ();

		gameplay_ui_Script = GetComponent <Game_Play_UI_Script>();
		time_Script = GetComponent <TimeScript>();
		rcc_camera = main_camera.GetComponent<RCC_Camera> ();

	}
	void Start () {
		bus.SetActive (true);
		level [level_no].transform.gameObject.SetActive (true);
		// Child 0 of each level gives the bus spawn pose; child 1 is the first arrow target and is
		// hidden when the first passenger starts walking.
		bus.transform.position = level [level_no].transform.GetChild (0).transform.position;
		bus.transform.rotation = level [level_no].transform.GetChild (0).transform.rotation;
		arrow_transform = arrow.transform;
		arrow_target = level [level_no].transform.GetChild (1).transform;
		// Time.timeScale persists across scene loads and the dialogs leave it at 0, so a restart
		// from a dialog would otherwise start frozen.
		Time.timeScale = 1;

		// An unknown stored value matches no branch and leaves the steering settings as they were.
		string control =  PlayerPrefs.GetString("controls","button_controls");

		if (control == "button_controls") {
			RCC_Settings.Instance.useSteeringWheelForSteering = false;
			RCC_Settings.Instance.useAccelerometerForSteering = false;


		} else if (control == "steering_controls") {
			RCC_Settings.Instance.useSteeringWheelForSteering = true;
			RCC_Settings.Instance.useAccelerometerForSteering = false;

		} else if(control == "tilt_controls") {
			
			RCC_Settings.Instance.useAccelerometerForSteering = true;
			RCC_Settings.Instance.useSteeringWheelForSteering = false;
		}

		// Indices 0 to 3 get 120 seconds and 4 to 9 get 180; any other index leaves timeLeft at 0,
		// so the first timer tick opens the time-out dialog.
		switch (level_no) {
		case  0:

			time_Script.countdowntimeSet (120);
			break;
		case  1:
			time_Script.countdowntimeSet (120);
			break;

		case  2:
			time_Script.countdowntimeSet (120);
			break;
		case  3:
			time_Script.countdowntimeSet (120);
			break;
		case  4:
			time_Script.countdowntimeSet (180);
			break;
		case  5:
			time_Script.countdowntimeSet (180);
			break;
		case  6:
			time_Script.countdowntimeSet (180);
			break;
		case  7:
			time_Script.countdowntimeSet (180);
			break;
		case  8:
			time_Script.countdowntimeSet (180);
			break;
		case  9:
			time_Script.countdowntimeSet (180);
			
			break;
		}
time_Script.resumeCountDownTimer ();

	}
	
	void Update(){


		arrow_transform.LookAt (arrow_target.position);
	

	}

	public void vehicleOnStopPoint(string tag)
	{
		// Every stop freezes the countdown; only onPickUpPointResumeActions restarts it, so the
		// drop-off sequence never times out.
		time_Script.stopCountDownTimer ();
		if (tag == "pickup_point") {

			combineActions ();


			// After the first boarding at an index above 4, the next pickup_point hit is the
			// second pickup at child 4.
			if (level_no > 4 && isSecondPassenger == true) {

				level [level_no].transform.GetChild (4).gameObject.SetActive (false);
				second_boarding_passenger_move.enabled = true;
				second_boarding_passenger_animator.SetTrigger ("Walk");

			} else {
				level [level_no].transform.GetChild (1).gameObject.SetActive (false);
				boarding_passenger_move.enabled = true;
				boarding_passenger_animator.SetTrigger ("Walk");
			}
			
		}
		else if (tag == "end_point") {
			

			combineActions();
			// Swaps the seated passenger for its walking copy under bus child 1 and hides the end
			// point at child 3.
			sitting_passenger [level_no].gameObject.SetActive (false);

			bus.transform.GetChild (1).transform.GetChild (level_no).gameObject.SetActive (true);
			level [level_no].transform.GetChild (3).gameObject.SetActive (false);
			leaving_passenger_move.enabled = true;
			bus.transform.GetChild (2).transform.gameObject.SetActive (true);
			leaving_passenger_animator.SetTrigger ("Walk");

			if (level_no > 4 && isSecondPassenger == true) {
				
				sitting_passenger2 [level_no - 5].gameObject.SetActive (false);
			
				bus.transform.GetChild (3).transform.GetChild (level_no - 5).gameObject.SetActive (true);

				second_leaving_passenger_move.enabled = true;
				second_leaving_passenger_animator.SetTrigger ("Walk");

			}
			// The completion dialog waits for the leaving passengers to walk off; see
			// DropOffCoroutine.
			StartCoroutine ("DropOffCoroutine");
		}

	}

	public void passengerOnStopPoint(string tag)
	{
		if (tag == "bus_cube") {
			
			// The passenger that reached the bus is hidden and its seated copy shown, and its
			// spline mover is disabled so it stops moving.
			if (level_no > 4 && isSecondPassenger == true) {
				level [level_no].transform.GetChild (2).transform.GetChild (1).transform.gameObject.SetActive (false);
				sitting_passenger2 [level_no - 5].gameObject.SetActive (true);
				second_boarding_passenger_move.enabled = false;

			} else {
				level [level_no].transform.GetChild (2).transform.GetChild (0).transform.gameObject.SetActive (false);
				sitting_passenger [level_no].gameObject.SetActive (true);
				boarding_passenger_move.enabled = false;
			}


			StartCoroutine ("DoorClosedCoroutine");	
		}
	}

	/// <summary>
	/// Closes the doors and waits 3 seconds of scaled time before handing control back to the
	/// player.
	/// </summary>
	IEnumerator DoorClosedCoroutine()
	{
		open_doors_animator.SetTrigger ("doors_close");
		yield return new WaitForSeconds (3);
		onPickUpPointResumeActions ();

	}

	/// <summary>
	/// Waits 10 seconds for the drop-off walk, stops the walkers, then after half a second opens
	/// dialog 0, which pays the level reward.
	/// </summary>
	IEnumerator DropOffCoroutine()
	{

		yield return new WaitForSeconds (10);
		leaving_passenger_animator.SetTrigger ("Idle");
		leaving_passenger_move.enabled = false;

		if (level_no > 4 && isSecondPassenger == true) {
			second_leaving_passenger_animator.SetTrigger ("Idle");
			second_leaving_passenger_move.enabled = false;
		}
		yield return new WaitForSeconds (.5f);
		gameplay_ui_Script.ShowDialog (0);
	}

	/// <summary>
	/// Shared stop sequence for pickup and end points: takes control from the player, hides the
	/// arrow, makes the rigidbody kinematic so physics no longer moves the bus, switches to the
	/// second camera and opens the doors.
	/// </summary>
	public void combineActions()
	{
		rcc_carcontroller_v3.canControl =  false;
		arrow.SetActive (false);
		bus_rigidbody.isKinematic = true;
		bus_second_camera.SetActive (true);
		main_camera.SetActive (false);
		open_doors_animator.SetTrigger ("doors_open");
	}

	/// <summary>
	/// Undoes combineActions after a boarding and picks the next target. For index 6, the first
	/// call takes the else branch and sets isSecondPassenger, so the inner check passes: the second
	/// passenger and child 4 are shown and child 3 is hidden again. The second call takes the first
	/// branch and targets child 3. For index 2 the inner check fails and child 3 stays the target.
	/// </summary>
	public void onPickUpPointResumeActions()
	{
		rcc_carcontroller_v3.canControl =  true;
		arrow.SetActive (true);
		bus_rigidbody.isKinematic = false;
		bus_second_camera.SetActive (false);
		main_camera.SetActive (true);

		if (level_no > 4 && isSecondPassenger == true) {
			
			bus.transform.GetChild (0).transform.gameObject.SetActive (false);
			level [level_no].transform.GetChild (2).transform.GetChild (1).transform.gameObject.SetActive (false);
			level [level_no].transform.GetChild (3).gameObject.SetActive (true);
			arrow_target = level [level_no].transform.GetChild (3).transform;
		} else {

			arrow_target = level [level_no].transform.GetChild (3).transform;
			level [level_no].transform.GetChild (3).gameObject.SetActive (true);
			isSecondPassenger = true;
			bus.transform.GetChild (0).transform.gameObject.SetActive (false);
			if (level_no > 4 && isSecondPassenger == true) {
bus.transform.GetChild (0).transform.gameObject.SetActive (true);
level [level_no].transform.GetChild (2).transform.GetChild (1).transform.gameObject.SetActive (true);
				arrow_target = level [level_no].transform.GetChild (4).transform;
				level [level_no].transform.GetChild (4).gameObject.SetActive (true);
				level [level_no].transform.GetChild (3).gameObject.SetActive (false);

		}
		}

		// Restarts the countdown that vehicleOnStopPoint stopped, from the time that was left.
		time_Script.resumeCountDownTimer ();

	}

	/// <summary>
	/// Called by the dialog script; timeScale 0 also zeroes the timer's deltaTime and holds the
	/// WaitForSeconds coroutines.
	/// </summary>
	public void DialogAppearActions()
	{
		rcc_carcontroller_v3.canControl =  false;
		Time.timeScale = 0;
	}

	public void DialogHideActions()
	{
		rcc_carcontroller_v3.canControl =  true;
		Time.timeScale = 1;
	}
}
