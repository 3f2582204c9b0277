/*
 * Reports a passenger touching a collider tagged bus_cube to
 * GamePlayController.passengerOnStopPoint, which seats the passenger and closes the doors.
 */
using UnityEngine;

public class Passengers_collide_script : MonoBehaviour {
	public GamePlayController gameplay_script;
	// Use this for initialization
	void Start ()
	{
	// Resolves the controller component on the object the inspector reference points to.
	gameplay_script = gameplay_script.GetComponent <GamePlayController> ();	
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "bus_cube") {
				gameplay_script.passengerOnStopPoint (other.gameObject.tag);
			}
	}

}
