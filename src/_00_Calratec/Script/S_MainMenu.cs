/*
 * Draws the main menu with Unity's immediate-mode GUI, routing each OnGUI pass through a swappable
 * delegate that points at the screen now shown. Start must run first, since it reads the fade
 * texture and scale factor from the S_GameManager.instance singleton and builds the layout rects
 * from them. Pressing Play updates shared game-manager state and swaps the delegate to the loading
 * screen, which loads scene 1 on a later GUI pass. A notification overlay from the game manager is
 * drawn over whichever screen is active.
 */
using UnityEngine;
using System.Collections.Generic;

public class S_MainMenu : MonoBehaviour
{
	public Texture2D imgMainMenuBB;
	public Texture2D imgLeaderboardBG;
	public Texture2D imgLoadingScreen;
	
	private Texture2D imgCurrentInst;
	public Texture2D imgInst1;
	public Texture2D imgInst2;
	public Texture2D imgInventoryBG;
	
	/// <summary>
	/// Signature of every screen-drawing method; currentGUI holds the one that OnGUI calls.
	/// </summary>
	public delegate void MenuGUI();
	
	public GameObject LoadingScreen;
	public GUIStyle StyleBtnInfo;
	public GUIStyle StyleBtnLeaderboard;
	public GUIStyle StyleBtnAchievement;
	public GUIStyle StyleBtnPlay;
	public GUIStyle StyleBtnNext;
	public GUIStyle StyleBtnSound;
	public GUIStyle StyleBtnClose;
	public GUIStyle StyleStore;
	public GUIStyle StyleStoreAmts;
	private GameObject gameManager;
	private S_GameManager manager;
	// Rects
	private Rect r_mainImgBG;
	private Rect r_inst;
	private Rect r_inven;
	private Rect r_noteBG;
	private Rect r_UI_Group;
	private Rect r_Amts_Lives;
	private Rect r_Amts_SlowDown;
	private Rect r_Amts_Line;
	private Rect r_Amts_MiniBlock;
	private Rect r_Amts_DestroyRows;
	
	private Rect r_btnInfo;
	private Rect r_btnLeaderboard;
	private Rect r_btnPlay;
	private Rect r_btnPlayInven;
	private Rect r_btnSound;
	private Rect r_btnClose;
	private Rect r_btnNext;
	private Rect r_btnAchievement;
	private Rect r_invStore;
	
	public Dictionary<string, Texture2D> h_numbers = new Dictionary<string, Texture2D>();
	private float scalePercent;
	private float imgCurSize;
	public MenuGUI currentGUI;
	
	private float imgInvSize, imgSI;
	private float nSize;
	private float space_40;
	private float space_1, space_2, space_3, space_4;
	private Texture2D imgFadeBG;
	
	// Test Store
	private string s_txt10Lives 		= "10 Lives";
	private string s_txt25Lives 		= "25 Lives";
	private string s_txt40Lives 		= "40 Lives";
	private string s_txtMultiPack 	= "Multi-Pack\n5 x Slow Down\n5 x Line\n5 x Mini Block\n2 x Destroy Rows";
	private string txt_prod0;
	private string txt_prod1;
	private string txt_prod2;
	private string txt_prod3;
	
	void Start()
	{
		currentGUI = MenuMain;
		
		imgFadeBG 		= S_GameManager.instance.imgFadeBG;
	    scalePercent 	= S_GameManager.instance.scalePercent;
		print("IPHONE");
		
		// The background is padded by 45 pixels in each dimension, scaled and centred; a 955-wide
		// image at scalePercent 0.5 gives width 500 and x = Screen.width/2 - 250.
		var temp_sizeX	= ((imgMainMenuBB.width + 45) * scalePercent);
		var temp_sizeY	= ((imgMainMenuBB.height + 45) * scalePercent);
		
		r_mainImgBG		= new Rect(Screen.width*.5f - temp_sizeX*.5f,
								   Screen.height*.5f - temp_sizeY*.5f,
								   temp_sizeX,
								   temp_sizeY);
		
		var button_width = 800 * scalePercent;
		var button_height = 250 * scalePercent;
		// An 800x250 group, before scaling, centred horizontally with its bottom 150 scaled pixels
		// above the screen edge; at scale 1 on a 1920x1080 screen it sits at (560, 680).
		r_UI_Group = new Rect(Screen.width * .5f - button_width / 2, Screen.height - button_height -  150 * scalePercent, button_width, button_height);
		
		var button_img = StyleBtnInfo.normal.background;
		// Button rects inside the group are relative to r_UI_Group's corner; this one sits at the
		// bottom-left and is sized from its style's background texture.
		r_btnInfo = new Rect(0, r_UI_Group.height - button_img.height * scalePercent, button_img.width * scalePercent, button_img.height * scalePercent);
		
		var button_img_003 = StyleBtnLeaderboard.normal.background;
		r_btnLeaderboard = new Rect(r_UI_Group.width / 2 - (button_img_003.width + 20) * scalePercent, 0, button_img_003.width * scalePercent, button_img_003.height * scalePercent);
		
		var button_img_004 = StyleBtnPlay.normal.background;
		r_btnPlay = new Rect(r_UI_Group.width / 2 - 128 * scalePercent, 0, button_img_004.width * scalePercent, button_img_004.height * scalePercent);
		
		var button_img_005 = StyleBtnSound.normal.background;
		// Bottom-right corner of the group.
		r_btnSound = new Rect(r_UI_Group.width - button_img_005.width * scalePercent, r_UI_Group.height - button_img_005.height * scalePercent, button_img_005.width * scalePercent, button_img_005.height * scalePercent);
		// A 1024x256 scaled panel centred on screen for notifications.
		r_noteBG = new Rect(Screen.width * .5f - 512 * scalePercent, Screen.height * .5f - 128 * scalePercent, 1024 * scalePercent, 256 * scalePercent);
	}
	void OnGUI()
	{
		// Button handlers replace the delegate during this call, so a newly chosen screen first
		// draws on the next GUI pass.
		currentGUI();
		// Drawn after the screen so the faded backdrop and note cover it.
		if(S_GameManager.instance.B_showNote)
	    {
	      GUI.DrawTexture(new Rect(0,0, Screen.width, Screen.height), imgFadeBG, ScaleMode.StretchToFill);
	      GUI.DrawTexture(r_noteBG, S_GameManager.instance.NoteBGToUse);
	      GUI.Label(r_noteBG, S_GameManager.instance.Txt_notification, S_GameManager.instance.StyleNotification);
	    }
	}
	private void MenuMain()
	{
		GUI.BeginGroup(r_UI_Group);
		if(GUI.Button(r_btnPlay, "", StyleBtnPlay))
		{
			// Lives at zero or below are reset to 3 so a new game can start.
			if(S_GameManager.instance.Lives <= 0) S_GameManager.instance.Lives = 3;
			
			LoadingScreen.SetActiveRecursively(true);
			S_GameManager.instance.B_GamePaused = false;
			// Set here so MenuLoadingScreen's check passes and the level loads on the next GUI
			// pass.
			S_GameManager.instance.b_levelSetupComplete = true;
			currentGUI = MenuLoadingScreen;
			
		}
		
		if(GUI.Button(r_btnSound, "", S_GameManager.instance.CurrentSoundBtnStyle))
		{
			S_GameManager.instance.B_Sound = !S_GameManager.instance.B_Sound;
		}
		
		GUI.EndGroup();
	}
	private void Instructions()
	{
		GUI.DrawTexture(new Rect(0,0, Screen.width, Screen.height), imgFadeBG, ScaleMode.StretchToFill);
		GUI.BeginGroup(r_inst);	
			GUI.Label(new Rect(0, 0, r_inst.width, r_inst.height), imgCurrentInst);
			if(GUI.Button(r_btnClose, "", StyleBtnClose))
			{
				currentGUI = MenuMain;
			}
			if(GUI.Button(r_btnNext, "", StyleBtnNext))
			{
				// Next alternates the two instruction images; any other current image switches to
				// imgInst1.
				imgCurrentInst = imgCurrentInst == imgInst1 ? imgInst2 : imgInst1;
			}
		GUI.EndGroup();
	}
	private void MenuLoadingScreen()
	{
		if(S_GameManager.instance.b_levelSetupComplete)
		{
			// Runs on every GUI pass while the flag is true, loading build index 1.
			Application.LoadLevel(1);
		}
	}
}
