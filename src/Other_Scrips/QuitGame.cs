/*
 * Clicking the object starts easing Time.timeScale from 1 toward 0. Since Lerp gives 1 minus
 * progress, the game quits once progress reaches 0.9.
 */
using UnityEngine;

public class QuitGame : MonoBehaviour {
	
	float timeScaleAmount = 0.0f;
	float timeScaleIncrease = 0.0f;
	bool canQuit = false;
	
	void OnMouseDown () {
		canQuit = true;
    }
	
	
	void Update () {
		if(canQuit == true)
		{
			timeScaleIncrease += 0.5f * Time.deltaTime;
			timeScaleAmount = Mathf.Lerp(1.0f , 0.0f , timeScaleIncrease);
			Time.timeScale = timeScaleAmount;
			
			if(timeScaleAmount <= 0.1)
			{
				Application.Quit();
				print("QuitGame");
			}
		}
	}
}
