/*
 * Inspector values for Timer: timerDuration in seconds, which Timer converts to milliseconds, and
 * timerInterval, the step per tick.
 */
using System;
using UnityEngine;

namespace Template.Helpers
{
	[Serializable]
	public class TimerSettings
	{
		public bool debugOn;
		public bool timerOn = true;
		public int timerDuration = 60; //seconds
		public float timerInterval = 1;

		public TimerSettings()
		{

		}
	}
}
