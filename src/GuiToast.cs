/*
 * Holds toast text and counts its display time down in real time.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace Planetbase
{
	public class GuiToast
	{
		private float mTimeLeft;
		private string mText;
		public GuiToast(string text, float timeleft = 3f)
		{
			this.mText = text;
			this.mTimeLeft = timeleft;
		}
		public bool update(float timeStep)
		{
			// Uses unscaled frame time instead of timeStep, so game speed has no effect; returns
			// true once the time drops below zero.
			this.mTimeLeft -= Time.unscaledDeltaTime;
			return this.mTimeLeft < 0f;
		}
		public string getText()
		{
			return this.mText;
		}
	}
}
