using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example as its Main does, types its commands and keeps what the scripts printed.
public class Play : IDisposable
{
	/// <summary>
	/// Everything the scripts write to Console lands here once the constructor redirects it.
	/// </summary>
	readonly StringWriter output = new StringWriter();
	/// <summary>
	/// Kept so Dispose can put the real console back after each test.
	/// </summary>
	readonly TextWriter console = Console.Out;
	readonly string prefs = Path.GetTempFileName();

	public Play(string server = null, string player = null, string savedPrefs = null)
	{
		// GetTempFileName creates an empty file, so it is removed and a run without savedPrefs
		// starts with no prefs file at all.
		File.Delete(prefs);
		if(savedPrefs != null)
		{
			File.WriteAllText(prefs, savedPrefs);
		}
		// Redirected before Start so output printed while starting is captured too.
		Console.SetOut(output);
		Program.Start(prefs, server, player);
	}

	public Play Do(params string[] commands)
	{
		foreach(string command in commands)
		{
			Program.Command(command);
		}
		return this;
	}

	// From the main menu into the game, past the countdown.
	public Play Game()
	{
		return Do("click Play", "wait 4.2");
	}

	// Waits, a tenth of a second at a time, until the condition holds or the seconds run out.
	public bool Until(Func<bool> condition, float seconds)
	{
		// Checks every 0.1 s of game time, so 3 seconds allows up to 30 waits; the condition is
		// read once more for the result.
		for(float t = 0; t < seconds && !condition(); t += 0.1f)
		{
			Do("wait 0.1");
		}
		return condition();
	}

	// Makes the next block the given one (7 is the mini block) and waits until it falls.
	public Transform Next(int blockNr)
	{
		Manager.a_randomgSpawnOrder[Manager.randomBlockIndex] = blockNr;
		Assert.True(Until(() => GameObject.FindGameObjectWithTag("Block") != null, 3));
		Do("wait 0.04");
		return GameObject.FindGameObjectWithTag("Block").transform;
	}

	// Holds the drop button until the falling block has landed.
	public Play Land()
	{
		Engine.Hold("Drop", true);
		Assert.True(Until(() => GameObject.FindGameObjectWithTag("Block") == null, 5));
		Engine.Hold("Drop", false);
		return this;
	}

	// Puts landed cubes, as a block leaves them, in a row at the given columns.
	public static void Cubes(int row, int fromColumn, int toColumn)
	{
		// Each cube goes in the given row at height row, with its column kept as 20 degrees of y
		// rotation: column 17 gives 340.
		for(int column = fromColumn; column <= toColumn; column++)
		{
			GameObject cube = new GameObject("Cube");
			cube.tag = "Cube";
			cube.transform.position = new Vector3(0, row, 0);
			cube.transform.rotation = Quaternion.Euler(270, column * 20, 0);
		}
	}

	public string Output
	{
		get { return output.ToString(); }
	}

	public string Drawn
	{
		get { return string.Join("\n", Engine.drawn); }
	}

	public S_GameManager Manager
	{
		get { return S_GameManager.instance; }
	}

	public void Dispose()
	{
		Program.Command("quit");
		// These static callbacks outlive the instance, so they are cleared to keep one test's
		// handlers out of the next.
		foreach(string name in new string[] { "onXMLReturn", "onLoadProgress" })
		{
			typeof(SendReceiveData).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		// Restored only after quit, so what quit prints still goes to output.
		Console.SetOut(console);
		File.Delete(prefs);
	}
}
