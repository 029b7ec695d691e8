/*
 * Drives the menu and game flow through Play: the saved high score, the countdown and first block,
 * the sound button, the pause menu, quitting and the depth-normals camera. Each test builds its
 * own Play, which writes any saved-preferences text to its own file before starting the program
 * and quits the program on dispose.
 */
using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void MainMenuShowsTheHighScoreOnlyAboveOneAndTurnsTheDecor()
	{
		// A stored high score of 1 keeps both high-score objects hidden, while 250 shows the
		// background and the number as text.
		using(Play play = new Play(null, null, "theMainScore\ti\t1\n"))
		{
			Assert.False(Engine.Find("HighScore").active);
			Assert.False(Engine.Find("HighScoreBG").active);
			float before = Engine.Find("Decor").transform.eulerAngles.y;
			play.Do("wait 0.5");
			Assert.NotEqual(before, Engine.Find("Decor").transform.eulerAngles.y);
		}
		using(Play play = new Play(null, null, "theMainScore\ti\t250\n"))
		{
			Assert.True(Engine.Find("HighScoreBG").active);
			Assert.Equal("250", Engine.Find("HighScore").GetComponent<TextMesh>().text);
		}
	}

	[Fact]
	public void PlayLoadsTheGameCountsDownAndTheFirstBlockFalls()
	{
		using(Play play = new Play())
		{
			// Clicking Play with no lives left resets them to 3.
			play.Manager.Lives = 0;
			play.Do("click Play");
			Assert.Equal(3, play.Manager.Lives);
			Assert.True(Engine.Find("LoadingScreen").active);
			play.Do("wait 0.1");
			Assert.NotNull(Engine.Find("Game"));
			Assert.Single(GameObject.FindGameObjectsWithTag("Manager"));
			// Drawn begins with the countdown digit: 3 just after loading and 2 a second later,
			// with no block falling yet.
			Assert.StartsWith("3", play.Drawn);
			play.Do("wait 1");
			Assert.StartsWith("2", play.Drawn);
			Assert.Null(GameObject.FindGameObjectWithTag("Block"));
			play.Do("wait 3");
			Assert.True(play.Manager.b_startGame);
			play.Do("wait 1.5");
			Assert.Contains("group: 0 0 colon 0 2", play.Drawn);
			Transform block = GameObject.FindGameObjectWithTag("Block").transform;
			float y = block.position.y;
			// The block appears below the top two rows and then drops exactly one unit per second
			// of game time.
			Assert.True(y < S_GameManager.rows - 2);
			play.Do("wait 1");
			Assert.Equal(y - 1, block.position.y);
		}
	}

	[Fact]
	public void SoundButtonTogglesTheVolumeOnTheMenuPauseAndLevelFailedScreens()
	{
		using(Play play = new Play())
		{
			play.Do("click SoundOn");
			// Clicking SoundOn mutes the sound and swaps the button to SoundOff. Clicking SoundOff
			// on the pause screen brings the volume back to 1.
			Assert.Equal(0, AudioListener.volume);
			Assert.Equal("SoundOff", play.Manager.CurrentSoundBtnStyle.name);
			play.Game().Do("click ExitToMenu", "click SoundOff");
			Assert.Equal(1, AudioListener.volume);
			Assert.Equal("SoundOn", play.Manager.CurrentSoundBtnStyle.name);
			play.Do("click Play");
			play.Manager.Lives = 2;
			// With 2 lives left, LevelOver shows the level-failed screen, and its sound button
			// also toggles.
			play.Manager.LevelOver();
			play.Do("wait 0.1", "click SoundOn");
			Assert.Contains("levelFailedBG", play.Drawn);
			Assert.Equal(0, AudioListener.volume);
		}
	}

	[Fact]
	public void PauseFreezesTheGameAndItsMenuResumesInstructsAndReturnsToTheMainMenu()
	{
		using(Play play = new Play())
		{
			play.Game().Do("wait 1", "click ExitToMenu", "wait 0.1");
			Assert.True(play.Manager.B_GamePaused);
			// Pausing sets timeScale to 0, so the 2 seconds waited while paused add nothing to
			// MainTime. Only the second after resuming counts.
			Assert.Equal(0, Time.timeScale);
			Assert.Contains("pauseBG", play.Drawn);
			int time = play.Manager.MainTime;
			play.Do("wait 2", "click Play", "wait 1");
			Assert.False(play.Manager.B_GamePaused);
			Assert.Equal(time + 1, play.Manager.MainTime);
			play.Do("click ExitToMenu", "click Info", "wait 0.1");
			Assert.Contains("instructions1", play.Drawn);
			play.Do("click Next", "wait 0.1");
			Assert.Contains("instructions2", play.Drawn);
			play.Do("click Close", "wait 0.1");
			Assert.Contains("pauseBG", play.Drawn);
			play.Do("click Menu", "wait 0.1");
			Assert.NotNull(Engine.Find("Menu"));
			Assert.Null(Engine.Find("Game"));
			Assert.Single(GameObject.FindGameObjectsWithTag("Manager"));
		}
	}

	[Fact]
	public void TappingQuitSlowsTimeToAStopQuitsAndSavesTheProgress()
	{
		using(Play play = new Play())
		{
			play.Manager.Lives = 4;
			play.Do("tap Quit", "wait 1");
			// Quit slows time gradually. After 1 second the scale sits between 0.1 and 0.99 and
			// the program has not quit; 9 seconds later it has quit and saved the 4 lives.
			Assert.InRange(Time.timeScale, 0.1f, 0.99f);
			Assert.False(Engine.quit);
			play.Do("wait 9");
			Assert.True(Engine.quit);
			Assert.Contains("QuitGame", play.Output);
			PlayerPrefs.path = PlayerPrefs.path;
			Assert.Equal(4, PlayerPrefs.GetInt("lives"));
		}
	}

	[Fact]
	public void DepthNormalsCameraRendersIntoAPublishedTextureUntilDisabled()
	{
		using(Play play = new Play())
		{
			play.Game();
			GameObject shaderCamera = Engine.Find("DepthNormalCamera");
			// The helper camera is hidden, not saved and disabled. Its target is the global
			// _CameraDepthNormalsTexture at 960 by 640.
			Assert.Equal(HideFlags.HideAndDontSave, shaderCamera.hideFlags);
			Assert.False(shaderCamera.camera.enabled);
			RenderTexture texture = (RenderTexture)Shader.GetGlobalTexture("_CameraDepthNormalsTexture");
			Assert.Same(texture, shaderCamera.camera.targetTexture);
			Assert.Equal(960, texture.width);
			Assert.Equal(640, texture.height);
			Assert.True(texture.IsCreated());
			// Disabling the component destroys the camera and releases the texture at once.
			Engine.Find("Main Camera").GetComponent<CreateDepthNormals>().enabled = false;
			Assert.True(shaderCamera == null);
			Assert.False(texture.IsCreated());
		}
	}
}
