/*
 * Checks that one cleared row tweens the score up to 100, and that three rows then add 150 each,
 * passing through values in between.
 */
using UnityEngine;
using Xunit;

public class ScoreTests
{
	[Fact]
	public void CalculateScoreTweensOneRowAndTheBonusForSeveral()
	{
		using(Play play = new Play())
		{
			play.Manager.CalculateScore(1);
			play.Do("wait 2.2");
			Assert.Equal(100, play.Manager.MainScore);
			play.Manager.CalculateScore(3);
			play.Do("wait 1");
			Assert.InRange(play.Manager.MainScore, 101, 549);
			play.Do("wait 1.2");
			Assert.Equal(100 + 150 * 3, play.Manager.MainScore);
			Assert.Equal(4, play.Manager.RingCount);
		}
	}
}
