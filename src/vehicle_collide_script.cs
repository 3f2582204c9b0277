/*
 * Forwards the bus entering a trigger tagged pickup_point or end_point to
 * GamePlayController.vehicleOnStopPoint, passing the tag so it can choose the boarding or drop-off
 * sequence; other tags are ignored.
 */
using UnityEngine;

public class vehicle_collide_script : MonoBehaviour {
public GamePlayController gameplay_script;
	// Use this for initialization
	void Start ()
	{
	// Resolves the controller component on the object the inspector reference points to.
	gameplay_script = gameplay_script.GetComponent <GamePlayController> ();	
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.gameObject.tag == "pickup_point") {
			gameplay_script.vehicleOnStopPoint (other.gameObject.tag);
		} else if (other.gameObject.tag == "end_point") {
			
			gameplay_script.vehicleOnStopPoint (other.gameObject.tag);
		}
	}

}
