using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// The script that controls all the gameplay. When adding stuff for a new game, start here.
/// </summary>
public class S_Game : MonoBehaviour {

	public Block[] aBlocks;
	public Block miniBlock;
	public GameObject completedBuilding;
	public GameObject levelRing;
	public GameObject levels5;

	public Texture2D grid;
	public Texture2D gridImg_white;
	public Texture2D gridImg_black;
	public int columbAmt;
	public int rowAmt;

	private float dropTime;

	public int blockToSpawn = 1;

	public Block activeBlock;
	public static S_Game instance = null;
	private GameObject[] fallingCubes;
	private GameObject camera;
	public bool[][] a_grid;
	public bool[][] a_fallingCubes;

	private List<GameObject> a_cubes;
	private List<GameObject> a_fullRings = new List<GameObject>();
	private List<int> a_deleteRows = new List<int>();
	private List<GameObject> a_movingRows = new List<GameObject>();
	private List<GameObject> a_levelUpCount = new List<GameObject>();       // Counter to check how many levels have we raised
	private List<int> a_yPositions = new List<int>();                       // All the ring's position in the y-axis. Used as references for the surplus blocks 

	private bool b_lastCoupleOfRows;

	/// <summary>
	/// Sets the instance and grid in Awake so they exist before any Start reads them.
	/// </summary>
	void Awake(){
		instance = this;
		columbAmt = S_GameManager.columbs;
		rowAmt = S_GameManager.rows;
		S_GameManager.instance.blockAmt = aBlocks.Length;
		ResetGrid();
    }
	
	// Use this for initialization
	void Start () {

		camera = GameObject.FindGameObjectWithTag ("MainCamera");
		S_GameManager.ClearLevelEvent += ResetGame;
		S_GameManager.DestroyRowsEvent += OnComplete2Rows;
		SpawnBlockSetup ();
		Block.OnBreakUp += AddLevelCheck;           // AddLevelCheck is connected to the event in Block.cs
		dropTime = S_GameManager.instance.DropTime;

		// Fills the queue with three upcoming blocks; SpawnBlock appends one per spawn so the
		// look-ahead stays the same length.
		for (int i = 0; i < 3; i++) {
			S_GameManager.instance.a_randomgSpawnOrder.Add (Random.Range (0, aBlocks.Length));
		}
    }

    /// <summary>
    /// Set up the game logic for a new level
    /// </summary>
    void SpawnBlockSetup () {
        if (GameObject.FindGameObjectWithTag("Block") != null){
            Destroy(GameObject.FindGameObjectWithTag("Block"));
        }
        // SpawnBlock is only reached through this tween's oncomplete, about one second later.
        iTween.MoveTo(camera, iTween.Hash("position", new Vector3(0, rowAmt - 2, 0), "time", 1f, "easeType", iTween.EaseType.easeInOutBack, "oncompletetarget", gameObject, "oncomplete", "SpawnBlock"));
        iTween.RotateTo(camera, iTween.Hash("rotation", new Vector3(0, 0, 0), "time", 2f));

    }

    /// <summary>
    /// Instantiates the next block. Called when "SpawnBlockSetup()" is called by iTween.MoveTo on the 1st block index
    /// </summary>
    void SpawnBlock(){
        int blockSpawn = S_GameManager.instance.GetBlock(false);
        // Index 7 selects the mini block instead of an entry in aBlocks.
        activeBlock = (blockSpawn == 7) ? miniBlock : aBlocks[blockSpawn];          // int 7 is the mini block
		// The number is set on the prefab before Instantiate, so the new copy carries it.
		activeBlock.blockNr = blockSpawn;
		Instantiate(activeBlock, new Vector3(0, rowAmt - 2, 0), Quaternion.identity);
        iTween.MoveTo(camera, iTween.Hash("position", new Vector3(0, 0, 0), "time", dropTime * 35, "looktarget", activeBlock));
        S_GameManager.instance.a_randomgSpawnOrder.Add(Random.Range(0, aBlocks.Length));
        S_GameManager.instance.randomBlockIndex++;
        
    }
    /// <summary>
    ///  Same as the GameManager.cs - Clear Level. This script need an extra function call so the event has to subscribed separately
    /// </summary>
    void ResetGame(){
        // Each += adds another handler, so this relies on DisableLevelCheck having run before the
        // level was cleared.
        Block.OnBreakUp += AddLevelCheck;
        ClearExcessBlocks();
		SpawnBlockSetup();
    }
	/// <summary>
	/// Performed vertical check to see if the active block can continue downwards.
	/// </summary>
	public bool CheckGridVer(Transform block)
	{
		UpdateGrid();

		// test all the segments to check their row before moving them down
		foreach(Transform segment in block) {
			//transform the position into grid space
			int gridX = (int)Mathf.Round (segment.transform.eulerAngles.y / 20) % columbAmt;
			int gridY = (int)segment.transform.position.y;
			// this segment is placed on the lowest row. But it also needs Angles..
			if(gridY==0)
			{
				return false;
			}
			if(gridX <0)
			{
				gridX =0;
			}
			// there is a cube in the way 
			if(a_grid[gridY-1][gridX])
			{
				return false;
			}
			
		}
		return true;  // if all check out alright, return true
		
	}

	
	/// <summary>
	/// Performed horizontal check to see if the active block can continue in either direction.
	/// </summary>
	public bool CheckGridHor(Transform block, int xPos)
	{
		
		//test all the segments to check their row before moving the block
		foreach(Transform segment in block) {
			//transform the position into grid space
			int gridX = (int)Mathf.Round (segment.transform.eulerAngles.y / 20);
			int gridY = (int)segment.transform.position.y;
			gridX += xPos;
			if(gridX <0)
			{
				// Wraps the column across the seam, so column 0 moved by -1 becomes Columbs-1; it
				// wraps only once, so xPos must stay within one revolution.
				gridX += S_GameManager.instance.Columbs;
			}
			if(gridX> S_GameManager.instance.Columbs-1)
			{
				gridX = gridX - S_GameManager.instance.Columbs;
			}
			// there is a cube in the way 
			if(a_grid[gridY][gridX])
			{
				return false;
			}
			
		}
		return true;  // if all check out alright, return true		
	}

	void AddLevelCheck(){

		if (CheckFullRow (false)){
			MoveFullRows ();
		} else {
			SpawnBlockSetup();
        }
	}

	void MoveFullRows ()
	{
		int aCount = a_movingRows.Count;

		if (aCount >= 2) {
			if (b_lastCoupleOfRows) {
				S_GameManager.instance.Achievement ("ComeBack");
				b_lastCoupleOfRows = false;
			}
		} 
		if (aCount == 4) {
			S_GameManager.instance.Achievement ("4Rows");
		}


		//Calculate the score.
		S_GameManager.instance.CalculateScore (aCount);

		// count the full rings and descend all the cubes on top of those
		iTween.MoveAdd (completedBuilding, Vector3.up * -aCount, 1 * aCount);

		for (int i = 0; i < aCount; i++) {
			if (i !=(aCount-1)) {
				// Rings are staggered 0.7 seconds apart and end one unit apart below -6; with
				// three rows the targets are -9, -8 and -7.
				iTween.MoveTo (a_movingRows [i], iTween.Hash("position", new Vector3 (0, -6 - (a_movingRows.Count - i), 0), "time", 2f, "delay", 0.7f * i, "easetype", iTween.EaseType.easeInOutQuint));

			} else {
				// Only the last ring's tween carries the callback, so BuildingLevelUp runs once
				// per batch and only when aCount is at least 1.
				iTween.MoveTo (a_movingRows [i], iTween.Hash("position", new Vector3 (0, -6 - (a_movingRows.Count - i), 0), "time", 2f, "delay", 0.7f * i, "easetype", iTween.EaseType.easeInOutQuint, "oncompletetarget", gameObject, "oncomplete", "BuildingLevelUp"));
			}
		}
	}

	// check the grid for filled rows
	bool CheckFullRow (bool b_completeRows)
	{
		UpdateGrid ();
		List<GameObject> fullRow;
		int tempCount = 0;

		for (int h = 0; h < rowAmt; h++) {
			fullRow = new List<GameObject>();

			foreach (GameObject cube in a_cubes) {
				int gridX = (int)Mathf.Round(cube.transform.eulerAngles.y/20) % columbAmt;
				// The exact float comparison means cubes must rest at whole-number heights to be
				// counted.
				if (cube.transform.position.y == h){
					if (a_grid[h][gridX]) {
						fullRow.Add (cube);
					}
				}
			}

			if (fullRow.Count == columbAmt) {
				a_movingRows.Add(ReplaceFullRing(fullRow, h));
				// A full row in the top six levels arms the ComeBack achievement for the next
				// clear.
				if (h > rowAmt - 7) {
					print ("GOT SOME OF THE TOP ROWS");
					b_lastCoupleOfRows = true;
				}
			}
			else if (b_completeRows && tempCount < 2) {              // If you are playing pro, the board still has to look something like the arcade version
				a_movingRows.Add (ReplaceFullRing (fullRow, h));	 // ...so for the last 2 grid rows, one cube is still added.
				tempCount++;
			}

		}
		if (a_movingRows.Count>0) {
			return true;
		} else {
			return false;
		}
		
	}

	
	void OnComplete2Rows(){
		// Removes the falling block before the forced rows are built.
		Destroy(GameObject.FindGameObjectWithTag("Block"));
		CheckFullRow (true);
		MoveFullRows ();
    }

    //replace the full ring with a fill ring
    GameObject ReplaceFullRing(List<GameObject> a_fullRow, int level){

	// Logging the y value for the surplused blocks.
	a_yPositions.Add (level);

		foreach (GameObject go in a_fullRow) {
			// Removed from the list first because Destroy only takes effect at the end of the
			// frame.
			a_cubes.Remove (go);
		}
		//add a full ring
		GameObject f_temp = (GameObject)Instantiate (levelRing, Vector3.up * level, Quaternion.identity);
		//destroy the _fullRow
		a_fullRow.ForEach (Destroy);
		return f_temp;
	}


	// Cluster blocks to the completed builing.
	void BuildingLevelUp(){
		foreach (GameObject go in a_movingRows) {
			go.transform.parent = completedBuilding.transform;
			a_levelUpCount.Add (go);

		}

		if (a_levelUpCount.Count >= 5) {
			GameObject tempgo = (GameObject)Instantiate (levels5, Vector3.zero, Quaternion.identity);
			tempgo.transform.parent = completedBuilding.transform;

			a_levelUpCount.GetRange (a_levelUpCount.Count - 5, 5).ForEach (Destroy);
			a_levelUpCount.Clear ();
		}


		// Cleared here rather than in CheckFullRow, because MoveFullRows reads the count until the
		// tweens finish.
		a_movingRows.Clear ();
		CalculateSurplus ();
	}

	// Balancing the bugger for when blocks stay because the level check was done before the move was completed.
	
	void CalculateSurplus (){
		// Works through the logged ring heights from the top down, one per tween; with rings at 2
		// and 5, cubes above 5 drop first, then cubes above 2.
		int nr = a_yPositions.Count - 1;
		if (nr >= 0) {
			GameObject newGO = new GameObject ("Surplus");
			foreach (GameObject go in a_cubes) {
				if (Mathf.RoundToInt (go.transform.position.y) > a_yPositions [nr]) {
					go.transform.parent = newGO.transform;
				}
			}
			iTween.MoveBy (newGO, iTween.Hash ("amount", Vector3.up * -1, "time", 0.7f, "easetype", iTween.EaseType.easeInOutCubic, "oncompletetarget", gameObject, "oncomplete", "MoveSurplus", "oncompleteparams", newGO));
		
		} else {
			if (S_GameManager.instance.a_levelAdvancementAmounts [S_GameManager.instance.levelAdvancementIndex] <= S_GameManager.instance.RingCount) {
				ClearExcessBlocks ();
				S_GameManager.instance.Difficulty++;
				S_GameManager.instance.B_PowerUpsOn = true;
				SpawnBlockSetup();			
            } else {
				S_GameManager.instance.B_PowerUpsOn = true;
				SpawnBlockSetup();
            }
        }
	}

	void MoveSurplus (GameObject obj){
		// The cubes must be detached before the container is destroyed, or they would be destroyed
		// with it.
		obj.transform.DetachChildren ();
		Destroy (obj);
		a_yPositions.RemoveAt (a_yPositions.Count - 1);
		UpdateGrid ();
		// Recurses through the tween callback until every logged height is used, then falls
		// through to the level advancement check.
		CalculateSurplus ();
	}
	/// <summary>
	/// (Re)sets the grid. Should be called in the beginning of every postioning check
	/// </summary>
	public void UpdateGrid(){
		//first reset the grid
		ResetGrid();
		a_cubes = new List<GameObject>(GameObject.FindGameObjectsWithTag("Cube"));
		// The B_2RowsOfCubes flag is true when four or more cubes are on the board.
		if (a_cubes.Count >= 4) {
			S_GameManager.instance.B_2RowsOfCubes = true;
		} else {
			S_GameManager.instance.B_2RowsOfCubes = false;
		}

		//log all the cubes in place
		foreach(GameObject go in a_cubes) {
			int gridX = (int)Mathf.Round(go.transform.eulerAngles.y/20) % columbAmt;
			int gridY = (int)go.transform.position.y;
			a_grid[gridY][gridX] = true;
			
		}
		
		//log all the cubes that are out of bounds
		fallingCubes = GameObject.FindGameObjectsWithTag("FallingCube");
		foreach(GameObject go in fallingCubes)
		{
			int gridX = (int)Mathf.Round(go.transform.eulerAngles.y/20) % columbAmt;
			int gridY = (int)go.transform.position.y;
			if(gridX<0)
			{
				gridX =0;
			}
			a_fallingCubes[gridY][gridX] = true;
		}
	}
	
	/// <summary>
	/// Resets the grid. Called first by "UpdateGrid" but also by "OnComplete2Rows" to make sure the player still gets a decent
	/// game board to create new rows.
	/// </summary>
	private void ResetGrid(){
		if (a_grid != null) {
			System.Array.Clear (a_grid, 0, a_grid.Length - 1);
		}
		// One row more than rowAmt so a segment at height rowAmt still indexes inside the grid.
		a_grid = new bool[rowAmt+1][];

		if(a_fallingCubes != null){
			System.Array.Clear(a_fallingCubes, 0, a_fallingCubes.Length - 1);
		}
		a_fallingCubes = new bool[rowAmt+1][];

		for (int i = 0; i < rowAmt+1; i++)
		{
			a_grid[i] = new bool[ columbAmt];
			a_fallingCubes[i] = new bool[columbAmt];
			for (int j = 0; j < columbAmt; j++)
			{
				a_grid[i][j] = false;
				a_fallingCubes[i][j] = false;
			}
		}
	}

	/// <summary>
	/// Destroys all the blocks used in level in order to either proceed to next level or start a new challenge (score-attack)
	/// </summary>
	public void ClearExcessBlocks(){

		a_cubes = new List<GameObject>(GameObject.FindGameObjectsWithTag("Cube"));
		foreach(GameObject go in a_cubes) {
			Destroy(go);
		}
		ResetGrid ();
		S_GameManager.instance.RingCount = 0;
    }
	
	public void OnDisable(){
		//Unsubscribing from the events
		S_GameManager.ClearLevelEvent -= ResetGame;
		S_GameManager.DestroyRowsEvent -= OnComplete2Rows;
		DisableLevelCheck ();
	}

	public void DisableLevelCheck()
	{
		Block.OnBreakUp -= AddLevelCheck;
	}
}
