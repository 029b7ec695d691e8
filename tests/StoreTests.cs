/*
 * Checks the store flow on the manager. A purchase request shows a loading note and disables the
 * purchase buttons. A failed or canceled purchase shows its reason for about three seconds. Each
 * successful purchase adds lives or power-ups and saves them to the preferences. The buy and
 * cancel commands drive the failure and cancel paths.
 */
using UnityEngine;
using Xunit;

public class StoreTests
{
	[Fact]
	public void PurchaseRequestShowsTheLoadingNoteAndHoldsThePurchaseButtons()
	{
		using(Play play = new Play())
		{
			play.Game();
			play.Manager.PurchaseRequest(1);
			play.Do("wait 0.04");
			Assert.EndsWith("texture fadeBG\ntexture noteLoading\nlabel \"\"", play.Drawn);
			Assert.False(play.Manager.B_PurchaseBtnsActive);
		}
	}

	[Fact]
	public void FailedOrCanceledPurchaseWarnsWithTheReasonForThreeSeconds()
	{
		using(Play play = new Play())
		{
			play.Do("buy 1", "wait 0.04");
			Assert.EndsWith("texture noteWarning\nlabel \"no payment taken for product 1\"", play.Drawn);
			// At 2.84 seconds the warning still holds the buttons off. By 3.14 seconds the note is
			// gone and the buttons are back on.
			play.Do("wait 2.8");
			Assert.False(play.Manager.B_PurchaseBtnsActive);
			play.Do("wait 0.3");
			Assert.DoesNotContain("note", play.Drawn);
			Assert.True(play.Manager.B_PurchaseBtnsActive);
			play.Do("cancel 2", "wait 0.04");
			Assert.EndsWith("label \"CANCELED: the buyer backed out of product 2\"", play.Drawn);
		}
	}

	[Fact]
	public void PurchaseSuccessAddsLivesAndPowerUpsAndSavesTheProgress()
	{
		using(Play play = new Play())
		{
			play.Manager.PurchaseRequest(0);
			foreach(string product in new string[] { "mm_10Lives", "mm_25Lives", "mm_40Lives", "mm_multiPack" })
			{
				play.Manager.PurchaseSuccess(product);
			}
			// The four products together leave 76 lives. The multi-pack also brings powerUp0 to 10
			// and powerUp3 to 2.
			Assert.Equal(76, play.Manager.Lives);
			Assert.Equal(10, (int)play.Manager.h_powerUps["powerUp0"]);
			Assert.Equal(2, (int)play.Manager.h_powerUps["powerUp3"]);
			// GetAllowedPU gives 5 for powerUp0 even though 10 are held.
			Assert.Equal(5, play.Manager.GetAllowedPU(0));
			Assert.Equal(2, play.Manager.GetAllowedPU(3));
			Assert.False(play.Manager.B_showNote);
			Assert.True(play.Manager.B_PurchaseBtnsActive);
			PlayerPrefs.path = PlayerPrefs.path;
			Assert.Equal(76, PlayerPrefs.GetInt("lives"));
			Assert.Equal(2, PlayerPrefs.GetInt("powerUp3"));
		}
	}

	[Fact]
	public void GameCenterSignsTheLocalPlayerIn()
	{
		using(Play play = new Play())
		{
			Assert.False(GameCenterBinding.isPlayerAuthenticated());
			// Calling B_GameCenter signs the local player in as it answers.
			Assert.True(play.Manager.B_GameCenter());
			Assert.True(GameCenterBinding.isPlayerAuthenticated());
		}
	}
}
