/*
 * Controls one falling piece made of child cubes. A MoveDown coroutine lowers it one unit per
 * DropTime while S_Game's vertical check passes. Keys and on-screen buttons turn it in 20-degree
 * steps or switch its cubes to another a_rotGrid layout, and holding drop sets timeScale to 7.
 * When it stops falling, the cubes are tagged, detached and left behind, and OnBreakUp fires; if
 * it cannot fall at spawn, the level ends.
 */
using UnityEngine;
using System.Collections;

public class Block : MonoBehaviour {
	
	private Texture2D BtnGreenImg;
	private Texture2D BtnBlackImg;
	public int blockNr;
	public GUIStyle styleCtrlLeft;
	public GUIStyle styleCtrlRight;
	public GUIStyle styleCtrlRotate;
	public GUIStyle styleCtrlDrop;
	protected int rotIndicator;
	protected GameObject camera;
	protected float dropTimeHolder;
	bool b_drop;

	Rect r_btnLeft;
	Rect r_btnRight;
	Rect r_btnRot;
	Rect r_btnDrop;
	float scalePercent;
	
	/// <summary>
	/// Four layouts indexed by rotIndicator, each holding one (local y angle, local height) pair
	/// per child cube; subclasses fill them after base.Awake allocates the arrays.
	/// </summary>
	protected Vector2[][] a_rotGrid = new Vector2[4][];
	
	public delegate void BlockApartHandler();
	public static event BlockApartHandler OnBreakUp;

	
	protected virtual void Awake () {
		Time.timeScale = 1;
		camera = GameObject.FindGameObjectWithTag ("MainCamera");
		
		for(int i = 0; i < 4; i++) {
           	a_rotGrid[i] = new Vector2[4];
		}
	}
	
	
	void Start () {
		
		scalePercent = S_GameManager.instance.scalePercent;
		
		Texture2D texLeft = styleCtrlLeft.normal.background;
		float btnW = texLeft.width * scalePercent;
		float btnH = texLeft.height * scalePercent;
		
		Texture2D texRot = styleCtrlRotate.normal.background;
		float btnWRot = texRot.width * scalePercent;
		float btnHRot = texRot.height * scalePercent;
		
		// Buttons sit along the bottom edge in the order left, rotate, drop, right, each sized
		// from its texture times scalePercent. For example, a 100x100 texture at 0.5 on an 800x600
		// screen puts left at (0,550) and right at (750,550).
		r_btnLeft = new Rect(0, Screen.height - btnH, btnW, btnH);
		r_btnRight = new Rect(Screen.width - btnW, Screen.height - btnH, btnW, btnH);
		r_btnRot = new Rect(r_btnLeft.width, Screen.height - btnH, btnWRot, btnHRot);
		r_btnDrop = new Rect(r_btnRight.x - btnWRot, Screen.height - btnH, btnWRot, btnHRot);
		
		rotIndicator = 0;
		if(!S_Game.instance.CheckGridVer(transform)){
			S_Game.instance.DisableLevelCheck();
			AfterDrop();
			S_GameManager.instance.LevelOver();
		}
		else StartCoroutine("MoveDown");
	}
	
	void Update () {
		if(Input.GetKeyUp(KeyCode.LeftArrow)){
			RotateBuilding(1);
        }
		if(Input.GetKeyUp(KeyCode.RightArrow)){
			RotateBuilding(-1);
        }
		
		if(Input.GetKeyDown(KeyCode.Space)){
			Time.timeScale = 7;
		}
		if(Input.GetKeyUp(KeyCode.Space)){
			Time.timeScale = 1;
		}
		if(Input.GetKeyUp(KeyCode.UpArrow)){
			RotateBlock(true);
		}
		if(Input.GetKeyUp(KeyCode.DownArrow)){
			RotateBlock(false);
		}

	}
	
	void OnGUI () {
		if(!S_GameManager.instance.B_GamePaused){
			// left BTN < 
			if(GUI.Button(r_btnLeft ,string.Empty,styleCtrlLeft)) {
				RotateBuilding(1);
			}
			
			// right BTN >
			if(GUI.Button(r_btnRight ,string.Empty, styleCtrlRight)) {
				RotateBuilding(-1);
			}
			
			// rot BTN rotate
			if(GUI.Button(r_btnRot ,string.Empty, styleCtrlRotate)) {
				RotateBlock(true);
			}
			
							
			// drop BTN drop
			if(GUI.RepeatButton(r_btnDrop, string.Empty,styleCtrlDrop)) {
				Time.timeScale = 7;
				b_drop = true;
			}else if(b_drop){
				Time.timeScale = 1;
				b_drop = false;
			}
		}
	}

	
	public virtual void RotateBuilding(int direction) {
		// Turns 20 degrees only if S_Game's horizontal check allows it; the camera then eases to
		// the new rotation over 2 seconds.
		if(S_Game.instance.CheckGridHor(transform,1*direction)){

			transform.Rotate(Vector3.up, 20*direction);
			iTween.RotateTo(camera,iTween.Hash("rotation",transform, "time" ,2f));
		}
	}
	
	
	
	public virtual  void RotateBlock(bool b_rotClockwise) {
		
		bool clockwise = true;
		// get array [0]-[3]
		if(b_rotClockwise){
			// Wraps so that 3 + 1 becomes 0 and 0 - 1 becomes 3.
			rotIndicator = rotIndicator+1;
			if(rotIndicator > 3) rotIndicator = 0;
		}
		else{
			rotIndicator = rotIndicator-1;
			if(rotIndicator < 0) rotIndicator = 3;
		}
		
		// loop thru cubes and set pos + rot
		for(int i = 0; i < transform.childCount; i++) {
			
			Transform trans = transform.GetChild(i);
			// set localspace y offset
			int yPos = (int)a_rotGrid[rotIndicator][i].y;
			trans.localPosition = new Vector3(0,yPos,0);
			// set local rot y
			int yRot = (int)a_rotGrid[rotIndicator][i].x;
			trans.transform.localRotation = Quaternion.Euler(270,yRot,0);	
		}
		// check if availiable
		if(!S_Game.instance.CheckGridHor(transform,0)){
			print("CANT ROTATE");
			// rotate back if not availiable
			RotateBlock(b_rotClockwise!=clockwise);
		}
		S_Game.instance.UpdateGrid();
	}
	
	IEnumerator MoveDown() {
		// move down
		if(S_Game.instance.CheckGridVer(transform)){
			transform.Translate(Vector3.up*-1, Space.World);
			yield return new WaitForSeconds(S_GameManager.instance.DropTime);
			StartCoroutine("MoveDown");
		}
		else AfterDrop();
		
	}
	
	
	void AfterDrop () {
		Time.timeScale = 1;
		StopCoroutine("MoveDown");
		foreach (Transform child in transform)
		{
			child.tag = "Cube";
		}	
		// Detached cubes stay in the scene, and the empty parent is destroyed only when OnBreakUp
		// has a subscriber.
		transform.DetachChildren();
		
		if(OnBreakUp != null) {
			OnBreakUp();
			Destroy(gameObject);
		}
	}
}
