// Does Unity's part for Monkey Mania: sets the screen and the preferences file, builds the scenes' objects, runs frames
// at a fixed step of 1/30 s and takes typed commands, one a line: wait S, press KEY, hold NAME S, click STYLE,
// tap OBJECT, show, buy N, cancel N, quit. Settings: --prefs FILE, --server URL, --player "id|campaign|tournament|challenge".
using System;
using System.Globalization;
using UnityEngine;

public static class Program
{
	public static void Main(string[] args)
	{
		string prefs = "monkeymania.prefs";
		string server = null;
		string player = null;
		// Arguments are read as flag and value pairs from index 0, so a flag at an odd index is
		// never seen, an unknown flag swallows the word after it, and a repeated flag keeps its
		// last value.
		for(int i = 0; i + 1 < args.Length; i += 2)
		{
			if(args[i] == "--prefs")
			{
				prefs = args[i + 1];
			}
			if(args[i] == "--server")
			{
				server = args[i + 1];
			}
			if(args[i] == "--player")
			{
				player = args[i + 1];
			}
		}
		Start(prefs, server, player);
		string line;
		// Reading stops at the end of input or once a command has left Engine.quit set; if input
		// ran out first, a quit is sent so that Application.Quit and its frame still run.
		while(!Engine.quit && (line = Console.ReadLine()) != null)
		{
			Command(line);
		}
		if(!Engine.quit)
		{
			Command("quit");
		}
	}

	public static void Start(string prefs, string server, string player)
	{
		Engine.Clear();
		Screen.width = 960;
		Screen.height = 640;
		PlayerPrefs.path = prefs;
		Scenes.urlToUse = server ?? string.Empty;
		Engine.RegisterScene(0, Scenes.MainMenu);
		Engine.RegisterScene(1, Scenes.Game);
		Application.LoadLevel(0);
		Engine.Frame();
		if(player != null)
		{
			S_GameManager.instance.Initialize(player);
		}
	}

	public static void Command(string line)
	{
		// Words split on spaces and tabs with empties dropped, so a blank line does nothing; the
		// second word is tried as a KeyCode for every command, and isKey tells hold whether it
		// names a key or a button style.
		string[] words = line.Split(new char[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
		if(words.Length == 0)
		{
			return;
		}
		string name = words.Length > 1 ? words[1] : string.Empty;
		KeyCode key;
		bool isKey = Enum.TryParse(name, out key);
		switch(words[0])
		{
			// Seconds are parsed with the invariant culture, so 0.5 reads the same under any
			// locale; a missing or malformed number throws.
			case "wait":
				Run(float.Parse(name, CultureInfo.InvariantCulture));
				break;
			// The key is down for one frame and up for the next, so a press always costs two
			// frames.
			case "press":
				Engine.Key(key, true);
				Engine.Frame();
				Engine.Key(key, false);
				Engine.Frame();
				break;
			case "hold":
				Hold(isKey, key, name, true);
				Run(float.Parse(words[2], CultureInfo.InvariantCulture));
				Hold(isKey, key, name, false);
				Engine.Frame();
				break;
			case "click":
				Engine.Click(name);
				Engine.Frame();
				break;
			case "tap":
				GameObject tapped = Engine.Find(name);
				if(tapped == null)
				{
					Console.WriteLine("no object " + name);
					return;
				}
				Engine.Tap(tapped);
				Engine.Frame();
				break;
			case "buy":
			case "cancel":
				// The manager gets the request, a frame passes, then the answer comes back as
				// canceled for cancel and as failed for buy, so no purchase made here succeeds.
				AppStore.Request(S_GameManager.instance.gameObject, int.Parse(name));
				Engine.Frame();
				AppStore.Answer(S_GameManager.instance.gameObject, int.Parse(name), words[0] == "cancel");
				break;
			case "show":
				Show();
				break;
			case "quit":
				Application.Quit();
				Engine.Frame();
				break;
			default:
				Console.WriteLine("unknown command: " + line);
				break;
		}
	}

	static void Hold(bool isKey, KeyCode key, string style, bool down)
	{
		if(isKey)
		{
			Engine.Key(key, down);
		}
		else
		{
			Engine.Hold(style, down);
		}
	}

	static void Run(float seconds)
	{
		// The frame count is seconds over the step, rounded: at 1/30 s a step, wait 0.5 runs 15
		// frames, wait 0.04 runs 1 (1.2 rounds down) and wait 0.01 runs none; a quit ends the wait
		// early.
		for(int i = (int)Math.Round(seconds / Engine.step); i > 0 && !Engine.quit; i--)
		{
			Engine.Frame();
		}
	}

	static void Show()
	{
		Console.WriteLine("-- frame " + Engine.frameCount + ", time scale " + Time.timeScale + ", volume " + AudioListener.volume);
		foreach(string item in Engine.drawn)
		{
			Console.WriteLine("  " + item);
		}
		foreach(GameObject go in Engine.Objects)
		{
			TextMesh mesh = go.GetComponent<TextMesh>();
			if(mesh != null && go.active)
			{
				Console.WriteLine("  text " + go.name + ": " + mesh.text);
			}
		}
		if(S_Game.instance != null)
		{
			Console.WriteLine(Tower());
		}
	}

	// The tower's rows from top to bottom over its columns: # a landed cube, o a cube of the falling block.
	public static string Tower()
	{
		int rows = S_GameManager.rows + 2;
		char[][] grid = new char[rows][];
		for(int r = 0; r < rows; r++)
		{
			grid[r] = new string('.', S_GameManager.columbs).ToCharArray();
		}
		foreach(GameObject go in GameObject.FindGameObjectsWithTag("Cube"))
		{
			Mark(grid, go.transform, '#');
		}
		foreach(GameObject block in GameObject.FindGameObjectsWithTag("Block"))
		{
			foreach(Transform cube in block.transform)
			{
				Mark(grid, cube, 'o');
			}
		}
		int rings = 0;
		foreach(Transform piece in S_Game.instance.completedBuilding.transform)
		{
			// A piece whose name starts with Levels5 stands for five rings and any other piece for
			// one, so one Levels5 piece and one other give 6.
			rings += piece.name.StartsWith("Levels5") ? 5 : 1;
		}
		string text = "  tower, the building holds " + rings + " rings:";
		// Rows print from the top down, each numbered right-aligned in two places, so the bottom
		// two rows read " 1 #..." and then "   0 #...".
		for(int r = rows - 1; r >= 0; r--)
		{
			text += "\n  " + r.ToString().PadLeft(2) + " " + new string(grid[r]);
		}
		return text;
	}

	static void Mark(char[][] grid, Transform cube, char mark)
	{
		// The row is the rounded height and the column the yaw over 20 degrees, rounded and
		// wrapped: a yaw of 359.99 gives 17.9995, which rounds to 18 and, with the 18 columns that
		// the tests' tower rows show, wraps to column 0.
		int row = (int)Math.Round(cube.position.y);
		int column = (int)Math.Round(cube.eulerAngles.y / 20) % S_GameManager.columbs;
		if(row >= 0 && row < grid.Length)
		{
			grid[row][column] = mark;
		}
	}
}
