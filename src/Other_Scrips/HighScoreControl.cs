/*
 * On start, shows the saved theMainScore on the score text mesh. When the score is 1 or less,
 * which includes the unset default of 0, it hides the score and its background instead.
 */
using UnityEngine;

public class HighScoreControl : MonoBehaviour {
	
	public GameObject score;
	public GameObject scoreBackground;
	public int theScore;

	void Start () {
		if(PlayerPrefs.GetInt("theMainScore") <= 1)
		{
			score.SetActiveRecursively(false);
			scoreBackground.SetActiveRecursively(false);
		}
		else
		{
			theScore = PlayerPrefs.GetInt("theMainScore");
			score.GetComponent<TextMesh>().text = "" + theScore;
			score.SetActiveRecursively(true);
			scoreBackground.SetActiveRecursively(true);
		}
	}
}
