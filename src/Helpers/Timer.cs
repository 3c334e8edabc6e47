/*
 * Runs a countdown or count-up display through the InitSeq coroutine, stepping totalSecs by
 * TimerSettings.timerInterval while running is true. Construct takes the duration and interval
 * from TimerSettings and calls Init. StartTimer launches InitSeq, Pause and Stop hold or end it,
 * and AdjustTimer shifts the remaining time. Near the end it can play a pulse sound, spawn a
 * time-up prefab, flash the text between two colors and finally raise TimeUpEvents.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

using Zenject;
using TMPro;
using MoreLinq;


namespace Template.Helpers
{
	public class Timer : MonoBehaviour
	{
		public bool countDown = true;
		
		public TextMeshProUGUI timerTxt;
		public GameObject timerGameObject;

		public bool onlySeconds;
		public Color endColor = Color.red;
		public int secondToPlay;
		public int changeColorSecond;
		public AudioClip endTimerPulseClip;
		public Color normalColor;
		[HideInInspector] public int totalTime =  60 * 1000; // totaltime is in miliseconds
		public bool miliseconds;
		public bool timeUpEnd = true;
		[HideInInspector] public  bool timerOn;
		[HideInInspector] public  bool running;
		[HideInInspector] public  float startTimestamp;

		public UnityEvent TimeUpEvents;
		public UnityEvent IntervalEvents;
		public GameObject timeUpPrefab;
		GameObject timeUpInstance;
		float totalSecs;
		float initTimestamp;
		float adjustedTime;
		AudioManager audioManager;

		TimerSettings timerSettings = new TimerSettings();

		[Inject]
		void Construct(TimerSettings timerSettings, AudioManager audioManager){
			
			this.timerSettings = timerSettings;
			this.audioManager = audioManager;

			// timerDuration is in seconds, so 60 becomes a totalTime of 60000 ms.
			totalTime = this.timerSettings.timerDuration * 1000;
			CheckReferences();
			Init();
		}
		void Awake() {
			
			// Caches the text's starting color for Init and ColorChangeSeq, and hides the text
			// until Init runs.
			if (timerTxt == null) return;
			normalColor = timerTxt.color;
			timerTxt.enabled = false;
		}

		public void Init(){

			//totaltime is in miliseconds, here we either convert to seconds or less precisely minutes;
			totalSecs = GetTime();

			if (timerTxt == null) return;
			timerTxt.enabled = timerOn;
			timerTxt.color = normalColor;
			ShowTimer(GetMins((int)totalSecs), GetSecs((int)totalSecs));

			// startTimestamp is set only once, so TimePassed(true) counts from the first Init
			// until StartTimeStampReset clears it.
			if (startTimestamp == 0)
			{
				startTimestamp = Time.time; 
			};
		}

		public void ClearTimerText(){
			if (timerTxt == null) return;
			
			timerTxt.text = string.Empty;
		}


		public void StartTimer()
		{
			
			if (running){
				
				if (timeUpInstance != null){
					Destroy(timeUpInstance);
				}
				// Coroutines started by name can be stopped by name, so a running timer restarts
				// from the full time.
				StopCoroutine("InitSeq");
				StartCoroutine("InitSeq");
			} else{
				StartCoroutine("InitSeq");
				Pause(false);
			}
	}


		public void Stop()
		{
			if (timeUpInstance != null){
				Destroy(timeUpInstance);
			}

			StopCoroutine("InitSeq");
			StopCoroutine("ColorChangeSeq");

			Pause(true);
			
		}
		public void Reset()
		{
			Stop();
			Init();
		}

		public void Pause(bool enable){
			
			running = !enable;

			if (timerSettings.debugOn) Debug.Log("Timer " + ((running) ? "UNPAUSED" : "PAUSED"));
		}

		IEnumerator InitSeq()
		{
			
			initTimestamp = Time.time;		// adjust initTimestamp to calculate from current time

			totalSecs = GetTime();
			adjustedTime = 0;
			
			while (totalSecs >= 0)
			{
				while(!running){
					yield return null;
				}
				// In onlySeconds mode the raw total is shown, so 75 displays as "75" instead of
				// "01:15".
				ShowTimer(GetMins((int)totalSecs), (onlySeconds) ? (int)totalSecs : GetSecs((int)totalSecs));
			
				yield return new WaitForSeconds(timerSettings.timerInterval);
				// When GetTime gives 60 and the interval is 1, the display runs from 60 down to 0;
				// totalSecs then reaches -1 and the loop ends.
				totalSecs += (countDown) ? (-timerSettings.timerInterval) : timerSettings.timerInterval;

				if (timerOn && endTimerPulseClip != null && totalSecs <= changeColorSecond 
				){
					audioManager.PlayEffectDelayed(0, endTimerPulseClip);
				}

				if (timeUpPrefab != null && timerOn && totalSecs == secondToPlay)
                {
                    timeUpInstance = Instantiate(timeUpPrefab, Vector3.zero, Quaternion.identity);
					// The prefab must carry an AudioSource with a clip; the instance is destroyed
					// once that clip's length has passed.
					Destroy(timeUpInstance, timeUpInstance.GetComponent<AudioSource>().clip.length);
                }

				if (changeColorSecond > 0 && totalSecs == changeColorSecond)
				{
					StartCoroutine("ColorChangeSeq");
				}

				IntervalEvents.Invoke();
			}
			Pause(true);

			if (timerOn){
				TimeUpEvents.Invoke();
			}
		}

		public void AdjustTimer(int timeInSeconds, bool debugOn){
			// adjustedtime should  count towards the timeAdjustment
			adjustedTime += Mathf.Clamp(timeInSeconds, -totalSecs,( (GetTime() - totalSecs ))); // adjustedTime need to be bound by the recorded time, since it's used for calculating timepassed, don't want the logic to break
			totalSecs =  Mathf.Clamp(totalSecs + timeInSeconds, 0,GetTime());
			if (debugOn){
				Debug.Log("AdjustTime: " + timeInSeconds +", totalTime: " + totalSecs);
			}
			
			if (totalSecs == 0){
				ShowTimer(GetMins((int)totalSecs), (onlySeconds) ? (int)totalSecs : GetSecs((int)totalSecs));
			}
		}
		public int ReturnTimer(){
			
			return (int)totalSecs;
		}

		/// <summary>
		/// Only acts when timerOn is set and timerGameObject is assigned.
		/// </summary>
		public void Activate(bool enable) {

			if (timerOn && timerGameObject != null){
				timerGameObject.SetActive(enable);
			}
		}

		void ShowTimer(int mins, int secs)
		{
			if (timerTxt != null && timerTxt.enabled)
			{
				timerTxt.text = (onlySeconds) ? secs.ToString() : FormatTimerText(mins, secs); 
			}
		}

		IEnumerator ColorChangeSeq()
		{
			var toggle = false;

			// Flashes every half second until the count drops below zero, holding while paused.
			while(totalSecs >= 0){
				while(!running){
					yield return null;
				}
				if (timerTxt != null){
					timerTxt.color = (toggle) ? normalColor : endColor;
				}

				yield return new WaitForSeconds(0.5f);
				toggle = !toggle;
			}
		}

		public string TimePassedString(int timeAdj){

			// When counting down, elapsed time is the total minus the remaining time minus
			// timeAdj: 60, 45 and 5 give 10, shown as "00:10".
			var timePassed = (countDown) ? GetTime() - totalSecs - timeAdj : totalSecs - GetTime();

			return FormatTimerText(GetMins((int)timePassed), GetSecs((int)timePassed));
		}
		public string FormatTimerText(int mins, int secs)
		{
			return string.Format("{0:00}:{1:00}", mins, secs);
		}
		public int TimePassed(bool fromStart){
			//returns time passed in miliseconds

			var timePassed = Time.time - ((fromStart) ? startTimestamp : initTimestamp);
			// Milliseconds since the start or since the last InitSeq, minus the adjusted seconds;
			// when counting down it is clamped to 0..totalTime.
			var timer = (int)(timePassed * 1000 - adjustedTime * 1000);

			if (countDown){
				timer = Mathf.Clamp(timer, 0, totalTime);
			}
			return timer;
		}

		int GetTime(){
			// totalTime holds milliseconds: with miliseconds true, 60000 gives 60 seconds;
			// otherwise it is also multiplied by 60, giving 3600.
			return (miliseconds) ? (totalTime * 1)/1000 : (totalTime *60)/1000;
		}

		static int GetMins(int secs){
			return secs/60;
		}

		static int GetSecs(int secs){
			return secs % 60;
		}

		public void StartTimeStampReset(){
			startTimestamp = 0;
		}
		
		void CheckReferences()
		{
			if (timerTxt == null){
				timerTxt = GetComponentInChildren<TextMeshProUGUI>();
			}
		}
	}
}
