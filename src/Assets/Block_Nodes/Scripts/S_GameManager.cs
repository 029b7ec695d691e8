/*
 * Keeps one persistent copy of the game's progress (score, time, lives, difficulty, stage and
 * level, power-up stock and achievements) and trades it with a server as XML. Awake picks fonts
 * for the screen width and destroys a newer duplicate. Start makes the object survive scene loads
 * and runs Setup, which restores local state from PlayerPrefs. Initialize stores the ids and sends
 * "setup"; the reply reaches OnProcessData, and SetupXML parses it into per-stage score and time
 * tables and award nodes. Send builds every request and queues it while another is in flight, and
 * OnLoadProgress releases the queue one request at a time. Gameplay code drives CalculateScore,
 * Use, LevelOver and Difficulty, static events tell other objects what happened, and OnDisable
 * writes progress back to PlayerPrefs.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;
using System.Collections;

public class S_GameManager : MonoBehaviour {
	// references
	public Texture2D[] a_numbers;
	/// <summary>
	/// Static copies of the inspector values Columbs and Rows, assigned in Awake.
	/// </summary>
	public static int columbs;
	public static int rows = 0;
	public string[] iOS_ProductsForSale;
	public Font[] a_small_fonts;
	public Font[] a_fonts;
	public GUIStyle StyleNotification;
	public Texture2D noteLoading, noteWarning;
	/// <summary>
	/// Set to noteLoading by PurchaseRequest or to noteWarning by PurchaseFailed and
	/// PurchaseCanceled, and read through NoteBGToUse.
	/// </summary>
	private Texture2D noteBGToUse;
	
	// internal
	private int credits;
	private int difficulty;
	public int Rows;
	public int Columbs;
	public bool b_UseLevelScoresAndTimes;
	private bool b_showNote;
	

	/// <summary>
	/// One row scores scorePerRowComplete; several rows score (scorePerRowComplete +
	/// scoreBonusPerRowComplete) per row, in CalculateScore.
	/// </summary>
	public int scorePerRowComplete;
	public int scoreBonusPerRowComplete;
	/// <summary>
	/// Read at levelAdvancementIndex by LevelAdvance, so the index must stay below Count; the
	/// Difficulty setter appends an entry each time it raises the index.
	/// </summary>
	public List<int> a_levelAdvancementAmounts = new List<int>();	
	public int levelAdvancementIndex;
	/// <summary>
	/// Passed to SendReceiveData.LoadXML for every request that Send dispatches.
	/// </summary>
	public string urlToUse = System.String.Empty; // the url used to submit data
	/// <summary>
	/// These four ids fill the settings block of every request; Initialize sets them and SetupXML
	/// overwrites them with the server's values.
	/// </summary>
	private string playerID = "0"; // will be replaced with a registered id
	private string campaignID = "0"; // only needed if someone won a ticket for a campaign
	private string tournamentID = "0"; 
	private string challengeID  = "0"; // challengeIDs (if used should not change through out the life of a challenge)

	private string txt_notification = System.String.Empty;
	private bool b_sound = true; 
	// represents the order in which blocks should be spawned in
	public List<int> a_randomgSpawnOrder = new List<int>();
	public string txt_purchaseBtn = "loading";
	/// <summary>
	/// True when no request is in flight. Send sets it false after dispatching and OnLoadProgress
	/// sets it back on "Loading Complete".
	/// </summary>
	private bool b_xmlLoaded = true;
	private bool b_purchaseBtnsActive = true;
	public bool b_levelSetupComplete;
	public delegate void DestroyRows();
	
	// keeps track of awards (powerUps, badges, gifts)
	public Hashtable h_awards = new Hashtable();
	
	// playable powerups
	public Hashtable h_powerUps = new Hashtable();
	/// <summary>
	/// Keys "allowed_powerUp0" to "allowed_powerUp3" hold how many of each power-up may be used,
	/// kept at most 5 by AssignAllowedPowerUps and AwardPowerUp.
	/// </summary>
	public Hashtable h_allowedPowerUps = new Hashtable();
	
	// queued sends, waiting for the previous request to finish
	private List<ArrayList> a_sendOrder = new List<ArrayList>();
	
	/// <summary>
	/// When difficulty reaches a multiple of this, levelAdvancementIndex rises by one.
	/// </summary>
	public int levelIncreaseRequirementAmt = 10;
	public float countDownTime = 3;	
	/// <summary>
	/// Subtracted from DropTime for each difficulty step; with the default 0.5, one step takes 1
	/// down to 0.5.
	/// </summary>
	public float dropTimeIncrease = 0.5f;
	
	
	public bool b_startGame;
	
	
	/// <summary>
	/// Maps an achievement key to the id reported to Game Center. Setup adds only keys not yet in
	/// the saved "achievementsEarned" string.
	/// </summary>
	public Dictionary<string, string> d_achievements = new Dictionary<string,string>();
	private bool b_powerUpsOn = true;
	
	private delegate void GUIMenu();
	private GUIMenu currentGUIMenu;
	private bool b_initialised;
	private bool b_externalCall;
	private bool b_gamePaused;
	
	public string time;	
	private float startTime; // game start time
	private float pauseStartTime, pauseTime;// pause times
	private float guiTime; // gui realtime
	public int time_rounded; // rounded time (total seconds)
	// broken down into..
	private int time_minutes; // minutes (rounded total seconds converted to minutes)
	private int time_seconds; // seconds remaining overheads of minute conversion
	
	/// <summary>
	/// Awake overwrites this with 960 / biggestImgWidth; with the default 2048 that is 0.46875.
	/// </summary>
	public float scalePercent = 1;
	public float biggestImgWidth = 2048;
	private Font fontSmall;
	private Font font;
	
	private bool b_gameCenter = false;
	private bool b_store = false;
	private bool b_2RowsOfCubes = false;
	private bool b_powerUpUsed = false;
	private bool b_usedLife = false;
	
	/// <summary>
	/// Backing field for DropTime. Setup reloads it from PlayerPrefs, and Reset and the Difficulty
	/// setter change it.
	/// </summary>
	private float _dropTime = 1f;
	
	// these statistics come from the server			
	private int stageAmt;
	private int	levelsPerStage;
	private int currentStage;
	private int currentLevel;
	
	private int gamePlay;
	private int mainScore;
	private int hiScore;
	private int mainTime;
	private int bestTime;
	
	private int defaultLives;
	private int lives;
	
	// array of scores and times
	private int[][] a_levelScores;
	private int[][] a_levelTimes;
	
	
	// pediciton of which block will be used
	public int blockAmt;
	/// <summary>
	/// Index into a_randomgSpawnOrder. GetBlock(true) reads one past it, so the list needs an
	/// element at randomBlockIndex + 1.
	/// </summary>
	public int randomBlockIndex;
	private int completedRings;
	
	// XML setup
	private XmlNodeList xml_scoreTriggers;
	private XmlNodeList xml_levelTriggers;
	private XmlNodeList xml_gamePlayTriggers;
	public XmlNodeList xml_purchaseOptions;
	private XmlNode xml_mainNode; // full xml node
	public XmlNode xml_powerUps; // server awarded powerUps
	private XmlNode xml_badges; // server awarded badges
	private XmlNode xml_gifts; // server awarded gifts
	
	/// <summary>
	/// Counts power-ups used since the difficulty last changed; the setter resets it.
	/// </summary>
	private int powerUpsUsedInCurrentLevel;
	private int powerUpsUsedTotal;
	/// <summary>
	/// Grows with every MainTime increase and is cleared by the Difficulty setter, so it holds the
	/// seconds spent on the current difficulty.
	/// </summary>
	private int levelFinishSeconds;
	/// <summary>
	/// Carries "theMainScore" across the PlayerPrefs.DeleteAll in Setup.
	/// </summary>
	private int theTempMainScore;
	
	// Use this for initialization
    void Awake()
    {
		// how many blocks fit in the assigned column array
		rows = Rows;
		// Copied here so the statics hold the inspector values before any Start runs.
		columbs = Columbs;
		
		// Destroy this to avoid Double ups
		GameObject[] temp_manager = GameObject.FindGameObjectsWithTag("Manager");
		if(temp_manager.Length > 1)
		{
			foreach(GameObject mana in temp_manager)
			{
				S_GameManager tempManager = mana.GetComponent("S_GameManager") as S_GameManager;
				if(tempManager.myLifeTime > this.myLifeTime)
				{ 
					Destroy(this.gameObject);
				}
			}
		}
		
		scalePercent = 1;
		
		// set scale (so the layout does not change, when displayed on a bigger screen)
		scalePercent = 960 / biggestImgWidth * 100 * 0.01f;

		// set font size			
		if(Screen.width < 960)
		{
			font = a_fonts[0];
			fontSmall = a_small_fonts[0];
		}
		else if(Screen.width >= 960 && Screen.width < 1024)
		{
			font = a_fonts[1];
			fontSmall = a_small_fonts[1];
		}
		else if(Screen.width >= 1024 && Screen.width < 2048)
		{
			font = a_fonts[2];
			fontSmall = a_small_fonts[2];
		}
		else if(Screen.width == 2048)
		{
			font = a_fonts[3];
			fontSmall = a_small_fonts[3];
		}
		else 
		{
			// all other (just incase something happends)
			font = a_fonts[1];
			fontSmall = a_small_fonts[1];
		}
		
		// FontToUse returns the font chosen just above, so this must come after the width checks.
		StyleNotification.font = FontToUse;
    }

    void Start()
    {
		// The object persists across scene loads. The increment makes it outrank copies created in
		// later scenes during their Awake check.
		DontDestroyOnLoad(this.gameObject);
		myLifeTime++;
		instance = this;		
		
		// Going through the property sets AudioListener.volume and the sound button style, not
		// just the flag.
		B_Sound = true; // kick in new sound setting
		
		// Setup uses Add on the hash tables and the dictionary, so it must run only once per
		// instance or Add throws on existing keys.
		Setup();
		b_levelSetupComplete = true;
	}
	
	public void Initialize(string initValues){
		
		// Expects "player|campaign|tournament|challenge"; fewer than four parts throws
		// IndexOutOfRangeException.
		string[] temp_inits = initValues.Split('|');
		
		playerID = temp_inits[0];
		campaignID = temp_inits[1];
		tournamentID = temp_inits[2];
		challengeID = temp_inits[3];
		
		b_initialised = true;
		
		SendReceiveData.onXMLReturn += OnProcessData;
		SendReceiveData.onLoadProgress += OnLoadProgress;
		
		// Sent with null info, so only the settings block goes out; the reply comes back through
		// OnProcessData to SetupXML.
		Send("setup", null);
	}

	public void StartGame()
	{
		Time.timeScale = 1;
		b_startGame = true;
		// Real time is used, so the clock in Update ignores Time.timeScale.
		startTime = Time.realtimeSinceStartup;
	}

	void Update()
	{
		if(b_startGame)
		{
			guiTime = Time.realtimeSinceStartup - startTime;
			// The CurrentLevelTime setter passes (value - MainTime) to the additive MainTime
			// setter, so mainTime ends equal to the rounded-up seconds. Example: mainTime 4,
			// guiTime 4.2 gives 5, a delta of 1, so mainTime becomes 5 and levelFinishSeconds
			// gains 1.
			CurrentLevelTime = Mathf.CeilToInt(guiTime);
		}
	}
	
	private void ConnectionWithServer()
	{
		// Seeds the three award keys only when the table is empty, so repeated calls do not throw
		// on Add.
		if(h_awards.Count == 0)
		{
			h_awards.Add("xml_powerUps", xml_powerUps);
			h_awards.Add("xml_badges", xml_badges); 
			h_awards.Add("xml_gifts", xml_gifts);
		}
	}
	
	private void OnProcessData(XmlDocument xmlDoc)
	{
		// Item(1) is the second child, which is the root element when the reply starts with an XML
		// declaration; the root's name picks the branch.
		XmlNode tempXMLNode = xmlDoc.ChildNodes.Item(1);
		string tempXMLKey = tempXMLNode.Name;
		if(tempXMLKey == "setup")
		{
			SetupXML(tempXMLNode);
		}
		else if(tempXMLKey == "purchaseResponse")
		{
			// web response for powerupPurchase
			Lives = int.Parse(tempXMLNode.SelectSingleNode("currentLives").InnerText);
			Credits = int.Parse(tempXMLNode.SelectSingleNode("availibleCredits").InnerText);
			PurchaseResponseEvent();
		}
		else
		{
			ServerRespondedEvent(true);
		}
		
		// whenever this is false... we display a loading graphic over the game
		b_levelSetupComplete = true;
	}

	private void Setup()
	{
		theTempMainScore = PlayerPrefs.GetInt("theMainScore");
		
		// Every stored key except "theMainScore" is wiped here. As a result each HasKey check
		// below finds its key missing, the power-up prefs are set to 0, and h_powerUps keeps its
		// defaults of 5, 5, 5 and 0.
		PlayerPrefs.DeleteAll();
		
		PlayerPrefs.SetInt("theMainScore", theTempMainScore);
		
		
		h_powerUps.Add("powerUp0", 5);
		h_powerUps.Add("powerUp1", 5);
		h_powerUps.Add("powerUp2", 5);
		h_powerUps.Add("powerUp3", 0);
		h_allowedPowerUps.Add("allowed_powerUp0", 0);
		h_allowedPowerUps.Add("allowed_powerUp1", 0);
		h_allowedPowerUps.Add("allowed_powerUp2", 0);
		h_allowedPowerUps.Add("allowed_powerUp3", 0);
		
		for(int i = 0; i < 4; i++)
		{
			if(!PlayerPrefs.HasKey("powerUp"+i))
			{
				PlayerPrefs.SetInt("powerUp"+i, 0);
			}
			else 
			{
				h_powerUps["powerUp"+i] = PlayerPrefs.GetInt("powerUp"+i);
			}
		}
		
		// assign h_allowedPowerUps
		AssignAllowedPowerUps();
		
		// After DeleteAll these defaults always apply: score 0, time 0, lives 1, difficulty 0,
		// dropTime 0.
		if(!PlayerPrefs.HasKey("score"))
		{
			PlayerPrefs.SetInt("score", 0);
		}
		
		if(!PlayerPrefs.HasKey("time"))
		{
			PlayerPrefs.SetInt("time", 0);
		}
		
		if(!PlayerPrefs.HasKey("lives"))
		{
			PlayerPrefs.SetInt("lives", 1);
		}
		if(!PlayerPrefs.HasKey("difficulty"))
		{
			PlayerPrefs.SetInt("difficulty", 0);
		}
		if(!PlayerPrefs.HasKey("dropTime"))
		{
			PlayerPrefs.SetFloat("dropTime", 0);
		}
		if(!PlayerPrefs.HasKey("powerUpsUsedTotal"))
		{
			PlayerPrefs.SetInt("powerUpsUsedTotal", 0);
		}

		powerUpsUsedTotal = PlayerPrefs.GetInt("powerUpsUsedTotal");
		// The keys "currentStage", "currentLevel" and "totalLives" are never written here, so
		// GetInt returns its default of 0.
		currentStage = PlayerPrefs.GetInt("currentStage");
		currentLevel = PlayerPrefs.GetInt("currentLevel");
		mainScore = PlayerPrefs.GetInt("score");
		mainTime = PlayerPrefs.GetInt("time");
		defaultLives = PlayerPrefs.GetInt("totalLives");
		Lives = PlayerPrefs.GetInt("lives");
		DropTime = PlayerPrefs.GetFloat("dropTime");
		difficulty = PlayerPrefs.GetInt("difficulty");
		
		// get the level advancement index
		for(int i = 0; i < difficulty; i++)
		{
			// i starts at 0, which counts as a multiple. With the default 10, difficulty 1 to 10
			// gives an index of 1 and 11 to 20 gives 2.
			if(i % levelIncreaseRequirementAmt == 0)
			{
				levelAdvancementIndex++;
			}
		}
		
		
		if(!PlayerPrefs.HasKey("achievementsEarned"))
		{
			PlayerPrefs.SetString("achievementsEarned", System.String.Empty);
		}
		// This is a substring test against the " | "-separated string that Achievement appends to.
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("4Rows"))
		{ 
			d_achievements.Add("4Rows", "mm_4Rows");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("ComeBack"))
		{ 
			d_achievements.Add("ComeBack", "mm_ComeBack");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("Survivor"))
		{ 
			d_achievements.Add("Survivor", "mm_Survivor");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("NoPowerUps"))
		{ 
			d_achievements.Add("NoPowerUps", "mm_NoPowerUps");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("BigSpender"))
		{ 
			d_achievements.Add("BigSpender", "mm_BigSpender");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("BigOnPowerUps"))
		{ 
			d_achievements.Add("BigOnPowerUps", "mm_BigOnPower_Ups");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("50PowerUps"))
		{ 
			d_achievements.Add("50PowerUps", "mm_50PowerUps");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("Flash"))
		{ 
			d_achievements.Add("Flash", "mm_Flash");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("Level50"))
		{ 
			d_achievements.Add("Level50", "mm_Level50");
		}
		if(!PlayerPrefs.GetString("achievementsEarned").Contains("Level90"))
		{ 
			d_achievements.Add("Level90", "mm_Level90");
		}

	}
	///////////////////////////
	// handle XML setup data 
	private void SetupXML(XmlNode setupXML)
	{
		// Any missing node below makes SelectSingleNode return null, and a non-numeric value makes
		// int.Parse throw, so the reply must contain every field.
		print("SetupXML");
		XmlNode tempGameSettings = setupXML.SelectSingleNode("gameSettings");
		playerID = tempGameSettings.SelectSingleNode("playerId").InnerText;
		campaignID = tempGameSettings.SelectSingleNode("campaignId").InnerText;
		tournamentID = tempGameSettings.SelectSingleNode("tournamentId").InnerText;
		challengeID = tempGameSettings.SelectSingleNode("challengeId").InnerText;
		
		gamePlay = int.Parse(tempGameSettings.SelectSingleNode("gamePlay").InnerText);
			stageAmt = int.Parse(tempGameSettings.SelectSingleNode("stageAmt").InnerText);
			levelsPerStage = int.Parse(tempGameSettings.SelectSingleNode("levelsPerStage").InnerText);
			currentStage = int.Parse(tempGameSettings.SelectSingleNode("currentStage").InnerText);
			currentLevel = int.Parse(tempGameSettings.SelectSingleNode("currentLevel").InnerText);
			
			hiScore = int.Parse(tempGameSettings.SelectSingleNode("mainScore").InnerText);
			mainTime = int.Parse(tempGameSettings.SelectSingleNode("mainTime").InnerText);
			defaultLives = int.Parse(tempGameSettings.SelectSingleNode("lives").InnerText);
			// Written to the field directly, bypassing the Lives setter, so b_usedLife is not
			// touched. A stored count of zero or less is replaced with 5.
			lives = int.Parse(tempGameSettings.SelectSingleNode("currentLives").InnerText);
			
			if(lives <= 0)
			{
				lives = 5;
			}
			
			// difficulty is now single player
			difficulty = int.Parse(tempGameSettings.SelectSingleNode("difficulty").InnerText);
		
		// credits
		
		XmlNode tempCredits = tempGameSettings.SelectSingleNode("credits");
	
				// availible credits is closed-data
				Credits = int.Parse(tempCredits.SelectSingleNode("availibleCredits").InnerText);
				
				// opens a combined-tag list of what can be purchased
				xml_purchaseOptions = tempCredits.SelectSingleNode("purchaseOptions").ChildNodes;
				

		
		// Sized by stageAmt, so the stageScores list must not have more children than that.
		a_levelScores = new int[stageAmt][];
		a_levelTimes = new int[stageAmt][];
		
		XmlNodeList tempStageScoreList = tempGameSettings.SelectSingleNode("stageScores").ChildNodes;
		for(int i = 0; i < tempStageScoreList.Count; i++)
		{
					
					string tempString = tempStageScoreList[i].InnerText;
					// Trimming the trailing bar stops Split from producing an empty last entry
					// that int.Parse would reject. Example: "10-5|150-20|" becomes
					// ["10-5","150-20"], giving scores [10,150] and times [5,20].
					if(tempString.EndsWith("|"))
					{ 
						tempString = tempString.TrimEnd('|');
						print (tempString);
					}
					string[] tempInnerText = tempString.Split('|');
					a_levelScores[i] = new int[tempInnerText.Length];
					a_levelTimes[i] = new int[tempInnerText.Length];
										
					for(int j = 0; j < tempInnerText.Length; j++)
					{
						// separate time and score
						string[] tempSplitString = tempInnerText[j].Split('-');
						a_levelScores[i][j] = int.Parse(tempSplitString[0]);
						a_levelTimes[i][j] = int.Parse(tempSplitString[1]);
					}
		}

		xml_scoreTriggers = setupXML.SelectSingleNode("scoreTriggers").ChildNodes;
		xml_levelTriggers = setupXML.SelectSingleNode("levelTriggers").ChildNodes;
		xml_gamePlayTriggers = setupXML.SelectSingleNode("gamePlayTriggers").ChildNodes;
		
		// Clone makes a deep copy, so the award counts that AwardWeb and UseXML edit belong to
		// this copy, not the received document.
		xml_mainNode = setupXML.Clone();
		
		// references
		h_awards["xml_powerUps"] = xml_mainNode.SelectSingleNode("powerUps");
		h_awards["xml_badges"] = xml_mainNode.SelectSingleNode("badges"); 
		h_awards["xml_gifts"] = xml_mainNode.SelectSingleNode("gifts");
		
		xml_powerUps = xml_mainNode.SelectSingleNode("powerUps");
		xml_badges = xml_mainNode.SelectSingleNode("badges");
		xml_gifts = xml_mainNode.SelectSingleNode("gifts");
		
		// Replays each past difficulty step on top of what Setup already counted. Each step
		// subtracts dropTimeIncrease; difficulty 2 with the default 0.5 lowers DropTime by 1.
		for(int i = 0; i < difficulty; i++)
		{
			DropTime -= dropTimeIncrease;
			if(i % levelIncreaseRequirementAmt == 0)
			{
				levelAdvancementIndex++;
			}
		}

	}
	
	public void CalculateScore(int rowsCompleted)
	{
		// Example with 100 per row and a 50 bonus: 3 rows give 450 and 1 row gives 100. A value of
		// 0 also takes the else branch and adds 100.
		if(rowsCompleted > 1)
		{
			// The setter starts a tween that adds this amount to the main score; nothing is stored
			// in the level table.
			CurrentLevelScore = (scorePerRowComplete + scoreBonusPerRowComplete) * rowsCompleted;
		}
		else 
		{
			CurrentLevelScore = scorePerRowComplete;
		}
		
		RingCount += rowsCompleted;
	}
	
	public int Stage
	{
		get { return currentStage; }
		set
		{
			// The value is a delta, not a new stage. A result outside 0 to stageAmt-1 is ignored.
			// Example: stage 2 with stageAmt 3 rejects +1.
			if(currentStage + value >= 0 && currentStage + value <= stageAmt-1)
			{ 
				currentStage += value;
			}
		}
	}
	
	public int Level
	{
		get{ return currentLevel; }
		set
		{
			if(currentLevel + value >= 0)
			{ 
				
				// Also a delta. With one level per stage there is no upper bound; otherwise the
				// level stays at or below levelsPerStage-1.
				if(levelsPerStage == 1)
				{
					// do not use stages
					currentLevel += value;
					CheckLevelTriggers();
				}
				else if(currentLevel + value <= levelsPerStage-1)
				{
					// use stages
					currentLevel += value;
					CheckLevelTriggers();
				}
			}
		}
	}
	
	public int CurrentLevelScore
	{
		get { return a_levelScores[currentStage][currentLevel]; }
		set{ 
			// Tweens over 2 seconds from MainScore to MainScore+value, calling TweenScoreValue on
			// each update and CheckScoreTriggers at the end.
			iTween.ValueTo(this.gameObject,iTween.Hash(					
				"from", MainScore,
				"to", (MainScore+value),
				"easetype", iTween.EaseType.easeInOutExpo,
				"onupdate", "TweenScoreValue",					
				"time", 2f,
				"oncomplete", "CheckScoreTriggers")
				);
		}
	}
    		
	public int MainScore
	{
		get{ return mainScore; }
		set
		{ 
			// Assignment adds to the score rather than replacing it; Reset writes the field
			// directly to zero it.
			mainScore += value;
		}
	}
	//  this is for the tween
	private void TweenScoreValue(int increments)
	{
		// Passing (target - current) to the additive setter sets mainScore to the tweened value.
		// Example: at 100 with an update of 130, the setter adds 30, giving 130.
		MainScore = increments - MainScore;
	}
	
	public int CurrentLevelTime
	{
		get { return mainTime; }
		set { MainTime = value - MainTime; }
	}
	
	public int MainTime
	{
		get { return mainTime; }
		set 
		{
			// Each increase also goes to levelFinishSeconds, which the Flash check reads.
			mainTime += value;
			levelFinishSeconds += value;
		}
	}
	public int RingCount
	{
		get { return completedRings; }
		set { completedRings = value; }
	}
	
	public int LevelAdvance
	{
		get { return a_levelAdvancementAmounts[levelAdvancementIndex]; }
	}
	
	public float StartTime
	{
		get { return startTime; }
		set 
		{ 
			Time.timeScale = 1;
			startTime = value; 
		}
	}
	
	public int Lives
	{
		get { return lives; }
		set 
		{ 
			// Only a decrease, such as in LevelOver, sets b_usedLife; the Survivor check reads it.
			if(value < lives)
			{ 
				b_usedLife = true;
			}
			lives = value;
		}
	}
	
	public int Difficulty 
	{ 
		get{ return difficulty; } 
		set
		{ 
			// The value is absolute. Any nonzero value counts as one step up: it raises
			// LevelAdvanceEvent, lowers DropTime and may award achievements. Zero restores
			// DropTime to 1.
			difficulty = value; 
			powerUpsUsedInCurrentLevel = 0;
			if(value != 0)
			{
				LevelAdvanceEvent(Difficulty+1);
				DropTime -= dropTimeIncrease; 
				// Example with the default 10: reaching 10 raises the index and appends the list's
				// last amount plus one, so the list must not be empty.
				if(Difficulty % levelIncreaseRequirementAmt == 0)
				{
					levelAdvancementIndex++;
					a_levelAdvancementAmounts.Add(a_levelAdvancementAmounts[a_levelAdvancementAmounts.Count-1]+1);
				}
				
				if(!b_powerUpUsed && difficulty == 10)
				{
					Achievement("NoPowerUps");
				}
				if(!b_usedLife && difficulty == 2)
				{
					Achievement("Survivor");
				}
				// Flash is checked on every nonzero change and compares the seconds spent since
				// the previous change against 200.
				if(levelFinishSeconds <= 200)
				{
					Achievement("Flash");
				}
				if(difficulty == 5)
				{
					Achievement("Level50");
				}
				if(difficulty == 9)
				{
					Achievement("Level90");
				}

			}
			else
			{
				DropTime = 1;
			}
			
			// Cleared in both branches, so the next difficulty starts its timer at zero.
			levelFinishSeconds = 0;
		}
	}
	
	public float DropTime
	{ 
		get{ return _dropTime; }
		set{ _dropTime = value; }
	}
	
	public int GetBlock(bool b_preview)
	{
		if(b_preview)
		{
			// represent what block will be used next
			return a_randomgSpawnOrder[randomBlockIndex+1];
		}
		
		return a_randomgSpawnOrder[randomBlockIndex];
	}
	
	private void CheckScoreTriggers()
	{
		
	}
	
	private void CheckLevelTriggers()
	{
		
	} 
	
	public void Achievement(string achievement)
	{
		// Only keys missing from the saved string reach the dictionary lookup, and Setup
		// registered exactly those keys at start. Each award is appended with " | ", so it is
		// reported only once.
		if(!PlayerPrefs.GetString("achievementsEarned").Contains(achievement))
		{
			GameCenterBinding.reportAchievement(d_achievements[achievement], 100.0f);
			PlayerPrefs.SetString("achievementsEarned", PlayerPrefs.GetString("achievementsEarned")+achievement + " | ");
			print(d_achievements[achievement]);
		}
	}
	
	/// <summary>
	/// OnProcessData raises ServerRespondedEvent, the purchaseResponse branch raises
	/// PurchaseResponseEvent, AwardWeb raises AwardEarnedEvent, LevelOver raises LevelOverEvent,
	/// ClearCurrentLevel raises ClearLevelEvent, the Difficulty setter raises LevelAdvanceEvent and
	/// UsePowerUp3 raises DestroyRowsEvent.
	/// </summary>
	public delegate void ServerReply(bool b_responded);
	public static event ServerReply ServerRespondedEvent;
	
	public delegate void _PurchaseResponse();
	public static event _PurchaseResponse PurchaseResponseEvent;
	
	public delegate void AwardEarned(string awardID, string awardName);
	public static event AwardEarned AwardEarnedEvent;
	
	public delegate void _LevelOver(string whichPopUp);
	public static event _LevelOver LevelOverEvent;
	
	public delegate void _ClearLevel();
	public static event _ClearLevel ClearLevelEvent;
	
	public delegate void _LevelAdvance(int level);
	public static event _LevelAdvance LevelAdvanceEvent;
	
	public static event DestroyRows DestroyRowsEvent;
	
	private string[] AwardWeb(string awardType, string awardID)
	{
		XmlNode awardNode = h_awards["xml_"+awardType] as XmlNode;
		// The XPath selects the child whose id attribute equals awardID; a missing award makes
		// tempNode null.
		XmlNode tempNode = awardNode.SelectSingleNode("*[@id='"+awardID+"']");
		int temp = int.Parse( tempNode.SelectSingleNode("count").InnerText );
		tempNode.SelectSingleNode("count").InnerText = (temp + 1).ToString( );
		AwardEarnedEvent(awardID, tempNode.SelectSingleNode("name").InnerText);
		// The result uses the same shape Send expects for info: [0] element name, [1] id
		// attribute, [2] text. Example: a count of "2" becomes "3".
		string[] tempInfo = { tempNode.Name, awardID, (temp + 1).ToString( )};
		return tempInfo;
	}
	
	// Use Powerups
	public void Use(int powerUpNr)
	{
		// check if we've used a powerUp this level
		b_powerUpUsed = true;
		
		// for the level... counter
		powerUpsUsedInCurrentLevel++;
		// Compared with ==, so each achievement fires when the counter reaches the exact value: 5
		// uses per level, or 50 in total.
		if(powerUpsUsedInCurrentLevel == 5)
		{
			Achievement("BigOnPowerUps");
		}
		// and for the total used!
		powerUpsUsedTotal++;
		if(powerUpsUsedTotal == 50)
		{
			Achievement("50PowerUps");
		}
		
		// check for amount
		int tempValue = (int)h_powerUps["powerUp"+powerUpNr];
		// Only the stock check is gated; the effect below runs even when the count is zero.
		if(tempValue > 0)
		{
			// update the local and allowed powerUpsInventory
			h_powerUps["powerUp"+powerUpNr] = (int)h_powerUps["powerUp"+powerUpNr] -1;
			SetAllowedPU(powerUpNr, GetAllowedPU(powerUpNr)-1);
		}
		
		if(powerUpNr == 0)
		{ 
			StartCoroutine("UsePowerUp0");
		}
		if(powerUpNr == 1)
		{ 
			UsePowerUp1();
		}
		if(powerUpNr == 2)
		{ 
			UsePowerUp2();
		}
		if(powerUpNr == 3)
		{ 
			UsePowerUp3();
		}	
	}
	
	private IEnumerator UsePowerUp0()
	{
		print("USE POWERUP 0");
		b_powerUpsOn = false;

		float tempDropTime = DropTime;
		// Drop time is doubled for 10 seconds of scaled time and then the saved value is restored,
		// so any DropTime change made during the wait is overwritten.
		DropTime *= 2;
		yield return new WaitForSeconds(10);
		StopCoroutine("UsePowerUp0");
		DropTime = tempDropTime;
		b_powerUpsOn = true;
	}
	
	private void UsePowerUp1()
	{
		print("USE POWERUP 1");
		// Inserting at the current index makes GetBlock(false) return this block next and pushes
		// the rest back one.
		a_randomgSpawnOrder.Insert(randomBlockIndex, 1);
	}
	
	private void UsePowerUp2()
	{
		print("USE POWERUP 2");
		a_randomgSpawnOrder.Insert(randomBlockIndex, 7);
	}
	
	private void UsePowerUp3()
	{
		print("USE POWERUP 3");
		b_powerUpsOn = false;
		// b_powerUpsOn is set false and is not set back to true in this method.
		DestroyRowsEvent();
	}
	
	public string UseXML(XmlNode node)
	{
		// locally save the amount of times it's been used
		int tempValue = int.Parse( node.SelectSingleNode("count").InnerText );
		// Decrements the count in the cloned award XML. Example: "3" becomes "2", which is both
		// sent and returned.
		node.SelectSingleNode("count").InnerText = (tempValue - 1).ToString( );
		
		// pack for transmission
		string[] tempInfo = {node.Name, 
							node.Attributes.GetNamedItem("id").Value, 
							(tempValue - 1).ToString( )};
		Send("use", tempInfo);
		
		return (tempValue - 1).ToString( );
	}
	
	public void PurchaseXML(XmlNode purchase)
	{
		string tempID = purchase.Attributes.GetNamedItem("id").Value;
		string [] tempInfo = {tempID};
		// Send adds a purchase element holding this id.
		Send("purchase", tempInfo);
	}
	
	public void Send(string rootElement, string[] a_info)
	{
		// while a request is still loading, queue this one
		if( !b_xmlLoaded ){
			// The request is stored and sent later by OnLoadProgress.
			ArrayList temp = new ArrayList();
			temp.Add(rootElement);
			temp.Add(a_info);
			
			a_sendOrder.Add(temp);
			return;
		}
			
		System.Xml.XmlDocument doc = new System.Xml.XmlDocument();
		System.Xml.XmlDeclaration dec = doc.CreateXmlDeclaration("1.0", "UTF-8", null);
		doc.AppendChild(dec);
		
		System.Xml.XmlElement root = doc.CreateElement(rootElement);
		doc.AppendChild(root);
		
			//<settings>
			System.Xml.XmlElement settings = doc.CreateElement("settings");
			root.AppendChild(settings);
			
				//<playerId>
				System.Xml.XmlElement upPlayerId = doc.CreateElement("playerId");
				upPlayerId.InnerText = playerID;
				settings.AppendChild(upPlayerId);
				
				//<campaignId>
				System.Xml.XmlElement upCampaignId = doc.CreateElement("campaignId");
				upCampaignId.InnerText = campaignID;
				settings.AppendChild(upCampaignId);
				
				//<tournamentId>
				System.Xml.XmlElement upTournamentId = doc.CreateElement("tournamentId");
				upTournamentId.InnerText = tournamentID;
				settings.AppendChild(upTournamentId);
				
				//<challengeId>
				System.Xml.XmlElement upChallengeId = doc.CreateElement("challengeId");
				upChallengeId.InnerText = challengeID;
				settings.AppendChild(upChallengeId);
		
		
		// Every root except these four, including "use", "setup" and "gameOver", gets an element
		// built from info [0], [1] and [2] when info is not null.
		if(rootElement != "score" 
		&& rootElement != "update" 
		&& rootElement != "levelUpdate"
		&& rootElement != "purchase"
		&& a_info != null	)
		{
		
			System.Xml.XmlElement tempXmle = doc.CreateElement(a_info[0]);
			tempXmle.SetAttribute("id", a_info[1]);
			tempXmle.InnerText = a_info[2];
			root.AppendChild(tempXmle);
		
		}
		
		// both of these need the same update
		if(rootElement == "score" 
		|| rootElement == "update"
		|| rootElement == "gameOver"
		|| rootElement == "levelUpdate")
		{ 
				// GAME STATISTICS	
			
				//<currentStage>
				System.Xml.XmlElement upCurrentStage = doc.CreateElement("currentStage");
				upCurrentStage.InnerText = Stage.ToString();
				root.AppendChild(upCurrentStage);
				
				//<currentLevel>
				System.Xml.XmlElement upCurrentLevel = doc.CreateElement("currentLevel");
				upCurrentLevel.InnerText = Level.ToString();
				root.AppendChild(upCurrentLevel);
				
				//<mainTime>
				System.Xml.XmlElement upMainTime = doc.CreateElement("mainTime");
				upMainTime.InnerText = MainTime.ToString();
				root.AppendChild(upMainTime);
				
				//<mainScore>
				System.Xml.XmlElement upMainScore = doc.CreateElement("mainScore");
				upMainScore.InnerText = MainScore.ToString();
				root.AppendChild(upMainScore);
					
				if(rootElement == "levelUpdate")
				{
					//<currentLives>
					System.Xml.XmlElement upCurrentLives = doc.CreateElement("currentLives");
					upCurrentLives.InnerText = Lives.ToString();
					root.AppendChild(upCurrentLives);
				}
			
				//<difficulty>
				System.Xml.XmlElement upDifficulty = doc.CreateElement("difficulty");
				upDifficulty.InnerText = Difficulty.ToString();
				root.AppendChild(upDifficulty);
				
			
				//<stageScores>
				if(mainScore > hiScore)
				{
					System.Xml.XmlElement upStageScores = doc.CreateElement("stageScores");
					for(int i = 0; i < stageAmt; i++)
					{
								//<stage>10-5|150-20|200-30</stage>
								System.Xml.XmlElement upStage = doc.CreateElement("stage");
								string tempScoresInLoop = "";
								// Needs each stage's table to have at least levelsPerStage
								// entries, as SetupXML built them. The output looks like
								// "10-5|150-20|200-30".
								for(int j  = 0; j < levelsPerStage; j++)
								{	
									// levels separated by a bar, none at the end
									tempScoresInLoop += a_levelScores[i][j].ToString() +"-"+a_levelTimes[i][j]+(j == levelsPerStage-1?"":"|");
								}
								upStage.InnerText = tempScoresInLoop;
								upStageScores.AppendChild(upStage);
								
							// Appending a node that is already attached moves it, so the document
							// holds one stageScores element.
							root.AppendChild(upStageScores);
					}
				}
		}
		
		if(rootElement == "purchase")
		{
			System.Xml.XmlElement purchase = doc.CreateElement("purchase");
			purchase.InnerText = a_info[0];
			root.AppendChild(purchase);
		}
		
		
		if(rootElement == "update")
		{
			// An "update" request also carries an award element, so its info must have three
			// entries.
			System.Xml.XmlNode tempAward = doc.CreateElement("award");
			
			System.Xml.XmlElement tempXmle = doc.CreateElement(a_info[0]);
			tempXmle.SetAttribute("id", a_info[1]);
			tempXmle.InnerText = a_info[2];
			tempAward.AppendChild(tempXmle);
				
				root.AppendChild(tempAward);
		}
		print("XML BEING SENT\n"+ root.InnerXml);
		
		
		string xmlString = doc.OuterXml;
		WWWForm myForm = new WWWForm();
		// The whole document, declaration included, is posted as one form field named after the
		// root element.
		myForm.AddField(rootElement, xmlString);   
		
		if( SendReceiveData.instance != null ){
			SendReceiveData.instance.LoadXML(urlToUse, myForm);
		}
		else{
			// If no SendReceiveData exists yet, one is added to this object before the request is
			// loaded.
			gameObject.AddComponent<SendReceiveData>();
			
			SendReceiveData.instance.LoadXML(urlToUse, myForm);
		}
		
		// Cleared only after the request is dispatched, so any Send made before completion is
		// queued.
		b_xmlLoaded = false;
	}
	
	private void OnLoadProgress(string progress){
		// Must match this exact string. Only the first queued request is sent; it reads index 0
		// before RemoveAt, and the rest wait for the next completion.
		if( progress == "Loading Complete" ){
			b_xmlLoaded = true;
			// check for any queued calls
			if(a_sendOrder.Count > 0){
				string a = a_sendOrder[0][0] as string;
				string[] b = a_sendOrder[0][1] as string[];
						
				// get next in line 
				Send(a, b);
				a_sendOrder.RemoveAt(0);
			}
		}
	}
	
	/// <summary>
	/// Clears per-game state. Lives, stage, level and power-up stock are left as they are.
	/// </summary>
	public void Reset()
	{
		B_GamePaused = false;
		b_powerUpUsed = false;
		b_usedLife = false;
		b_powerUpsOn = true;
		b_2RowsOfCubes = false;
		powerUpsUsedInCurrentLevel = 0;
		AssignAllowedPowerUps();
		
		mainTime = 0;
		mainScore = 0;
		startTime = 0f;
		b_startGame = false;
		// Zero takes the setter's reset branch, which also zeroes powerUpsUsedInCurrentLevel and
		// levelFinishSeconds. The index is cleared afterwards so the list read stays at the first
		// entry.
		Difficulty = 0;
		RingCount = 0;
		DropTime = 1;
		levelAdvancementIndex = 0;
	}
	
	private void AssignAllowedPowerUps()
	{
		for(int i = 0; i < 4; i++)
		{
			// The allowance is the count capped at 5. Example: 7 in stock allows 5, while 3 allows
			// 3.
			if((int)h_powerUps["powerUp"+i] >= 5)
			{
				SetAllowedPU(i, 5);
			}
			else
			{
				SetAllowedPU(i, ((int)h_powerUps["powerUp"+i]));
			}
				
		}
	}
	
	public void LevelOver()
	{
		b_levelSetupComplete = false;
		
		Lives --;
		
		// Lives goes down through the setter, which marks a life as used. The popup is "level"
		// while lives stay above zero and "outOfLives" otherwise.
		string tempWhichPopUp = Lives > 0 ? "level" : "outOfLives";
		LevelOverEvent(tempWhichPopUp);
	}
	
	public void PurchaseRequest(int id)
	{
		// buttons are disabled until the purchase action is complete
		b_purchaseBtnsActive = false;
		// Shows the loading note with empty text and disables the buttons until a success, failure
		// or cancel handler runs.
		noteBGToUse = noteLoading;
		txt_notification = System.String.Empty;
		b_showNote = true;
	}
	
	public void PurchaseSuccess(string id)
	{
		print("PURCHASE SUCCEEDED");
		// Unknown ids change nothing, but progress is still saved and the buttons are re-enabled.
		if(id == "mm_10Lives")
		{
			Lives += 10;
		}
		if(id == "mm_25Lives")
		{
			Lives += 25;
		}
		if(id == "mm_40Lives")
		{
			Lives += 40;
		}
		if(id == "mm_multiPack")
		{
			PowerUpsPurchased();
		}
		
		// Called directly to write progress to PlayerPrefs right away.
		OnDisable();
		
		b_purchaseBtnsActive = true;
		b_showNote = false;
	}
	
	public void PurchaseFailed(string error)
	{
		print("PURCHASE FAILED");
		noteBGToUse = noteWarning;
		txt_notification = error;
		// The warning stays visible for 3 seconds, after which ActivatePurchaseBtns hides it and
		// re-enables the buttons.
		StartCoroutine("ActivatePurchaseBtns");
	}
	
	public void PurchaseCanceled(string error)
	{
		print("PURCHASE CANCELED");
		noteBGToUse = noteWarning;
		txt_notification = "CANCELED: "+error;
		StartCoroutine("ActivatePurchaseBtns");
	}
	
	IEnumerator ActivatePurchaseBtns()
	{
		yield return new WaitForSeconds(3f);
		b_purchaseBtnsActive = true;
		b_showNote = false;
		StopCoroutine("ActivatePurchaseBtns");
	}
	
	public void PowerUpsPurchased()
	{
		AwardPowerUp("powerUp0", 5);
		AwardPowerUp("powerUp1", 5);
		AwardPowerUp("powerUp2", 5);
		AwardPowerUp("powerUp3", 2);
	}
	
	public void AwardPowerUp(string powerUpEarned, int qty)
	{
		// The key must already exist, or unboxing null throws.
		h_powerUps[powerUpEarned] = (int)h_powerUps[powerUpEarned]+qty;
		int tempValue = ((int) h_allowedPowerUps["allowed_"+powerUpEarned])+qty;
		// The allowance is capped at 5. Example: 3 allowed plus a quantity of 5 gives 8, which is
		// stored as 5.
		if(tempValue <= 5)
		{
			h_allowedPowerUps["allowed_"+powerUpEarned] = (int) h_allowedPowerUps["allowed_"+powerUpEarned]+qty;
		}
		else
		{
			h_allowedPowerUps["allowed_"+powerUpEarned] = 5;
		}
	
		OnDisable();
	}
	
	// replacement for 'OnApplicationQuit'
	private void OnDisable()
	{
		print("ON DISBALED");
		// progress saving
		PlayerPrefs.SetInt("powerUpsUsedTotal", powerUpsUsedTotal);
		PlayerPrefs.SetInt("score", MainScore);
		PlayerPrefs.SetInt("time", MainTime);
		PlayerPrefs.SetInt("lives", Lives);
		PlayerPrefs.SetFloat("dropTime", DropTime);
		PlayerPrefs.SetInt("difficulty", Difficulty);
		for(int i = 0; i < 4; i++)
		{
			// Skips slots holding null so the cast does not throw.
			if(h_powerUps["powerUp"+i] != null)
			{ 
				PlayerPrefs.SetInt("powerUp"+i, (int)h_powerUps["powerUp"+i]);
			}
		}
	}
	
	public void ClearCurrentLevel()
	{
		if(ClearLevelEvent != null)
		{
			ClearLevelEvent();
		}
	}
	
	public int Credits
	{
		get { return credits; }
		set { credits = value; }
	}
	
	public bool B_GamePaused
	{
		get { return b_gamePaused; }
		set { b_gamePaused = value; }
	}

	public bool B_GameCenter()
	{

		if(GameCenterBinding.isGameCenterAvailable()){
			
			// Requests authentication and then returns the current authentication state; false
			// when Game Center is unavailable or the player is not authenticated at this point.
			GameCenterBinding.authenticateLocalPlayer();
			
			if(GameCenterBinding.isPlayerAuthenticated()){
				return true;
			}
			return false;
		}
		return false;
	}
	
	public bool B_Store 
	{ 
		get{ return b_store; } 
		set{ b_store = value; } 
	}
	
	public bool B_PowerUpsOn
	{
		get { return b_powerUpsOn; }
		set { b_powerUpsOn = value; }
	}
	
	public bool B_2RowsOfCubes
	{
		get { return b_2RowsOfCubes; }
		set { b_2RowsOfCubes = value; }
	}
	
	public bool B_PurchaseBtnsActive
	{
		get { return b_purchaseBtnsActive; }
		set { b_purchaseBtnsActive = value; }
	}
	
	public bool B_Sound 
	{ 
		get{ return b_sound; } 
		set
		{
			b_sound = value;
			// Sound off sets the volume to zero for all audio and switches the button style.
			AudioListener.volume = (value == true ? 1 : 0);
			StyleBtnSound = (value == true ? StyleSoundBtnOn : StyleSoundBtnOff);
		} 
	}
	
	public GUIStyle CurrentSoundBtnStyle{ get{ return StyleBtnSound; } }
	public bool B_showNote{ get{ return b_showNote; } }
	
	
	
	/// <summary>
	/// Gets the font.
	/// </summary>
	/// <value>
	/// The font.
	/// </value>
	public Font FontToUse{ get{return font;} }
	public Font SmallFontToUse{ get{return fontSmall;} }
	
	public int myLifeTime{ 
		get{ return _myLifeTime; } 
		set{ _myLifeTime = value; } 
	}
	public static S_GameManager instance;
	private int _myLifeTime;
	
	
	private GUIStyle StyleBtnSound;
	public GUIStyle StyleSoundBtnOn;
	public GUIStyle StyleSoundBtnOff;
	
	public Texture2D NoteBGToUse{ get{ return noteBGToUse; } }
	public string Txt_notification{ get{ return txt_notification; } }
	
	public int GetAllowedPU(int nr)
	{
		// Keys are built the same way as in AssignAllowedPowerUps; an index outside 0 to 3 gives a
		// null that throws on unboxing.
		return (int) h_allowedPowerUps["allowed_powerUp"+nr];
	}
	
	public void SetAllowedPU(int nr, int amt)
	{
		h_allowedPowerUps["allowed_powerUp"+nr] = amt;
	}
	
	public Texture2D imgFadeBG;
    
}
