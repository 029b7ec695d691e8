// Stand-in for Monkey Mania's game server, which is not rebuilt: a small HTTP server on the loopback address given on
// its command line. It answers each posted request (one form field named after the request, holding the XML that
// S_GameManager.Send builds) with an XML document, and keeps each player's record in memory. It sells nothing.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using System.Xml;

public class GameServer
{
	public class Record
	{
		public int gamePlay, currentStage, currentLevel, mainScore, mainTime, currentLives, difficulty, credits;
		public int stageAmt = 1, levelsPerStage = 1, lives = 3;
		public string[] a_powerUps = { "Slow Down", "Line", "Mini Block", "Destroy Rows" };
	}

	readonly HttpListener listener = new HttpListener();
	readonly Dictionary<string, Record> records = new Dictionary<string, Record>();

	public static void Main(string[] args)
	{
		new GameServer(args[0]);
		Console.WriteLine("GameServer listening on " + args[0]);
		Thread.Sleep(Timeout.Infinite);
	}

	public GameServer(string prefix)
	{
		listener.Prefixes.Add(prefix);
		listener.Start();
		Thread serving = new Thread(Serve);
		serving.IsBackground = true;
		serving.Start();
	}

	public void Stop()
	{
		listener.Close();
	}

	// Puts lives or credits on a player's record: only a test's own call does this, no request does.
	public void Grant(string playerId, int currentLives, int credits)
	{
		lock(records)
		{
			Get(playerId).currentLives += currentLives;
			Get(playerId).credits += credits;
		}
	}

	Record Get(string playerId)
	{
		Record record;
		if(!records.TryGetValue(playerId, out record))
		{
			record = new Record();
			records[playerId] = record;
		}
		return record;
	}

	void Serve()
	{
		while(listener.IsListening)
		{
			HttpListenerContext context;
			try
			{
				context = listener.GetContext();
			}
			catch(Exception)
			{
				return;
			}
			byte[] reply;
			try
			{
				reply = Encoding.UTF8.GetBytes(Answer(new StreamReader(context.Request.InputStream).ReadToEnd()));
				context.Response.ContentType = "text/xml";
			}
			catch(Exception e)
			{
				reply = Encoding.UTF8.GetBytes(e.Message);
				context.Response.StatusCode = 400;
			}
			context.Response.OutputStream.Write(reply, 0, reply.Length);
			context.Response.Close();
		}
	}

	string Answer(string form)
	{
		string[] field = form.Split('&')[0].Split('=');
		string request = WebUtility.UrlDecode(field[0]);
		XmlDocument sent = new XmlDocument();
		sent.LoadXml(WebUtility.UrlDecode(field[1]));
		XmlNode settings = sent.DocumentElement.SelectSingleNode("settings");
		XmlDocument doc = new XmlDocument();
		doc.AppendChild(doc.CreateXmlDeclaration("1.0", "UTF-8", null));
		XmlElement root = doc.CreateElement(request == "purchase" ? "purchaseResponse" : request);
		doc.AppendChild(root);
		lock(records)
		{
			Record record = Get(settings.SelectSingleNode("playerId").InnerText);
			if(request == "purchase")
			{
				Add(root, "currentLives", record.currentLives);
				Add(root, "availibleCredits", record.credits);
			}
			else if(request == "setup")
			{
				Setup(root, settings, record);
			}
		}
		return doc.OuterXml;
	}

	void Setup(XmlElement root, XmlNode settings, Record record)
	{
		XmlElement game = Add(root, "gameSettings", null);
		foreach(XmlNode id in settings.ChildNodes)
		{
			Add(game, id.Name, id.InnerText);
		}
		Add(game, "gamePlay", record.gamePlay);
		Add(game, "stageAmt", record.stageAmt);
		Add(game, "levelsPerStage", record.levelsPerStage);
		Add(game, "currentStage", record.currentStage);
		Add(game, "currentLevel", record.currentLevel);
		Add(game, "mainScore", record.mainScore);
		Add(game, "mainTime", record.mainTime);
		Add(game, "lives", record.lives);
		Add(game, "currentLives", record.currentLives);
		Add(game, "difficulty", record.difficulty);
		XmlElement credits = Add(game, "credits", null);
		Add(credits, "availibleCredits", record.credits);
		XmlElement options = Add(credits, "purchaseOptions", null);
		foreach(int amount in new int[] { 5, 10 })
		{
			XmlElement option = Add(options, "option", null);
			option.SetAttribute("id", "lives" + amount);
			Add(option, "name", amount + " Lives");
			Add(option, "cost", amount);
		}
		XmlElement stages = Add(game, "stageScores", null);
		for(int i = 0; i < record.stageAmt; i++)
		{
			string scores = string.Empty;
			for(int j = 0; j < record.levelsPerStage; j++)
			{
				scores += (j == 0 ? string.Empty : "|") + "0-0";
			}
			Add(stages, "stage", scores);
		}
		Add(root, "scoreTriggers", null);
		Add(root, "levelTriggers", null);
		Add(root, "gamePlayTriggers", null);
		XmlElement powerUps = Add(root, "powerUps", null);
		for(int i = 0; i < record.a_powerUps.Length; i++)
		{
			XmlElement powerUp = Add(powerUps, "powerUp", null);
			powerUp.SetAttribute("id", "powerUp" + i);
			Add(powerUp, "count", 1);
			Add(powerUp, "name", record.a_powerUps[i]);
		}
		Add(root, "badges", null);
		Add(root, "gifts", null);
	}

	static XmlElement Add(XmlNode parent, string name, object text)
	{
		XmlElement element = parent.OwnerDocument.CreateElement(name);
		if(text != null)
		{
			element.InnerText = text.ToString();
		}
		parent.AppendChild(element);
		return element;
	}
}
