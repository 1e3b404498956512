using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// GUI alert renderer.
	/// Alerts are translucent colored overlays flashing in cycles to signal dangerous situations for
	/// the colony and colonists.
	///
	/// This class renders alert overlays, and advances the curret alert tick.
	/// </summary>
	public class GuiAlertRenderer
	{
		public GuiAlertRenderer()
		{
		}

		/// <summary>
		/// Renders an alert overlay for a given state, or no overlay at all if there is no alert.
		/// </summary>
		/// <param name="alertState">The state of the alert to render</param>
		public void render(AlertState alertState)
		{
			if(alertState != AlertState.NoAlert)
			{
				// This equals (1 - cos t) / 2. It is transparent at t = 0 and fully opaque at t =
				// π, so each alert fades in from nothing.
				float percentage = (Mathf.Sin(mTime - Mathf.PI * 0.5f) + 1.0f) * 0.5f;
				Texture2D alertTexture = (alertState == AlertState.YellowAlert ? ResourceList.getInstance().OverlayYellowAlert : ResourceList.getInstance().OverlayRedAlert);
				GUI.color = new Color(1.0f, 1.0f, 1.0f, percentage);
				GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), alertTexture);
				GUI.color = Color.white;
			}
		}

		/// <summary>
		/// Increments internal time for the current alert state, which is used to fade the
		/// overlay colors during a cycle. The time is reset when there is no alert.
		/// </summary>
		/// <param name="alertState">The state of the alert to update</param>
		/// <param name="timeStep">Elapsed time since the last update</param>
		public void update(AlertState alertState, float timeStep)
		{
			if(alertState == AlertState.NoAlert)
			{
				mTime = 0.0f;
			}
			else
			{
				// The phase advances 3 radians per second, so one pulse lasts 2π/3, about 2.1
				// seconds. The modulo keeps it within one cycle.
				mTime = (mTime + timeStep * 3.0f) % (Mathf.PI * 2.0f);
			}
		}

		private float mTime;
	}
}
