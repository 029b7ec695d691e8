// The objects that Monkey Mania's two Unity scenes hold (0 = main menu, 1 = game), made as Unity loads them.
// Art is not shipped: every texture is a blank placeholder with a name and a size.
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Builds the objects of both scenes with MainMenu and Game; every texture comes from Tex, Style or
/// Fonts, and each call makes a new texture even when names repeat.
/// </summary>
public static class Scenes
{
	/// <summary>
	/// Copied into the manager when MainMenu runs, so it must be set before scene 0 is built;
	/// assigning it later does not reach a manager that already exists.
	/// </summary>
	public static string urlToUse = string.Empty;
	/// <summary>
	/// Filled once by MakePrefabs and kept for later loads of the game scene; entries 0 to 6 go to
	/// S_Game.aBlocks and entry 7 to miniBlock.
	/// </summary>
	static Block[] a_blocks;
	static GameObject levelRing;
	static GameObject levels5;

	static Texture2D Tex(string name, int size)
	{
		Texture2D tex = new Texture2D(size, size);
		tex.name = name;
		return tex;
	}

	/// <summary>
	/// The style name, not the texture name, is what Engine.Pressed matches against a click:
	/// Style("Play", "btn_play", 256) answers Engine.Click("Play") and draws as "button Play
	/// (btn_play)".
	/// </summary>
	static GUIStyle Style(string name, string background, int size)
	{
		GUIStyle style = new GUIStyle();
		style.name = name;
		style.normal.background = Tex(background, size);
		return style;
	}

	/// <summary>
	/// Four fonts named name0 to name3, so Fonts("font") gives font0, font1, font2 and font3.
	/// </summary>
	static Font[] Fonts(string name)
	{
		Font[] fonts = new Font[4];
		for(int i = 0; i < 4; i++)
		{
			fonts[i] = new Font();
			fonts[i].name = name + i;
		}
		return fonts;
	}

	public static void MainMenu()
	{
		GameObject managerObject = new GameObject("Manager");
		managerObject.tag = "Manager";
		S_GameManager manager = managerObject.AddComponent<S_GameManager>();
		// Digits come first so that digit d sits at index d, then colon at 10 and dash at 11,
		// twelve textures in all.
		List<Texture2D> numbers = new List<Texture2D>();
		for(int i = 0; i < 10; i++)
		{
			numbers.Add(Tex(i.ToString(), 64));
		}
		numbers.Add(Tex("colon", 64));
		numbers.Add(Tex("dash", 64));
		manager.a_numbers = numbers.ToArray();
		manager.Rows = 12;
		manager.Columbs = 18;
		manager.a_fonts = Fonts("font");
		manager.a_small_fonts = Fonts("smallFont");
		manager.StyleNotification = new GUIStyle();
		manager.noteLoading = Tex("noteLoading", 256);
		manager.noteWarning = Tex("noteWarning", 256);
		manager.scorePerRowComplete = 100;
		manager.scoreBonusPerRowComplete = 50;
		manager.a_levelAdvancementAmounts = new List<int> { 3 };
		manager.dropTimeIncrease = 0.04f;
		manager.StyleSoundBtnOn = Style("SoundOn", "btn_soundOn", 128);
		manager.StyleSoundBtnOff = Style("SoundOff", "btn_soundOff", 128);
		manager.imgFadeBG = Tex("fadeBG", 16);
		manager.urlToUse = urlToUse;

		// The loading screen is switched off before it wakes, so Initialise gets Awake only when
		// the object is later activated.
		GameObject loadingScreen = new GameObject("LoadingScreen");
		loadingScreen.AddComponent<Initialise>();
		loadingScreen.SetActiveRecursively(false);

		S_MainMenu menu = new GameObject("Menu").AddComponent<S_MainMenu>();
		menu.imgMainMenuBB = Tex("mainMenuBB", 1024);
		menu.StyleBtnInfo = Style("Info", "btn_info", 128);
		menu.StyleBtnLeaderboard = Style("Leaderboard", "btn_leaderboard", 256);
		menu.StyleBtnPlay = Style("Play", "btn_play", 256);
		menu.StyleBtnSound = Style("Sound", "btn_sound", 128);
		menu.LoadingScreen = loadingScreen;

		GameObject highScore = new GameObject("HighScore");
		highScore.AddComponent<TextMesh>();
		HighScoreControl control = new GameObject("HighScoreControl").AddComponent<HighScoreControl>();
		control.score = highScore;
		control.scoreBackground = new GameObject("HighScoreBG");

		new GameObject("Quit").AddComponent<QuitGame>();
		new GameObject("Decor").AddComponent<Rotation>();
	}

	public static void Game()
	{
		// MakePrefabs must come first, because the copies below read a_blocks, which is null until
		// it has run.
		MakePrefabs();
		GameObject cameraObject = new GameObject("Main Camera", typeof(Camera), typeof(CreateDepthNormals));
		cameraObject.tag = "MainCamera";

		S_Game game = new GameObject("Game").AddComponent<S_Game>();
		// Array.Copy copies the first seven block references, so S_Game shares the prefab
		// components; index 7 is handed over separately as the mini block.
		game.aBlocks = new Block[7];
		System.Array.Copy(a_blocks, game.aBlocks, 7);
		game.miniBlock = a_blocks[7];
		game.completedBuilding = new GameObject("CompletedBuilding");
		game.levelRing = levelRing;
		game.levels5 = levels5;

		S_InGameGUI gui = new GameObject("GUI").AddComponent<S_InGameGUI>();
		gui.imgOutOfLivesBG = Tex("outOfLivesBG", 1024);
		gui.imgLevelFailedBG = Tex("levelFailedBG", 1024);
		gui.imgPauseBG = Tex("pauseBG", 1024);
		gui.imgNotificationBG = Tex("notificationBG", 512);
		gui.imgLevelIndBG = Tex("levelIndBG", 256);
		gui.imgInst1 = Tex("instructions1", 768);
		gui.imgInst2 = Tex("instructions2", 768);
		gui.a_previews = new Texture2D[8];
		for(int i = 0; i < 8; i++)
		{
			gui.a_previews[i] = Tex("preview" + i, 128);
		}
		gui.a_livesImgs = new Texture2D[] { Tex("lives", 128) };
		gui.styleBtnInfo = Style("Info", "btn_info", 128);
		gui.styleBtnMenu = Style("Menu", "btn_menu", 256);
		gui.styleBtnPlay = Style("Play", "btn_play", 256);
		gui.style_BtnExitToMenu = Style("ExitToMenu", "btn_exitToMenu", 128);
		gui.style_Lives = Style("Lives", "lives", 256);
		gui.style_TxtBuyLives = new GUIStyle();
		gui.style_BtnBuyLives = Style("BuyLives", "btn_buyLives", 256);
		gui.style_OOL_Text = new GUIStyle();
		gui.style_OOL_CreditsText = new GUIStyle();
		gui.style_LF_Text = new GUIStyle();
		gui.StyleBtnNext = Style("Next", "btn_next", 128);
		gui.StyleBtnClose = Style("Close", "btn_close", 128);
		gui.style_BtnPU0 = Style("PU0", "btn_PU", 128);
		// Only PU0 gets an active-state background; the four PU styles each have their own btn_PU
		// texture, since every Style call makes a new one.
		gui.style_BtnPU0.active.background = Tex("btn_PU_active", 128);
		gui.style_BtnPU1 = Style("PU1", "btn_PU", 128);
		gui.style_BtnPU2 = Style("PU2", "btn_PU", 128);
		gui.style_BtnPU3 = Style("PU3", "btn_PU", 128);

		Rotation vortex = new GameObject("Vortex").AddComponent<Rotation>();
		vortex.isVortex = true;
		vortex.speed = 30;
	}

	// Blocks 0 to 7 (7 is the mini block), each with its cubes as row 0 of its rotation table, and the building's pieces.
	static void MakePrefabs()
	{
		// Runs once: later loads of the game scene reuse the prefabs made the first time, which
		// Engine.Prefab keeps across loads.
		if(a_blocks != null)
		{
			return;
		}
		// One set of control styles is shared by all eight blocks.
		GUIStyle left = Style("Left", "btn_left", 128);
		GUIStyle right = Style("Right", "btn_right", 128);
		GUIStyle rotate = Style("Rotate", "btn_rotate", 128);
		GUIStyle drop = Style("Drop", "btn_drop", 128);
		System.Type[] types = { typeof(Block0), typeof(Block1), typeof(Block2), typeof(Block3), typeof(Block4), typeof(Block5), typeof(Block6), typeof(Block7) };
		a_blocks = new Block[8];
		for(int n = 0; n < 8; n++)
		{
			GameObject root = Engine.Prefab("Block" + n);
			root.tag = "Block";
			Block block = (Block)root.AddComponent(types[n]);
			block.styleCtrlLeft = left;
			block.styleCtrlRight = right;
			block.styleCtrlRotate = rotate;
			block.styleCtrlDrop = drop;
			// Engine.Wake skips prefab objects, so Block's non-public Awake is called here by
			// reflection before a_rotGrid is read on the next line.
			typeof(Block).GetMethod("Awake", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(block, null);
			Vector2[][] a_rotGrid = (Vector2[][])typeof(Block).GetField("a_rotGrid", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(block);
			// Blocks 0 to 6 get four cubes and block 7 gets one; cube i takes its height from
			// a_rotGrid[0][i].y and its turn about the vertical from .x, so an entry (90, 2)
			// places the cube 2 up with Euler(270, 90, 0).
			for(int i = 0; i < (n == 7 ? 1 : 4); i++)
			{
				GameObject cube = Engine.Prefab("Cube");
				cube.AddComponent<Cube>();
				cube.transform.parent = root.transform;
				cube.transform.localPosition = new Vector3(0, a_rotGrid[0][i].y, 0);
				cube.transform.localRotation = Quaternion.Euler(270, a_rotGrid[0][i].x, 0);
			}
			a_blocks[n] = block;
		}
		levelRing = Engine.Prefab("LevelRing");
		levels5 = Engine.Prefab("Levels5");
	}
}
