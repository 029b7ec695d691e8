using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Starts the example as its Main does, types its commands and keeps what the scripts printed.
public class Play : IDisposable
{
	readonly StringWriter output = new StringWriter();
	readonly TextWriter console = Console.Out;
	readonly string prefs = Path.GetTempFileName();

	public Play(string server = null, string player = null, string savedPrefs = null)
	{
		File.Delete(prefs);
		if(savedPrefs != null)
		{
			File.WriteAllText(prefs, savedPrefs);
		}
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
		foreach(string name in new string[] { "onXMLReturn", "onLoadProgress" })
		{
			typeof(SendReceiveData).GetField(name, BindingFlags.Static | BindingFlags.NonPublic).SetValue(null, null);
		}
		Console.SetOut(console);
		File.Delete(prefs);
	}
}
