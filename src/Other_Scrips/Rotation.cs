/*
 * Spins the object about its local up axis each frame at a random rate chosen in Start: 10 to 49
 * degrees per second clockwise, or -50 to -11 otherwise. When isVortex is set, the public speed is
 * added on top.
 */
using UnityEngine;

public class Rotation : MonoBehaviour {
	
	public bool isVortex = false;
	public bool rotateClockwise = false;
	
	public int speed;
	int clockwiseSpeed;
	int antiClockwiseSpeed;

	// Use this for initialization
	void Start () 
	{
		clockwiseSpeed = Random.Range(10, 50);
		antiClockwiseSpeed = Random.Range(-50, -10);
	}
	
	// Update is called once per frame
	void Update () 
	{
		if(isVortex == true)
		{
			transform.Rotate(Vector3.up * Time.deltaTime * speed); 
		}
		
		if(rotateClockwise == true)
		{
			transform.Rotate(Vector3.up * Time.deltaTime * clockwiseSpeed); 
		}
		else
		{
			transform.Rotate(Vector3.up * Time.deltaTime * antiClockwiseSpeed); 
		}
	}
}
