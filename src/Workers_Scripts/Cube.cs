using UnityEngine;

/// <summary>
/// No behaviour here; landed cubes are identified by the "Cube" tag.
/// </summary>
public class Cube : MonoBehaviour {

	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void registerPos(){
	}
}
