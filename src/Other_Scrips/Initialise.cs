using UnityEngine;

public class Initialise : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// Depends on build order: scene index 1 must be the scene to start.
		Application.LoadLevel(1);
	}
}
