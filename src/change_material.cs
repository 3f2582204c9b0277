/*
 * Sets this renderer's shared material to the entry in materials at the saved vehicle_id, so that
 * id must lie within the array.
 */
using UnityEngine;

public class change_material : MonoBehaviour {
	public Material[] materials;
	Renderer rend;

	// Use this for initialization
	void Start () {
		rend = GetComponent<Renderer>();
		rend.enabled = true;
		rend.sharedMaterial = materials[PlayerPrefs.GetInt("vehicle_id",0)];

	}

}
