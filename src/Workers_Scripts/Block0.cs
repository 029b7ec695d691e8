/*
 * Fills the four layouts for this piece. In layout 0, cube 0 sits at height 2 above three cubes at
 * height 1 spread over angles 20, 0 and -20; each other layout moves one cube down to height 0.
 */
using UnityEngine;

public class Block0 : Block {
	
	protected override void Awake () {
		base.Awake ();
		
		//0
		a_rotGrid[0][0] = new Vector2(0,2);
		a_rotGrid[0][1] = new Vector2(20,1);
		a_rotGrid[0][2] = new Vector2(0,1);
		a_rotGrid[0][3] = new Vector2(-20,1);
		//1
		a_rotGrid[1][0] = new Vector2(0,2);
		a_rotGrid[1][1] = new Vector2(0,1);
		a_rotGrid[1][2] = new Vector2(-20,1);
		a_rotGrid[1][3] = new Vector2(0,0);
		//2
		a_rotGrid[2][0] = new Vector2(20,1);
		a_rotGrid[2][1] = new Vector2(0,1);
		a_rotGrid[2][2] = new Vector2(-20,1);
		a_rotGrid[2][3] = new Vector2(0,0);
			//3
		a_rotGrid[3][0] = new Vector2(0,2);
		a_rotGrid[3][1] = new Vector2(20,1);
		a_rotGrid[3][2] = new Vector2(0,1);
		a_rotGrid[3][3] = new Vector2(0,0);
	}	
}
