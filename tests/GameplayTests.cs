/*
 * Plays whole games against the stub engine and checks block moves, landing, full rows becoming
 * rings, scoring, levels, lives, power-ups and achievements. Each case works inside a using block,
 * so its Play is disposed at the end. Each case sends lines in Program's command syntax through
 * Play.Do, places cubes through Play.Cubes, and calls UpdateGrid where the game must see those
 * cubes before the next move. Results are read from Program.Tower's board text, from play.Drawn,
 * and from play.Output, where the GameCenter stub prints scores and achievements. Waits are given
 * in seconds that Program turns into frames of 1/30 s, so 0.04 s is a single frame.
 */
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class GameplayTests
{
	static float[] Heights(Transform block)
	{
		// Gives each cube's height inside the block in child order; a rotation shows here, as
		// {2,1,1,0} becoming {1,1,1,0} after Rotate, while a left or right move shows only in the
		// block's yaw.
		return block.Cast<Transform>().Select(cube => cube.localPosition.y).ToArray();
	}

	static int Count(string text, string part)
	{
		// Counts non-overlapping occurrences: splitting "a x a" on "a" gives three pieces, so 2.
		return text.Split(part).Length - 1;
	}

	[Fact]
	public void BlockTurnsRotatesAndDropsFastUnlessACubeIsInTheWay()
	{
		using(Play play = new Play())
		{
			Transform block = play.Game().Next(0);
			play.Do("press LeftArrow");
			// One LeftArrow press must turn the block 20 degrees, which is one column in
			// Program.Mark's reading, and the Right button must turn it back to 0.
			Assert.Equal(20, block.eulerAngles.y);
			play.Do("click Right", "press UpArrow");
			Assert.Equal(0, block.eulerAngles.y);
			Assert.Equal(new float[] { 2, 1, 1, 0 }, Heights(block));
			play.Do("click Rotate");
			Assert.Equal(new float[] { 1, 1, 1, 0 }, Heights(block));
			play.Do("press DownArrow", "press DownArrow");
			Assert.Equal(new float[] { 2, 1, 1, 1 }, Heights(block));
			float y = block.position.y;
			// Holding the Drop style, or Space, must raise the time scale to 7, and one frame
			// after release must bring it back to 1; over 0.5 s, which is 15 frames, the block
			// must fall at least 3 units.
			Engine.Hold("Drop", true);
			play.Do("wait 0.5");
			Assert.Equal(7, Time.timeScale);
			Assert.True(y - block.position.y >= 3);
			Engine.Hold("Drop", false);
			play.Do("wait 0.04");
			Assert.Equal(1, Time.timeScale);
			Engine.Key(KeyCode.Space, true);
			play.Do("wait 0.1");
			Assert.Equal(7, Time.timeScale);
			Engine.Key(KeyCode.Space, false);
			play.Do("wait 0.04");
			Assert.Equal(1, Time.timeScale);
			int row = (int)block.position.y;
			// Cubes are placed next to the block's row and entered into the grid by UpdateGrid;
			// the key releases that follow must then leave the yaw and the shape unchanged and
			// print CANT ROTATE.
			Play.Cubes(row + 1, 2, 2);
			Play.Cubes(row, 0, 0);
			S_Game.instance.UpdateGrid();
			Engine.Key(KeyCode.LeftArrow, false);
			Engine.Key(KeyCode.UpArrow, false);
			play.Do("wait 0.04");
			Assert.Equal(0, block.eulerAngles.y);
			Assert.Contains("CANT ROTATE", play.Output);
			Assert.Equal(new float[] { 2, 1, 1, 1 }, Heights(block));
		}
	}

	[Fact]
	public void ColumnZeroMeetsColumnSeventeenAndTakesAnglesJustUnder360()
	{
		using(Play play = new Play())
		{
			Transform block = play.Game().Next(7);
			// A cube in column 17 on the row of the block's first cube must stop a RightArrow move
			// from yaw 0, so column 17 borders column 0.
			Play.Cubes((int)block.GetChild(0).position.y, 17, 17);
			S_Game.instance.UpdateGrid();
			play.Do("press RightArrow");
			Assert.Equal(0, block.eulerAngles.y);
		}
		using(Play play = new Play())
		{
			play.Game();
			GameObject cube = new GameObject("Cube");
			cube.tag = "Cube";
			cube.transform.rotation = Quaternion.Euler(270, 359.99f, 0);
			play.Next(7);
			play.Land();
			Assert.Contains(" 1 #.................\n   0 #.................", Program.Tower());
		}
	}

	[Fact]
	public void LandedBlockBreaksIntoCubesAndThePreviewedBlockComesNext()
	{
		using(Play play = new Play())
		{
			play.Game().Next(0);
			// Overwriting the upcoming spawn entry with 3 must show preview3 and make
			// Block3(Clone) the next block; the landed cubes must lose their parent and sit at
			// columns 0, 1 and 17 of row 0 and column 0 of row 1.
			play.Manager.a_randomgSpawnOrder[play.Manager.randomBlockIndex] = 3;
			play.Do("wait 0.1");
			Assert.Contains("texture preview3", play.Drawn);
			play.Land();
			GameObject[] cubes = GameObject.FindGameObjectsWithTag("Cube");
			Assert.Equal(4, cubes.Length);
			Assert.All(cubes, cube => Assert.Null(cube.transform.parent));
			Assert.Contains(" 1 #.................\n   0 ##...............#", Program.Tower());
			Assert.True(play.Until(() => GameObject.FindGameObjectWithTag("Block") != null, 2));
			Assert.Equal("Block3(Clone)", GameObject.FindGameObjectWithTag("Block").name);
		}
	}

	[Fact]
	public void EveryBlockComesUpInTheSpawnOrder()
	{
		using(Play play = new Play())
		{
			for(int game = 0; game < 35; game++)
			{
				play.Do("click Play", "wait 0.1", "click ExitToMenu", "click Menu", "wait 0.1");
			}
			Assert.Equal(105, play.Manager.a_randomgSpawnOrder.Count);
			Assert.Contains(6, play.Manager.a_randomgSpawnOrder);
		}
	}

	[Fact]
	public void FullRowBecomesARingThatScoresAndTheCubesAboveSettle()
	{
		using(Play play = new Play())
		{
			play.Game();
			// Row 0 lacks only column 17, which block 7, moved right, must fill; the ring must
			// score 100, and the two column-5 cubes must settle from rows 1 and 2 onto rows 0 and
			// 1.
			Play.Cubes(0, 0, 16);
			Play.Cubes(1, 5, 5);
			Play.Cubes(2, 5, 5);
			play.Next(7);
			play.Do("press RightArrow");
			play.Land().Do("wait 4");
			Assert.Equal(1, play.Manager.RingCount);
			Assert.Equal(100, play.Manager.MainScore);
			Assert.Contains("holds 1 rings:", Program.Tower());
			Assert.Contains(" 1 .....#............\n   0 .....#............", Program.Tower());
			Assert.NotNull(GameObject.FindGameObjectWithTag("Block"));
		}
	}

	[Fact]
	public void SeveralRowsScoreTheBonusSettleOnceARingAndEarnTheirAchievements()
	{
		using(Play play = new Play())
		{
			// Across these tests, one ring is expected to score 100, two 300, three 450 and five
			// 750, so from two rings on each ring is worth 150.
			play.Game();
			Play.Cubes(0, 0, 16);
			Play.Cubes(1, 5, 5);
			Play.Cubes(2, 0, 16);
			Play.Cubes(3, 5, 5);
			play.Next(1);
			play.Do("press UpArrow", "press RightArrow");
			play.Land().Do("wait 5");
			Assert.Equal(300, play.Manager.MainScore);
			Assert.Contains(" 1 .....#...........#\n   0 .....#...........#", Program.Tower());
			Assert.DoesNotContain("mm_ComeBack", play.Output);
		}
		using(Play play = new Play())
		{
			play.Game();
			// Here row 0 starts full and the block completes row 6; the pair scores the same 300
			// as above but, unlike the case above, must also earn mm_ComeBack.
			Play.Cubes(0, 0, 17);
			for(int row = 1; row < 6; row++)
			{
				Play.Cubes(row, 17, 17);
			}
			Play.Cubes(6, 0, 16);
			play.Next(7);
			play.Do("press RightArrow");
			play.Land().Do("wait 3");
			Assert.Equal(300, play.Manager.MainScore);
			Assert.Contains("GameCenter achievement mm_ComeBack", play.Output);
		}
		using(Play play = new Play())
		{
			play.Game();
			// With the first level's target raised to 10, five rows completed at once must become
			// a single Levels5 piece, which Tower counts as 5 rings.
			play.Manager.a_levelAdvancementAmounts[0] = 10;
			Play.Cubes(0, 0, 17);
			for(int row = 1; row < 5; row++)
			{
				Play.Cubes(row, 0, 16);
			}
			play.Next(1);
			play.Do("press UpArrow", "press RightArrow");
			play.Land().Do("wait 3");
			Assert.Equal(750, play.Manager.MainScore);
			Assert.DoesNotContain("mm_4Rows", play.Output);
			Assert.Equal("Levels5(Clone)", S_Game.instance.completedBuilding.transform.GetChild(0).name);
			Assert.Contains("holds 5 rings:", Program.Tower());
		}
		using(Play play = new Play())
		{
			play.Game();
			play.Manager.a_levelAdvancementAmounts[0] = 10;
			play.Manager.a_randomgSpawnOrder[play.Manager.randomBlockIndex + 1] = 1;
			for(int rings = 4; rings > 0; rings -= 2)
			{
				for(int row = 0; row < rings; row++)
				{
					Play.Cubes(row, 0, 16);
				}
				play.Next(1);
				play.Do("press UpArrow", "press RightArrow");
				play.Land().Do("wait 5");
			}
			Assert.Equal("Levels5(Clone)", S_Game.instance.completedBuilding.transform.GetChild(1).name);
			Assert.Contains("holds 6 rings:", Program.Tower());
		}
		using(Play play = new Play())
		{
			play.Game();
			for(int row = 0; row < 4; row++)
			{
				Play.Cubes(row, 0, 16);
			}
			play.Next(1);
			play.Do("press UpArrow", "press RightArrow");
			play.Land().Do("wait 3");
			Assert.Contains("GameCenter achievement mm_4Rows", play.Output);
		}
	}

	[Fact]
	public void ReachingTheTargetClearsTheBoardAndAdvancesTheLevel()
	{
		using(Play play = new Play())
		{
			play.Game();
			for(int row = 0; row < 3; row++)
			{
				Play.Cubes(row, 0, 16);
			}
			play.Next(1);
			play.Do("press UpArrow", "press RightArrow");
			play.Land();
			// Three rings at level 0 reach the target: the difficulty must rise to 1, rings and
			// cubes must be cleared, and the drop time must become 0.96, that is 1 − 0.04 for one
			// level.
			Assert.True(play.Until(() => play.Manager.Difficulty == 1, 5));
			Assert.Contains("group: 2\n", play.Drawn);
			Assert.Equal(0, play.Manager.RingCount);
			Assert.Empty(GameObject.FindGameObjectsWithTag("Cube"));
			Assert.Equal(0.96f, play.Manager.DropTime, 3);
			Assert.Contains("group: 2 texture levelIndBG", play.Drawn);
			Assert.Contains("group: 0 dash 3", play.Drawn);
			Assert.Contains("GameCenter achievement mm_Flash", play.Output);
			Assert.Contains("Flash", PlayerPrefs.GetString("achievementsEarned"));
		}
	}

	[Fact]
	public void LevelsRaiseTheTargetEveryTenAndReportEachAchievementOnce()
	{
		using(Play play = new Play())
		{
			play.Game();
			// After each level from 1 to 11 is set in turn, the target must be 4 and the drop time
			// 1 − 11 × 0.04 = 0.56, and each listed achievement must be reported exactly once.
			for(int level = 1; level <= 11; level++)
			{
				play.Manager.Difficulty = level;
			}
			Assert.Equal(4, play.Manager.LevelAdvance);
			Assert.Equal(1 - 11 * 0.04f, play.Manager.DropTime, 3);
			foreach(string achievement in new string[] { "Survivor", "Flash", "Level50", "Level90", "NoPowerUps" })
			{
				Assert.Equal(1, Count(play.Output, "GameCenter achievement mm_" + achievement));
			}
		}
	}

	[Fact]
	public void BlockedEntranceCostsALifeAndShowsLevelFailedThenOutOfLives()
	{
		using(Play play = new Play())
		{
			play.Game().Next(0);
			play.Manager.Lives = 2;
			// CalculateScore(1) adds the one-ring score of 100; a full row at rows − 2 blocks the
			// entrance, and 1.1 s (33 frames) later one of the two lives must be gone, with the
			// level-failed panel showing 1 and 100.
			play.Manager.CalculateScore(1);
			play.Land();
			Play.Cubes(S_GameManager.rows - 2, 0, 17);
			play.Do("wait 1.1");
			Assert.Equal(1, play.Manager.Lives);
			Assert.True(play.Manager.B_GamePaused);
			Assert.Contains("levelFailedBG label \"1\" label \"100\"", play.Drawn);
			Assert.Contains("GameCenter score 100 on mm_score", play.Output);
			Assert.Contains("on mm_time", play.Output);
			play.Do("click Menu", "wait 0.1");
			Assert.Equal("100", Engine.Find("HighScore").GetComponent<TextMesh>().text);
			play.Game();
			Play.Cubes(S_GameManager.rows - 2, 0, 17);
			play.Do("wait 1");
			Assert.Equal(0, play.Manager.Lives);
			Assert.Contains("levelFailedBG", play.Drawn);
		}
	}

	[Fact]
	public void LevelFailedPlaysOnWithTheNextLifeWhichCostsSurvivor()
	{
		using(Play play = new Play())
		{
			play.Game().Next(0);
			play.Manager.Lives = 2;
			play.Land();
			Play.Cubes(S_GameManager.rows - 2, 0, 17);
			play.Do("wait 1.1", "click Play");
			Assert.False(play.Manager.B_GamePaused);
			Assert.Empty(GameObject.FindGameObjectsWithTag("Cube"));
			Assert.Equal(4, play.Next(0).childCount);
			// Reaching level 2 after losing a life must not earn mm_Survivor.
			play.Manager.Difficulty = 2;
			Assert.DoesNotContain("mm_Survivor", play.Output);
		}
	}

	[Fact]
	public void LevelMovesWithinItsStage()
	{
		using(Play play = new Play())
		{
			// levelsPerStage is private, so it is set by reflection; with 3 levels a stage, level
			// 1 must stay in stage 0.
			typeof(S_GameManager).GetField("levelsPerStage", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(play.Manager, 3);
			play.Manager.Level = 1;
			Assert.Equal(1, play.Manager.Level);
			Assert.Equal(0, play.Manager.Stage);
		}
	}

	[Fact]
	public void PowerUpsSlowTheDropAndChooseTheNextBlock()
	{
		using(Play play = new Play())
		{
			play.Game().Do("click PU1", "click PU0");
			Assert.Equal(2, play.Manager.DropTime);
			play.Do("click PU0", "wait 0.1");
			Assert.Contains("img_BtnPU0_4", play.Drawn);
			Assert.Contains("img_BtnPU1_4", play.Drawn);
			Assert.True(play.Until(() => GameObject.FindGameObjectWithTag("Block") != null, 2));
			Assert.Equal("Block1(Clone)", GameObject.FindGameObjectWithTag("Block").name);
			play.Do("click PU2", "wait 0.1");
			Assert.Contains("texture preview7", play.Drawn);
			// Ten seconds, which is 300 frames, must end the slow-down and bring the drop time
			// from 2 back to 1.
			play.Do("wait 10");
			Assert.Equal(1, play.Manager.DropTime);
			Assert.True(play.Manager.B_PowerUpsOn);
		}
	}

	[Fact]
	public void DestroyRowsRingsTheFullRowsAndTheTwoLowestOthersOncePerGame()
	{
		using(Play play = new Play())
		{
			// PurchaseSuccess is called directly, since the AppStore stub never reaches it; the
			// pack must allow power-up 3 twice and then once, one use per game.
			play.Manager.PurchaseSuccess("mm_multiPack");
			for(int game = 0; game < 2; game++)
			{
				play.Game();
				play.Manager.a_levelAdvancementAmounts[0] = 10;
				Assert.Equal(2 - game, play.Manager.GetAllowedPU(3));
				Play.Cubes(0, 0, 17);
				Play.Cubes(1, 0, 16);
				Play.Cubes(3, 4, 4);
				play.Next(0);
				play.Do("click PU3", "wait 0.1");
				Assert.Null(GameObject.FindGameObjectWithTag("Block"));
				play.Do("wait 6");
				Assert.Equal(450, play.Manager.MainScore);
				// Adding game × 10 to both sides passes only when RingCount is 3, and a failure
				// shows the game it came from, for example 13 expected in game 1.
				Assert.Equal(game * 10 + 3, game * 10 + play.Manager.RingCount);
				Assert.Contains(" 0 ....#.............", Program.Tower());
				Assert.True(play.Until(() => GameObject.FindGameObjectWithTag("Block") != null, 2));
				play.Do("click ExitToMenu", "click Menu", "wait 0.1");
			}
		}
	}

	[Fact]
	public void HudDrawsTimeRingsScoreLevelAndTheNextBlock()
	{
		using(Play play = new Play())
		{
			play.Game();
			play.Manager.CalculateScore(2);
			play.Do("wait 2.2");
			Assert.Contains("group: 0 0 colon 0 " + play.Manager.MainTime + "\ngroup: 2 dash 3\ngroup: 0 0 3", play.Drawn);
			Assert.Contains("group: 1 texture levelIndBG", play.Drawn);
			Assert.Contains("texture preview" + play.Manager.GetBlock(false), play.Drawn);
		}
	}

	[Fact]
	public void UseLowersTheCountToZeroAndEarnsItsAchievementsOnce()
	{
		using(Play play = new Play())
		{
			for(int i = 0; i < 50; i++)
			{
				// Fifty uses must bring powerUp1's count to 0 and not below, and must earn
				// mm_50PowerUps once; BigOnPowerUps must be reported as mm_BigOnPower_Ups and
				// stored in achievementsEarned as "name | ".
				play.Manager.Use(1);
			}
			play.Manager.Achievement("BigOnPowerUps");
			Assert.Equal(0, (int)play.Manager.h_powerUps["powerUp1"]);
			Assert.Equal(1, Count(play.Output, "GameCenter achievement mm_BigOnPower_Ups"));
			Assert.Equal(1, Count(play.Output, "GameCenter achievement mm_50PowerUps"));
			Assert.Contains("BigOnPowerUps | 50PowerUps | ", PlayerPrefs.GetString("achievementsEarned"));
		}
	}
}
