/*
 * Draws the in-game HUD and the overlay menus of a level with Unity's immediate-mode GUI, and
 * picks the screen to draw each frame through a delegate. Start scales every layout rect by the
 * manager's scalePercent, subscribes to the manager's static events, freezes Time.timeScale and
 * starts a real-time countdown. OnGUI then draws the countdown, the level-advance banner, the
 * current screen and the manager's note, in that order. Event handlers switch to the level-failed
 * or out-of-lives menus and slide notifications in and out through iTween callbacks. Pause records
 * a real-time timestamp, and UnPause moves the manager's StartTime forward by the paused span.
 */
using UnityEngine;
using System.Xml;
using System.Collections.Generic;

public class S_InGameGUI : MonoBehaviour
{
	#region Member Variables
	/// <summary>
	/// The screen drawn by OnGUI each frame. Start sets it to InGame, and button handlers and
	/// OnLevelOver replace it to change menus.
	/// </summary>
	private GUIMethod currentGUIMethod;
	public Texture2D imgOutOfLivesBG;
	public Texture2D imgLevelFailedBG;
	public Texture2D imgPauseBG;
	public Texture2D imgNotificationBG;
	public Texture2D imgLevelIndBG;
	/// <summary>
	/// Hidden end of the notification slide: its y is minus the notification's height, just above
	/// the top edge, and v_noteShow is the visible end.
	/// </summary>
	private Vector2 v_noteHide;
	private Vector2 v_noteShow;
	private XmlNodeList xml_list;
	public Texture2D imgInst1;
	public Texture2D imgInst2;
	/// <summary>
	/// The instruction page shown now. Instructions switches it between imgInst1 and imgInst2, and
	/// Start uses it to size the instructions panel.
	/// </summary>
	private Texture2D imgCurrentInst;
	public Texture2D[] a_previews;
	public Texture2D[] a_powerUpImgs;
    public Texture2D[] a_livesImgs;
	private XmlNodeList xml_purchaseBtnList;
	private int totalPowerUps;
	private bool b_showNotification;
	private bool b_btnPur0Clicked;
	private bool b_btnPur1Clicked;
	private bool b_btnPur2Clicked;
	private bool b_showLevelAdvance;
	private bool b_purchaseBtnsActive = true;
	private Texture2D imgFadeBG;
	private Texture2D imgNoteType;
	private Texture2D imgFinished;
	/// <summary>
	/// Only the width is used, as the step between digit textures. Each step is cut by 40–45% so
	/// that neighbouring digits overlap.
	/// </summary>
	private Rect r_numberSizes;
	// Layouts for the GUI elements
	private Rect r_GUI_Score;
	private Rect r_GUI_Time;
	private Rect r_GUI_Advance;
	private Rect r_Previews;
	private Rect r_GUIBtns;
	private Rect r_btnNext;
	private Rect r_inst;
	private Rect r_btnClose;
	private Rect r_BtnExitToMenu;
	private Rect r_LevelIndicator;
	private Rect r_LevelTxtImg;
	private Rect r_LevelAdvance;
	private Rect r_BtnPU0;
	private Rect r_BtnPU1;
	private Rect r_BtnPU2;
	private Rect r_BtnPU3;
	private Rect r_Notification;
	// Final Menu Positioning
	public Vector2 v_mlf_btnInfo;
	public Vector2 v_mlf_btnMenu;
	public Vector2 v_mlf_btnReplay;
	public Vector2 v_mlf_btnSound;
	public Vector2 v_mlf_txtScore;
	public Vector2 v_mlf_txtTime;
	public Vector2 v_mlf_txtLevel;
    public Vector2 v_mlf_txtLives;
	// Pause Menu Positioning
	public Vector2 v_mp_btnInfo;
	public Vector2 v_mp_btnMenu;
	public Vector2 v_mp_btnReplay;
	public Vector2 v_mp_btnSound;
	public GUIStyle styleBtnInfo;
	public GUIStyle styleBtnMenu;
	public GUIStyle styleBtnPlay;
	public GUIStyle styleBtnReplay;
	public GUIStyle styleBtnReStart;
	public GUIStyle styleBtnSound;
	public GUIStyle style_BtnExitToMenu;
	public GUIStyle style_Lives;
	public GUIStyle style_TxtBuyLives;
	public GUIStyle style_BtnBuyLives;
    public GUIStyle style_BtnOOL;
	public GUIStyle style_BtnPU0;
	public GUIStyle style_BtnPU1;
	public GUIStyle style_BtnPU2;
	public GUIStyle style_BtnPU3;
	public GUIStyle style_NoteText;
	public GUIStyle style_OOL_Text;
	public GUIStyle style_OOL_CreditsText;
	public GUIStyle style_LF_Text;
	public GUIStyle StyleBtnNext;
	public GUIStyle StyleBtnClose;
	/// <summary>
	/// Keyed by texture name. InGame looks up "preview" plus the manager's block id, so the preview
	/// assets must use that naming or the lookup throws.
	/// </summary>
	public Dictionary<string, Texture2D> h_previews = new Dictionary<string, Texture2D>();
	// Colours for text depending on power up level
	public Color ColourGreen;
	public Color ColourWhite;
	public Color ColourYellow;
	public Color ColourGrey;
	/// <summary>
	/// Keyed by texture name, filled in Start from the manager's a_numbers. The code looks up
	/// single digits, "colon" and "dash". Two textures with the same name make Add throw.
	/// </summary>
	public Dictionary<string, Texture2D> h_numbers = new Dictionary<string, Texture2D>();
	/// <summary>
	/// Maps the names "style_BtnPU0" to "style_BtnPU3" to their styles, so InGame can find a
	/// power-up button's style from its index.
	/// </summary>
	private Dictionary<string, GUIStyle> h_styles = new Dictionary<string, GUIStyle>();
	// Values that change
	private bool b_powerUpsActive = true;

	/// <summary>
	/// The "mm:ss" text shown in the HUD and on the failure menus. It stays "00:00" until the game
	/// starts, then keeps its last value whenever InGame isn't drawn.
	/// </summary>
	string time;

	private string noteText = "This is just temp text";
	private string txt_prod0;
	private string txt_prod1;
	private string txt_prod2;
	private string txt_prod3;
	/// <summary>
	/// Real-time stamp taken by Pause. The menus recompute pauseTime from it every frame, so
	/// UnPause adds the whole paused span.
	/// </summary>
	private float pauseStartTime;
	private float pauseTime;
	private int time_minutes;
	private int time_seconds;
	/// <summary>
	/// CD_StartTime, CD_GUITime and the two ints below run the pre-game countdown on real time,
	/// because Time.timeScale is 0 during it.
	/// </summary>
	private float CD_StartTime;
	private float CD_GUITime;
	private int time_CD_rounded;
	private int time_CD_seconds;
	private float countDown;
	private float scalePercent;
	private float imgSI;
	private float imgBtnExitSize;
	private float scoreW;
	private float scoreH;
	private float nSize;
	private float guiBtnSize;
	private float timeW;
	private float timeH;
	private float advW;
	private float advH;
	private float imgPSize;
	private float livesW;
	private float livesH;
	private float levelW;
	private float levelH;
	private float leveltxtW;
	private float leveltxtH;
	private float imgNotiW;
	private float imgNotiH;
	private float advIndW;
	private float space_30;
	private float space_80;
    private float livesTxtOffset;
	private Vector2 v_levelAdvBegin;
	private Vector2 v_levelAdvEnd;

	// LEVEL FAILED
	private Rect r_LF_imgBG;
	private Rect r_LF_btnGroup;
	private Rect r_LF_btnInfo;
	private Rect r_LF_btnMenu;
	private Rect r_LF_btnReplay;
	private Rect r_LF_btnSound;
	private Rect r_LF_txtScore;
	private Rect r_LF_txtTime;
	private Rect r_LF_txtLevel;
	private Rect r_LF_txtLives;

	// OUT OF LIVES
	private Rect r_OOL_imgBG;
	private Rect r_OOL_btnGroup;
	private Rect r_OOL_score;
	private Rect r_OOL_level;
	private Rect r_OOL_time;
	private Rect r_OOL_credits;
	private Rect r_OOL_btn_option0;
	private Rect r_OOL_btn_option1;
	private Rect r_OOL_btn_option2;
	private Rect r_OOL_btnRestart;
	private Rect r_OOL_btnBuyCredits;
	private Rect r_OOL_txtOpt0;
	private Rect r_OOL_txtOpt1;
	private Rect r_OOL_txtOpt2;

	// PAUSE
	private Rect r_P_imgBG;
	private Rect r_P_btnGroup;
	private Rect r_P_btnInfo;
	private Rect r_P_btnMenu;
	private Rect r_P_btnReplay;
	private Rect r_P_btnSound;
	private Rect r_noteBG;

	private int theTempMainScore;

	/// <summary>
	/// Signature of every screen method that can be put in currentGUIMethod.
	/// </summary>
	delegate void GUIMethod();
	#endregion

	#region Start and GUI
	// Use this for initialization
	void Start()
	{
		// Every size and position below is multiplied by this factor, so designs made at one
		// resolution scale to the screen.
		scalePercent = S_GameManager.instance.scalePercent;
		imgCurrentInst = imgInst1;
        
		Texture2D btnNext = StyleBtnNext.normal.background;
		// Side of the square instructions panel. Example: an instruction image 512 wide at scale
		// 0.5 gives (512+150)*0.5 = 331.
		float instSize = (imgCurrentInst.width + 150) * scalePercent;
		// Coordinates are inside the r_inst group. The Next button is centred horizontally, with
		// 60% of its height hanging below the square, and r_inst adds the button height so the
		// button stays inside the group.
		r_btnNext = new Rect(instSize * 0.5f - btnNext.width * scalePercent * 0.5f, instSize - btnNext.height * scalePercent * .4f, (btnNext.width * scalePercent), (btnNext.height * scalePercent));
		r_inst = new Rect(Screen.width * 0.5f - instSize * 0.5f, Screen.height * 0.5f - (instSize + 140 * scalePercent) * 0.5f, instSize, instSize + r_btnNext.height);

		Texture2D btnClose = StyleBtnClose.normal.background;
		// Close button sits against the group's right edge, 60 unscaled pixels down.
		r_btnClose = new Rect(instSize - btnClose.width * scalePercent, 60, (btnClose.width * scalePercent), (btnClose.height * scalePercent));
		Font fontToUse = S_GameManager.instance.FontToUse;
		style_TxtBuyLives.font = fontToUse;
		style_BtnBuyLives.font = fontToUse;
		style_Lives.font = fontToUse;
		style_OOL_CreditsText.font = fontToUse;
		style_OOL_Text.font = fontToUse;
		style_LF_Text.font = fontToUse;

		// On screens narrower than 800 px, 10 px of padding is added before scaling to the digit,
		// button, preview and notification sizes.
		imgSI = Screen.width < 800 ? 10 : 0;
		// These static events stay subscribed until OnDisable removes the same handlers, so any
		// new event here needs a matching removal there.
		S_GameManager.AwardEarnedEvent += OnAwardEarned;
		S_GameManager.LevelOverEvent += OnLevelOver;
		S_GameManager.LevelAdvanceEvent += OnLevelAdvance;
		S_GameManager.ServerRespondedEvent += OnTurnBtnOn;
		S_GameManager.PurchaseResponseEvent += PurchaseResponse;
		countDown = S_GameManager.instance.countDownTime;
		// Must run before SetupInGameGUI and the banner setup below, because both read
		// h_numbers["0"].
		foreach (Texture2D i in S_GameManager.instance.a_numbers) {
			h_numbers.Add(i.name, i);
		}
		foreach (Texture2D p in a_previews) {
			h_previews.Add(p.name, p);
		}
        
		// The manager's note box is a fixed 1024×256 design size, scaled and centred on screen.
		float noteW = 1024 * scalePercent;
		float noteH = 256 * scalePercent;
		r_noteBG = new Rect(Screen.width * 0.5f - noteW * 0.5f, Screen.height * 0.5f - noteH * 0.5f, noteW, noteH);
		h_styles.Add("style_BtnPU0", style_BtnPU0);
		h_styles.Add("style_BtnPU1", style_BtnPU1);
		h_styles.Add("style_BtnPU2", style_BtnPU2);
		h_styles.Add("style_BtnPU3", style_BtnPU3);
		imgFadeBG = S_GameManager.instance.imgFadeBG;
		SetupInGameGUI();
		SetupMenuLevelFailed();
		SetupMenuOutOfLives();
		SetupMenuPause();
        
		// The banner rect uses the unscaled size of the "0" texture. Its x is centred, and its y
		// is animated between v_levelAdvBegin (50 scaled px above the top) and v_levelAdvEnd
		// (vertically centred).
		Texture2D num = h_numbers["0"];
		nSize = (imgSI + num.width) * scalePercent;
		r_LevelAdvance = new Rect(Screen.width * 0.5f - num.width * 0.5f, Screen.height * 0.5f - num.height * 0.5f, num.width, num.height);
		v_levelAdvBegin = new Vector2(r_LevelAdvance.x, -50 * scalePercent);
		v_levelAdvEnd = new Vector2(r_LevelAdvance.x, Screen.height * 0.5f - num.height * 0.5f);
		time = "00:00";
		// Real time is used because Time.timeScale is set to 0 below, which stops scaled game time
		// during the countdown.
		CD_StartTime = Time.realtimeSinceStartup;
		S_GameManager.instance.Reset();
		// The countdown is drawn by OnGUI on top of InGame. This class sets Time.timeScale back to
		// 1 only before it loads scene 0.
		currentGUIMethod = InGame;
		Time.timeScale = 0;
	}

	private void OnGUI()
	{
		if (!S_GameManager.instance.b_startGame) {
			// Remaining seconds are rounded up. Example: countDown 3 with 0.4 s elapsed gives 2.6,
			// so texture "3" is shown. The "0" texture stays up until the remaining time reaches
			// -1. Then the modulo result is negative, and StartGame is called on each frame until
			// b_startGame is true.
			CD_GUITime = countDown - (Time.realtimeSinceStartup - CD_StartTime);
			time_CD_rounded = Mathf.CeilToInt(CD_GUITime);
			time_CD_seconds = time_CD_rounded % 60;
			
			if (time_CD_seconds >= 0) {			
				// Each value the countdown can show needs a texture named by that number.
				Texture2D c = h_numbers[time_CD_seconds.ToString()];
				GUI.Label(new Rect(Screen.width * 0.5f - c.width * 0.5f, Screen.height * 0.5f - c.height * 0.5f, c.width, c.height), c);
			}
			else {
				S_GameManager.instance.StartGame();
			}
		}
        
		// Shows Difficulty+1 with each digit placed 60% of a cell width after the previous one,
		// inside the rect that MoveLevelAdv animates.
		if (b_showLevelAdvance) {
			char[] levelDigits = (S_GameManager.instance.Difficulty + 1).ToString().ToCharArray();
			GUI.BeginGroup(r_LevelAdvance);
			for (int rev = 0; rev < levelDigits.Length; rev++) {
				Texture2D numberImg = h_numbers[levelDigits[rev].ToString()];
				GUI.Label(new Rect(rev * (r_numberSizes.width - r_numberSizes.width * 0.4f), 0, numberImg.width, numberImg.height), numberImg);
			}
			GUI.EndGroup();
		}
		// The screen is drawn after the countdown and banner, so a menu's full-screen fade covers
		// them. The manager's note is drawn last, on top of everything.
		currentGUIMethod();
		if (S_GameManager.instance.B_showNote) {
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), imgFadeBG);
			GUI.DrawTexture(r_noteBG, S_GameManager.instance.NoteBGToUse); 
			GUI.Label(r_noteBG, S_GameManager.instance.Txt_notification, S_GameManager.instance.StyleNotification);
		}
	}

	#endregion

	#region GUI Setup Methods
	void SetupInGameGUI()
	{
		#region Setup Textures
		Texture2D imgBtnExit = style_BtnExitToMenu.normal.background;
		Texture2D guiBtn = style_BtnPU0.active.background;
		Texture2D imgNum0 = h_numbers["0"];
		Texture2D imgB = a_livesImgs[0];
		Texture2D imgPreviewCube = a_previews[0];
		Texture2D imgLocation = style_Lives.normal.background;
		#endregion

		#region Setup Sizes
		// Digit cell size. Example: a digit 100 px wide with imgSI 0 at scale 0.5 gives 50.
		nSize = (imgSI + imgNum0.width) * scalePercent;
		imgBtnExitSize = imgBtnExit.width * scalePercent;
		scoreW = 620 * scalePercent;
		scoreH = 200 * scalePercent;
		livesW = imgLocation.width * scalePercent;
		livesH = imgLocation.height * scalePercent;
        livesTxtOffset = -10f * scalePercent;
		guiBtnSize = (imgSI + imgB.width) * scalePercent;
		timeW = 620 * scalePercent;
		timeH = 200 * scalePercent;
		advW = 300 * scalePercent;
		advH = 150 * scalePercent;
		imgPSize = (imgSI + imgPreviewCube.width) * scalePercent;
		levelW = 280 * scalePercent;
		levelH = 300 * scalePercent;
		leveltxtW = imgLevelIndBG.width * 0.5f * scalePercent;
		leveltxtH = (imgLevelIndBG.height * 0.5f - 50) * scalePercent;
		imgNotiW = (imgSI + imgNotificationBG.width) * scalePercent;
		imgNotiH = (imgSI + imgNotificationBG.height) * scalePercent;
		space_30 = 30 * scalePercent;
		space_80 = 80 * scalePercent;
		#endregion
		#region Individual positioning rects
		// Exit button sits in the top-right corner with a 10 scaled px margin, and the score block
		// ends at the button's left edge.
		r_BtnExitToMenu = new Rect(Screen.width - imgBtnExitSize - 10 * scalePercent, 0, imgBtnExitSize, imgBtnExitSize);
		r_GUI_Score = new Rect(r_BtnExitToMenu.x - scoreW, 0, scoreW, scoreH);
		r_numberSizes = new Rect(0, 0, nSize, nSize);
		r_GUIBtns = new Rect(0, 0, guiBtnSize * 0.5f, guiBtnSize * 0.5f);
		// The time block starts right of the lives/power-up column width.
		r_GUI_Time = new Rect(livesW, 0, timeW, timeH);
		// Below the exit button. InGame rebuilds this rect every frame to fit the length of the
		// count text.
		r_GUI_Advance = new Rect(Screen.width - advW, imgBtnExitSize, advW, advH);
		// Preview square, half the padded preview size, kept 30 scaled px from the right edge
		// under the advance block. The level indicator is stacked below it.
		r_Previews = new Rect(Screen.width - 30 * scalePercent - imgPSize * 0.5f, r_GUI_Advance.y + advH, imgPSize * 0.5f, imgPSize * 0.5f);
		r_LevelIndicator = new Rect(Screen.width - levelW, r_Previews.y + r_Previews.height, levelW, levelH);
		r_LevelTxtImg = new Rect(0, 0, leveltxtW, leveltxtH);
		// Starts hidden above the screen. MoveNote later moves it between v_noteHide and
		// v_noteShow, which is 20 scaled px from the top.
		r_Notification = new Rect(Screen.width * 0.5f - imgNotiW * 0.5f, imgNotiH * -1, imgNotiW, imgNotiH);
		r_BtnPU0 = new Rect(0, 0, (guiBtn.width * scalePercent), (guiBtn.height * scalePercent));
		r_BtnPU1 = new Rect(0, (guiBtn.height * scalePercent), (guiBtn.width * scalePercent), (guiBtn.height * scalePercent));
		r_BtnPU2 = new Rect(0, (guiBtn.height * 2 * scalePercent), (guiBtn.width * scalePercent), (guiBtn.height * scalePercent));
		r_BtnPU3 = new Rect(0, (guiBtn.height * 3 * scalePercent), (guiBtn.width * scalePercent), (guiBtn.height * scalePercent));
		v_noteShow = new Vector2(r_Notification.x, 20 * scalePercent);
		v_noteHide = new Vector2(r_Notification.x, imgNotiH * -1);
		#endregion
	}
	
	private void SetupMenuLevelFailed()
	{
		#region Setup Textures
		Texture2D imgBtnInfo = styleBtnInfo.normal.background;
		Texture2D imgBtnMenu = styleBtnMenu.normal.background;
		#endregion
		#region Setup Sizes
		// The background is taken as square, so its width serves as both sides. Every position
		// below is a design-space coordinate inside the centred group, multiplied by scalePercent.
		float bgSize = imgLevelFailedBG.width * scalePercent;
		float scBtnInf = imgBtnInfo.width * scalePercent;
		float scBtnMen = imgBtnMenu.width * scalePercent;
		float levelTxtW = 90 * scalePercent;
		float levelTxtH = 50 * scalePercent;
		float scoreTxtW = 380 * scalePercent;
		float scoreTxtH = 50 * scalePercent;
		#endregion
		#region Custom Positions, write - read - translocate - scale
		// These public fields are overwritten here on every Start, so Inspector values for them
		// have no effect. Layout changes belong in these numbers.
		v_mlf_txtLevel = new Vector2(580 * scalePercent, 476 * scalePercent);
		v_mlf_txtLives = new Vector2(868 * scalePercent, 476 * scalePercent);
		v_mlf_txtScore = new Vector2(580 * scalePercent, 537 * scalePercent);
		v_mlf_txtTime = new Vector2(580 * scalePercent, 595 * scalePercent);
		v_mlf_btnInfo = new Vector2(132 * scalePercent, 750 * scalePercent);
		v_mlf_btnMenu = new Vector2(258 * scalePercent, 720 * scalePercent);
		v_mlf_btnReplay = new Vector2(492 * scalePercent, 716 * scalePercent);
		v_mlf_btnSound = new Vector2(742 * scalePercent, 750 * scalePercent);
		#endregion
		#region Individual positioning rects
		r_LF_btnGroup = new Rect(Screen.width * 0.5f - bgSize * 0.5f, Screen.height * 0.5f - bgSize * 0.5f, bgSize, bgSize);
		r_LF_imgBG = new Rect(0, 0, bgSize, bgSize);
		r_LF_txtScore = new Rect(v_mlf_txtScore.x, v_mlf_txtScore.y, scoreTxtW, scoreTxtH);
		r_LF_txtTime = new Rect(v_mlf_txtTime.x, v_mlf_txtTime.y, scoreTxtW, scoreTxtH);
		r_LF_txtLevel = new Rect(v_mlf_txtLevel.x, v_mlf_txtLevel.y, levelTxtW, levelTxtH);
		r_LF_txtLives = new Rect(v_mlf_txtLives.x, v_mlf_txtLives.y, levelTxtW, levelTxtH);
		r_LF_btnInfo = new Rect(v_mlf_btnInfo.x, v_mlf_btnInfo.y, scBtnInf, scBtnInf);
		r_LF_btnMenu = new Rect(v_mlf_btnMenu.x, v_mlf_btnMenu.y, scBtnMen, scBtnMen);
		r_LF_btnReplay = new Rect(v_mlf_btnReplay.x, v_mlf_btnReplay.y, scBtnMen, scBtnMen);
		r_LF_btnSound = new Rect(v_mlf_btnSound.x, v_mlf_btnSound.y, scBtnInf, scBtnInf);
		#endregion
	}

	private void SetupMenuOutOfLives()
	{
		#region Texture sizes
		// The same square-background scheme as the level-failed menu, with one size taken from
		// style_BtnBuyLives shared by all option labels and buttons.
		float bgSize = imgOutOfLivesBG.width * scalePercent;
		float txtW = 250 * scalePercent;
		float txtH = 68 * scalePercent;
		float creditsW = 300 * scalePercent;
		float creditsH = 68 * scalePercent;
		Texture2D imgBtnPurchaseOption = style_BtnBuyLives.normal.background;
		float imgBtnOptW = imgBtnPurchaseOption.width * scalePercent;
		float imgBtnOptH = imgBtnPurchaseOption.height * scalePercent;
		Vector2 v_scoreBegin = new Vector2(85 * scalePercent, 264 * scalePercent);
		Vector2 v_levelBegin = new Vector2(390 * scalePercent, 264 * scalePercent);
		Vector2 v_timeBegin = new Vector2(690 * scalePercent, 264 * scalePercent);
		Vector2 v_creditsBegin = new Vector2(620 * scalePercent, 518 * scalePercent);
		// Three purchase columns at x 96, 380 and 662. Each label row (y 630) sits above its
		// button row (y 710), all in design units scaled by scalePercent.
		Vector2 v_txtPos_option0 = new Vector2(96 * scalePercent, 630 * scalePercent);
		Vector2 v_txtPos_option1 = new Vector2(380 * scalePercent, 630 * scalePercent);
		Vector2 v_txtPos_option2 = new Vector2(662 * scalePercent, 630 * scalePercent);
		Vector2 v_btn_pos_option0 = new Vector2(96 * scalePercent, 710 * scalePercent);
		Vector2 v_btn_pos_option1 = new Vector2(380 * scalePercent, 710 * scalePercent);
		Vector2 v_btn_pos_option2 = new Vector2(662 * scalePercent, 710 * scalePercent);
		Vector2 v_btnPurRestart = new Vector2(222 * scalePercent, 847 * scalePercent);
		Vector2 v_btnBuyCredits = new Vector2(552 * scalePercent, 847 * scalePercent);
		#endregion
		r_OOL_imgBG = new Rect(0, 0, bgSize, bgSize);
		#region Individual positioning rects
		r_OOL_btnGroup = new Rect(Screen.width * 0.5f - bgSize * 0.5f, Screen.height * 0.5f - bgSize * 0.5f, bgSize, bgSize);
		r_OOL_score = new Rect(v_scoreBegin.x, v_scoreBegin.y, txtW, txtH);
		r_OOL_level = new Rect(v_levelBegin.x, v_levelBegin.y, txtW, txtH);
		r_OOL_time = new Rect(v_timeBegin.x, v_timeBegin.y, txtW, txtH);
		r_OOL_credits = new Rect(v_creditsBegin.x, v_creditsBegin.y, creditsW, creditsH);
		r_OOL_txtOpt0 = new Rect(v_txtPos_option0.x, v_txtPos_option0.y, imgBtnOptW, imgBtnOptH);
		r_OOL_txtOpt1 = new Rect(v_txtPos_option1.x, v_txtPos_option1.y, imgBtnOptW, imgBtnOptH);
		r_OOL_txtOpt2 = new Rect(v_txtPos_option2.x, v_txtPos_option2.y, imgBtnOptW, imgBtnOptH);
		r_OOL_btn_option0 = new Rect(v_btn_pos_option0.x, v_btn_pos_option0.y, imgBtnOptW, imgBtnOptH);
		r_OOL_btn_option1 = new Rect(v_btn_pos_option1.x, v_btn_pos_option1.y, imgBtnOptW, imgBtnOptH);
		r_OOL_btn_option2 = new Rect(v_btn_pos_option2.x, v_btn_pos_option2.y, imgBtnOptW, imgBtnOptH);
		r_OOL_btnRestart = new Rect(v_btnPurRestart.x, v_btnPurRestart.y, imgBtnOptW, imgBtnOptH);
		r_OOL_btnBuyCredits = new Rect(v_btnBuyCredits.x, v_btnBuyCredits.y, imgBtnOptW, imgBtnOptH);
		#endregion
	}

	private void SetupMenuPause()
	{
		#region Setup Textures
		Texture2D imgBtnInfo = styleBtnInfo.normal.background;
		Texture2D imgBtnMenu = styleBtnMenu.normal.background;
		#endregion
		#region Setup sizes
		// Sized from the level-failed background, so the pause and level-failed menus share one
		// group size and the same button positions.
		float bgSize = imgLevelFailedBG.width * scalePercent;
		float scBtnInf = imgBtnInfo.width * scalePercent;
		float scBtnMen = imgBtnMenu.width * scalePercent;
		#endregion
		#region Custom Positions, write - read - translocate - scale
		v_mp_btnInfo = new Vector2(132 * scalePercent, 750 * scalePercent);
		v_mp_btnMenu = new Vector2(258 * scalePercent, 720 * scalePercent);
		v_mp_btnReplay = new Vector2(492 * scalePercent, 716 * scalePercent);
		v_mp_btnSound = new Vector2(742 * scalePercent, 750 * scalePercent);
		#endregion
		#region Individual positioning rects
		r_P_btnGroup = new Rect(Screen.width * 0.5f - bgSize * 0.5f, Screen.height * 0.5f - bgSize * 0.5f, bgSize, bgSize);
		r_P_imgBG = new Rect(0, 0, bgSize, bgSize);
		r_P_btnInfo = new Rect(v_mp_btnInfo.x, v_mp_btnInfo.y, scBtnInf, scBtnInf);
		r_P_btnMenu = new Rect(v_mp_btnMenu.x, v_mp_btnMenu.y, scBtnMen, scBtnMen);
		r_P_btnReplay = new Rect(v_mp_btnReplay.x, v_mp_btnReplay.y, scBtnMen, scBtnMen);
		r_P_btnSound = new Rect(v_mp_btnSound.x, v_mp_btnSound.y, scBtnInf, scBtnInf);
		#endregion
	}
	#endregion

	#region GUI Screens
	void InGame()
	{
		if (S_GameManager.instance.b_startGame) {
			// Formats the manager's whole seconds. Example: MainTime 125 gives 2 and 5, which
			// format as "02:05".
			time_minutes = S_GameManager.instance.MainTime / 60;
			time_seconds = S_GameManager.instance.MainTime % 60;
			time = string.Format("{0:00}:{1:00}", time_minutes, time_seconds);
		}
		char[] timeDigits = time.ToCharArray();
		GUI.BeginGroup(r_GUI_Time);
		for (int tim = 0; tim < timeDigits.Length; tim++) {
			// ':' maps to the "colon" texture and every other character to its digit texture. Each
			// step is 55% of a cell: a 50 px cell gives a 27.5 px step.
			Texture2D timeImg = (timeDigits[tim].ToString() == ":") ? h_numbers["colon"] : h_numbers[timeDigits[tim].ToString()];
			GUI.Label(new Rect((tim) * (r_numberSizes.width - r_numberSizes.width * 0.45f), 0, r_numberSizes.width, r_numberSizes.height), timeImg);
		}
		GUI.EndGroup();

		// Text such as "3/10", where '/' is drawn with the "dash" texture.
		string numOfBanana = S_GameManager.instance.RingCount.ToString() + "/" + S_GameManager.instance.LevelAdvance.ToString();
		char[] advDigits = numOfBanana.ToCharArray();
        
		// Width grows with the text length. Example: "3/10" has 4 characters; with a 50 px cell at
		// scale 0.5 that gives 4*30 + 30 = 150.
		advW = advDigits.Length * (r_numberSizes.width * 0.6f) + 60 * scalePercent;
		r_GUI_Advance = new Rect(Screen.width - advW, imgBtnExitSize, advW, advH);
		GUI.BeginGroup(r_GUI_Advance);
		for (int adv = 0; adv < advDigits.Length; adv++) {
			Texture2D advImg = (advDigits[adv].ToString() == "/") ? h_numbers["dash"] : h_numbers[advDigits[adv].ToString()];
			GUI.Label(new Rect(adv * (r_numberSizes.width - r_numberSizes.width * 0.4f), 0, r_numberSizes.width, r_numberSizes.height), advImg);
		}
		GUI.EndGroup();
        
		char[] scoreDigits = S_GameManager.instance.MainScore.ToString().ToCharArray();
		GUI.BeginGroup(r_GUI_Score);
		for (int sco = 0; sco < scoreDigits.Length; sco++) {
			// Right-aligned: digits are taken from the last one and placed leftwards from the
			// group's right edge. Example: for 305, '5' goes at width−cell, '0' one step left, and
			// '3' two steps left.
			Texture2D scoreImg = h_numbers[scoreDigits[scoreDigits.Length - 1 - sco].ToString()];
			GUI.Label(new Rect(r_GUI_Score.width - r_numberSizes.width - (sco) * (r_numberSizes.width - r_numberSizes.width * 0.4f), 0, r_numberSizes.width, r_numberSizes.height), scoreImg);
		}
		GUI.EndGroup();

		// This setting covers the exit button, and the power-up column until its first button
		// resets it.
		GUI.enabled = b_powerUpsActive;
        
		// Freezes time through Pause before the pause menu takes over the screen.
		if (GUI.Button(r_BtnExitToMenu, string.Empty, style_BtnExitToMenu)) {
			Pause();
			currentGUIMethod = MenuPause;
		}
        
		char[] levelDigits = (S_GameManager.instance.Difficulty + 1).ToString().ToCharArray();
		GUI.BeginGroup(r_LevelIndicator);
		for (int lvl = 0; lvl < levelDigits.Length; lvl++) {
			// Right-aligned like the score, space_80 down inside the group. The "level" label
			// image is drawn afterwards at the group's top-left.
			Texture2D lvlImg = h_numbers[levelDigits[levelDigits.Length - 1 - lvl].ToString()];
			GUI.Label(new Rect(r_LevelIndicator.width - r_numberSizes.width - (lvl) * (r_numberSizes.width - r_numberSizes.width * 0.4f), space_80, r_numberSizes.width, r_numberSizes.height), lvlImg);
		}
		GUI.DrawTexture(new Rect(0, 0, r_LevelTxtImg.width, r_LevelTxtImg.height), imgLevelIndBG);
		GUI.EndGroup();
        
		// First we will begin our GUILayout Areas..
		GUILayout.BeginArea(new Rect(0, 0, 350, Screen.height));
		// This area is for our power ups
		GUILayout.BeginVertical();
        int livs = S_GameManager.instance.Lives;
        // Draw the power up icons with the level stated, this gets updated each level advance
		for (int i = 0, j = S_GameManager.instance.h_allowedPowerUps.Count; i < j; i++) {
			string styleToFind = "style_BtnPU" + i.ToString();
			// A level of 0 or less hides the button. Otherwise the texture path holds both
			// numbers: index 2 at level 3 loads "Btns_PowerUpImgs/img_BtnPU2_3".
			int PowerUpLevel = S_GameManager.instance.GetAllowedPU(i);
			if (PowerUpLevel > 0) {
				Texture2D imgPowerUpLevel = Resources.Load("Btns_PowerUpImgs/img_BtnPU" + i + "_" + PowerUpLevel) as Texture2D;
				GUIStyle styleBtn = h_styles[styleToFind];
				styleBtn.normal.background = imgPowerUpLevel;

				// Power-ups 0 and 3 are greyed out while B_PowerUpsOn is false, and power-up 3
				// also needs B_2RowsOfCubes.
				if (i == 0 && !S_GameManager.instance.B_PowerUpsOn) {
					GUI.enabled = false;
				}
				if (i == 3) {
					if (!S_GameManager.instance.B_PowerUpsOn) {
						GUI.enabled = false;
					}
					if (!S_GameManager.instance.B_2RowsOfCubes) {
						GUI.enabled = false;
					}
				}

				if (GUILayout.Button(string.Empty, styleBtn, GUILayout.Width((livesW * 0.7f)), GUILayout.Height((livesH * 0.7f)))) {
					S_GameManager.instance.Use(i);
				}
				// Re-enables the GUI so that one button's disabled state does not carry over to
				// the next.
				GUI.enabled = true;
			}
		}
		GUILayout.EndVertical();
		// We end our GUILayout Area..
		GUILayout.EndArea();
		GUI.enabled = true;

		Texture2D previewImage = h_previews["preview" + S_GameManager.instance.GetBlock(false)];
		GUI.DrawTexture(r_Previews, previewImage);

		// Drawn inside r_Notification as MoveNote slides it. Sizes here are fixed and unscaled: a
		// 512×128 background and a 64×64 award icon.
		if (b_showNotification) {
			GUI.BeginGroup(r_Notification);
			GUI.Label(new Rect(0, 0, 512, 128), imgNotificationBG);
			GUI.Label(new Rect(0, 0, 64, 64), imgNoteType);
			GUI.EndGroup();
		}
	}

	void MenuNull()
	{
	}

	private void Instructions()
	{
		// Close returns to the pause menu. Next switches between the two instruction pages and
		// never leaves this screen.
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), imgFadeBG);
		GUI.BeginGroup(r_inst);
		GUI.Label(new Rect(0, 0, r_inst.width, r_inst.height), imgCurrentInst);
		if (GUI.Button(r_btnClose, string.Empty, StyleBtnClose)) {
			currentGUIMethod = MenuPause;
		}
		if (GUI.Button(r_btnNext, string.Empty, StyleBtnNext)) {
			imgCurrentInst = imgCurrentInst == imgInst1 ? imgInst2 : imgInst1;
		}
		GUI.EndGroup();
	}
	
	void MenuLevelFailed()
	{
		// Recomputed every frame from pauseStartTime, so UnPause adds the whole time spent in this
		// menu.
		pauseTime = Time.realtimeSinceStartup - pauseStartTime;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), imgFadeBG);
		GUI.BeginGroup(r_LF_btnGroup);
		GUI.Label(r_LF_imgBG, imgLevelFailedBG);
		GUI.Label(r_LF_txtLevel, (S_GameManager.instance.Difficulty + 1).ToString(), style_LF_Text);
		GUI.Label(r_LF_txtScore, S_GameManager.instance.MainScore.ToString(), style_LF_Text);
		GUI.Label(r_LF_txtTime, time, style_LF_Text);
		GUI.Button(r_LF_btnInfo, string.Empty, styleBtnInfo);
		if (GUI.Button(r_LF_btnMenu, string.Empty, styleBtnMenu)) {
			// Time.timeScale is global and survives scene loads, so it must be set back to 1
			// before returning to scene 0.
			Time.timeScale = 1;
			Application.LoadLevel(0);
		}
		if (GUI.Button(r_LF_btnReplay, string.Empty, styleBtnPlay)) {
			// UnPause moves the manager's start time before the level is cleared and the HUD is
			// shown again.
			UnPause();
			S_GameManager.instance.ClearCurrentLevel();
			currentGUIMethod = InGame;
		}
		if (GUI.Button(r_LF_btnSound, string.Empty, S_GameManager.instance.CurrentSoundBtnStyle)) {
			S_GameManager.instance.B_Sound = !S_GameManager.instance.B_Sound;
		}
		GUI.EndGroup();
	}

	void MenuOutOfLives()
	{
		// Uses the level-failed rects and background, with no replay button, so leaving goes
		// through the menu button.
		pauseTime = Time.realtimeSinceStartup - pauseStartTime;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), imgFadeBG);
		GUI.BeginGroup(r_LF_btnGroup);
		GUI.Label(r_LF_imgBG, imgLevelFailedBG);
		GUI.Label(r_LF_txtLevel, (S_GameManager.instance.Difficulty + 1).ToString(), style_LF_Text);
		GUI.Label(r_LF_txtScore, S_GameManager.instance.MainScore.ToString(), style_LF_Text);
		GUI.Label(r_LF_txtTime, time, style_LF_Text);
		GUI.Button(r_LF_btnInfo, string.Empty, styleBtnInfo);
		if (GUI.Button(r_LF_btnMenu, string.Empty, styleBtnMenu)) {
			Time.timeScale = 1;
			Application.LoadLevel(0);
		}
		if (GUI.Button(r_LF_btnSound, string.Empty, S_GameManager.instance.CurrentSoundBtnStyle)) {
			S_GameManager.instance.B_Sound = !S_GameManager.instance.B_Sound;
		}
		GUI.EndGroup();
	}

	void MenuPause()
	{
		pauseTime = Time.realtimeSinceStartup - pauseStartTime;
		GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), imgFadeBG);
		GUI.BeginGroup(r_P_btnGroup);
		GUI.Label(r_P_imgBG, imgPauseBG);
		// Instructions doesn't update pauseTime, but this screen recomputes it from pauseStartTime
		// on return, so time spent there is still counted.
		if (GUI.Button(r_P_btnInfo, string.Empty, styleBtnInfo)) {
			currentGUIMethod = Instructions;
		}
		if (GUI.Button(r_P_btnMenu, string.Empty, styleBtnMenu)) {
			Time.timeScale = 1;
			Application.LoadLevel(0);
		}
		if (GUI.Button(r_P_btnReplay, string.Empty, styleBtnPlay)) {
			UnPause();
			currentGUIMethod = InGame;
		}
		if (GUI.Button(r_P_btnSound, string.Empty, S_GameManager.instance.CurrentSoundBtnStyle)) {
			S_GameManager.instance.B_Sound = !S_GameManager.instance.B_Sound;
		}
		GUI.EndGroup();
	}
	#endregion

	#region Game Flow Methods
	private void OnAwardEarned(string awardID, string awardName)
	{
		// Loads the award icon by id from "Awards/". Then two tweens run: a 0.5 s elastic slide
		// in, and after a 2 s delay a 0.5 s slide out that ends by calling TurnNoteOff.
		xml_list = S_GameManager.instance.xml_powerUps.ChildNodes;
		imgNoteType = Resources.Load("Awards/" + awardID) as Texture2D;
		b_showNotification = true;
		noteText = awardName + " Earned";
        
		// iTween calls "MoveNote" and "TurnNoteOff" by name, so renaming those methods silently
		// breaks the animation.
		iTween.ValueTo(gameObject, iTween.Hash("from", v_noteHide, "to", v_noteShow, "time", 0.5f, "onupdate", "MoveNote", "easetype", iTween.EaseType.easeOutElastic));
		iTween.ValueTo(gameObject, iTween.Hash("from", v_noteShow, "to", v_noteHide, "time", 0.5f, "delay", 2f, "onupdate", "MoveNote", "easetype", "easeinoutback", "oncomplete", "TurnNoteOff"));
	}
    
	private void PurchaseBtnClicked(int btnClicked)
	{
	}
    
	private void MoveNote(Vector2 v_gotoPos)
	{
		// Receives each tweened position. The notification group in InGame is drawn from this
		// rect.
		r_Notification.x = v_gotoPos.x;
		r_Notification.y = v_gotoPos.y;
	}

	public void PurchaseResponse()
	{
		// Clears the purchase button state and re-enables it whatever the result. Only a positive
		// Lives count then resumes the level the same way the replay button does.
		b_btnPur0Clicked = b_btnPur1Clicked = b_btnPur2Clicked = false;
		b_purchaseBtnsActive = true;
        
		if (S_GameManager.instance.Lives > 0) {
			UnPause();
			S_GameManager.instance.ClearCurrentLevel();
			currentGUIMethod = InGame;
		}
		else {
			print("SERVER INDICATES INSUFFICIANT FUNDS");
		}
	}
	private void TurnNoteOff()
	{
		b_showNotification = false;
	}
	private void OnTurnBtnOn(bool b_responded)
	{
		// Ignores the response flag: any server response re-enables the exit and power-up buttons.
		b_powerUpsActive = true;
	}
	private void OnLevelAdvance(int level)
	{
		// Drops the banner in over 0.5 s and holds it for 3 s. It then lifts out over 0.3 s, and
		// TurnOffLevelAdv hides it. The digits come from the manager's Difficulty, not from this
		// argument.
		b_showLevelAdvance = true;
		iTween.ValueTo(gameObject, iTween.Hash("from", v_levelAdvBegin, "to", v_levelAdvEnd, "time", 0.5f, "onupdate", "MoveLevelAdv", "easetype", iTween.EaseType.easeOutElastic));
		iTween.ValueTo(gameObject, iTween.Hash("from", v_levelAdvEnd, "to", v_levelAdvBegin, "time", 0.3f, "delay", 3f, "onupdate", "MoveLevelAdv", "easetype", iTween.EaseType.easeInBack, "oncomplete", "TurnOffLevelAdv"));
	}
    
	private void MoveLevelAdv(Vector2 v_gotoPos)
	{
		// iTween callback that moves the banner rect that OnGUI draws.
		r_LevelAdvance.x = v_gotoPos.x;
		r_LevelAdvance.y = v_gotoPos.y;
	}
    
	private void TurnOffLevelAdv()
	{
		b_showLevelAdvance = false;
	}
	#endregion

	#region Change Menu States
	private void OnLevelOver(string levelOrGame)
	{
		// Level means 1 life has been lost
		if (levelOrGame == "level") {
			currentGUIMethod = MenuLevelFailed;
		}
		// Game means no lives left
		else {
			currentGUIMethod = MenuOutOfLives;
		}

		// Reports the score and time to Game Center under "mm_score" and "mm_time", and saves the
		// score in PlayerPrefs, before freezing time.
		GameCenterBinding.reportScore(S_GameManager.instance.MainScore, "mm_score");
		GameCenterBinding.reportScore(S_GameManager.instance.MainTime, "mm_time");
		PlayerPrefs.SetInt("theMainScore", S_GameManager.instance.MainScore);
		print("score" + S_GameManager.instance.MainScore);
		Pause();
	}
    
	private void OnDisable()
	{
		print("Triggers Disabled");
		// Removes each handler that Start added, so the static events no longer call this
		// component once it is disabled.
		S_GameManager.AwardEarnedEvent -= OnAwardEarned;
		S_GameManager.ServerRespondedEvent -= OnTurnBtnOn;
		S_GameManager.LevelOverEvent -= OnLevelOver;
		S_GameManager.PurchaseResponseEvent -= PurchaseResponse;
		S_GameManager.LevelAdvanceEvent -= OnLevelAdvance;
		h_numbers.Clear();
	}
    
	private void Pause()
	{
		// Starts the pause clock that the menus read, and stops scaled time.
		pauseStartTime = Time.realtimeSinceStartup;
		pauseTime = 0.0f;
		S_GameManager.instance.B_GamePaused = true;
		Time.timeScale = 0;
	}
    
	private void UnPause()
	{
		// Moves the manager's start time forward by the paused span. Example: a StartTime of 10
		// after a 4 s pause becomes 14.
		S_GameManager.instance.StartTime += pauseTime;
		S_GameManager.instance.B_GamePaused = false;
	}
	#endregion
}
