/*
 * Counts the level time down while timeStart is set, writes mm:ss to timebar each frame and opens
 * the time-out dialog at zero. GamePlayController sets the time and stops and resumes the
 * countdown around each stop.
 */
using UnityEngine;
using UnityEngine.UI;

public class TimeScript : MonoBehaviour 
{
	bool timeStart;
	float timeLeft,leveltime;
	float minutes,seconds;
	public Text timebar;
	Game_Play_UI_Script ui_script;
	// Use this for initialization
	void Start () 
	{
		ui_script = GetComponent <Game_Play_UI_Script>();
	}
	
	// Update is called once per frame
	void Update () {
		if (timeStart) {
			countDownTimer ();

		}
	}



	public void countDownTimer()
	{

		timeLeft -= Time.deltaTime;
		minutes = Mathf.Floor (timeLeft / 60);
		seconds = timeLeft%60;
		// Keeps 59.7 from rounding to 60 under the 00 format: 119.7 seconds shows as 01:59.
		if (seconds > 59)
			seconds = 59;
		// Once timeLeft goes negative, Floor gives -1, which stops the timer so the time-out
		// dialog below opens on that frame only.
		if (minutes < 0) {
			timeStart = false;
			minutes = 0;
			seconds = 0;
			} 

		timebar.text = string.Format ("{0:00}:{1:00}",  minutes, seconds);

		if (timeLeft <= 0) {
			
			ui_script.ShowDialog (1);
		} 
	}

	public void stopCountDownTimer()
	{
		timeStart = false;
	}

	public void resumeCountDownTimer()
	{
		timeStart = true;
	}

	public void countdowntimeSet(float time)
	{
		leveltime = time;
		timeLeft = leveltime;
	}
}
