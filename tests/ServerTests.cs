/*
 * Runs the example against a GameServer on a free loopback port, with a new server for each test,
 * and checks the XML exchange: the player's setup record, queued requests, power-up use and
 * purchases. Each Play gets the server URL and a pipe-separated player string. SetUp waits until
 * the scripts print SetupXML, so the manager is read only after setup. Grant changes the server's
 * record for a player id, so a later Play or reply sees the new lives and credits.
 */
using System;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Xml;
using UnityEngine;
using Xunit;

public class ServerTests : IDisposable
{
	readonly string url;
	readonly GameServer server;

	public ServerTests()
	{
		// Port 0 lets the system pick a free port. The listener stops straight away so GameServer
		// can bind that port.
		TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
		probe.Stop();
		server = new GameServer(url);
	}

	public void Dispose()
	{
		server.Stop();
	}

	Play SetUp(Play play)
	{
		// Waits up to 3 seconds, in 0.1 steps, for the setup reply; the test fails if it never
		// appears.
		Assert.True(play.Until(() => play.Output.Contains("SetupXML"), 3));
		return play;
	}

	[Fact]
	public void InitializeSetsThePlayerUpFromTheServersRecord()
	{
		using(Play play = SetUp(new Play(url, "7|1|2|3")))
		{
			Assert.Contains("<playerId>7</playerId><campaignId>1</campaignId><tournamentId>2</tournamentId><challengeId>3</challengeId>", play.Output);
			Assert.Equal(5, play.Manager.Lives);
			Assert.Equal(0, play.Manager.Credits);
			Assert.Equal("lives5", play.Manager.xml_purchaseOptions[0].Attributes["id"].Value);
			Assert.Equal(4, play.Manager.xml_powerUps.ChildNodes.Count);
			Assert.Same(play.Manager.xml_powerUps, play.Manager.h_awards["xml_powerUps"]);
		}
		// The second Play starts fresh for player 8, and the 2 lives and 7 credits granted here
		// must come back through setup.
		server.Grant("8", 2, 7);
		using(Play play = SetUp(new Play(url, "8|0|0|0")))
		{
			Assert.Equal(2, play.Manager.Lives);
			Assert.Equal(7, play.Manager.Credits);
		}
	}

	[Fact]
	public void RequestSentWhileAnotherLoadsWaitsForLoadingComplete()
	{
		using(Play play = SetUp(new Play(url, "7|0|0|0")))
		{
			play.Game();
			XmlNodeList powerUps = play.Manager.xml_powerUps.ChildNodes;
			play.Manager.UseXML(powerUps[0]);
			play.Manager.UseXML(powerUps[1]);
			// The second UseXML goes out while the first is still loading. Two sends are printed
			// at once, and a third appears after the wait with powerUp1 at 0.
			Assert.Equal(2, play.Output.Split("XML BEING SENT").Length - 1);
			play.Do("wait 0.1");
			Assert.Equal(3, play.Output.Split("XML BEING SENT").Length - 1);
			Assert.Contains("<powerUp id=\"powerUp1\">0</powerUp>", play.Output);
		}
	}

	[Fact]
	public void UseLowersTheCountAndTheReplyTurnsTheGameButtonsOn()
	{
		using(Play play = SetUp(new Play(url, "7|0|0|0")))
		{
			play.Game();
			FieldInfo active = typeof(S_InGameGUI).GetField("b_powerUpsActive", BindingFlags.Instance | BindingFlags.NonPublic);
			S_InGameGUI gui = Engine.Find("GUI").GetComponent<S_InGameGUI>();
			// Turning the buttons off first means that the later true can only come from the
			// server's reply.
			active.SetValue(gui, false);
			XmlNode powerUp = play.Manager.xml_powerUps.ChildNodes[2];
			// UseXML returns the lowered count and also writes it into the node's count child.
			Assert.Equal("0", play.Manager.UseXML(powerUp));
			Assert.Equal("0", powerUp.SelectSingleNode("count").InnerText);
			play.Do("wait 0.1");
			Assert.True((bool)active.GetValue(gui));
		}
	}

	[Fact]
	public void PurchaseReplySetsLivesAndCreditsAndResumesOnlyWithLivesLeft()
	{
		using(Play play = SetUp(new Play(url, "7|0|0|0")))
		{
			play.Game();
			// Landed cubes across columns 0 to 17, just below the top rows, end the level, which
			// pauses the game within about a second.
			Play.Cubes(S_GameManager.rows - 2, 0, 17);
			play.Do("wait 1.1");
			Assert.True(play.Manager.B_GamePaused);
			// Option 1 is lives10. No credits have been granted yet, so the server refuses, lives
			// stay at 0 and the game stays paused.
			play.Manager.PurchaseXML(play.Manager.xml_purchaseOptions[1]);
			play.Do("wait 0.1");
			Assert.Contains("<purchase>lives10</purchase>", play.Output);
			Assert.Equal(0, play.Manager.Lives);
			Assert.Contains("SERVER INDICATES INSUFFICIANT FUNDS", play.Output);
			Assert.True(play.Manager.B_GamePaused);
			// After the grant, the same purchase takes the server's 4 lives and 9 credits, clears
			// the cubes, resumes and spawns a new block.
			server.Grant("7", 4, 9);
			play.Manager.PurchaseXML(play.Manager.xml_purchaseOptions[1]);
			play.Do("wait 0.1");
			Assert.Equal(4, play.Manager.Lives);
			Assert.Equal(9, play.Manager.Credits);
			Assert.False(play.Manager.B_GamePaused);
			Assert.Empty(GameObject.FindGameObjectsWithTag("Cube"));
			Assert.True(play.Until(() => GameObject.FindGameObjectWithTag("Block") != null, 2));
		}
	}
}
