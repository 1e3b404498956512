/*
 * Shows a warning sign on a game object as a sprite tinted by severity. The texture is the one
 * passed in or, if none, the one SignManager holds for the sign type. Callers can change the
 * severity (which recolors the sprite), show or hide the sprite, destroy it, and rank two signs.
 */
using UnityEngine;

namespace Planetbase
{
	
	public class Sign
	{
		public enum Severity
		{
			Low,
			High,
			Critical
		}

		/// <summary>
		/// Indexed by (int)Severity, so the order must stay Low, High, Critical.
		/// </summary>
		public readonly static Color[] SeverityColors =
		{
			new Color32(255, 195, 0, 255),
			new Color32(255, 127, 0, 255),
			new Color32(235, 27, 36, 255),
		};
		
		private GameObject mSprite;
		private Severity mSeverity;
		private SignType mSignType;
		
		public Sign(Selectable parentSelectable, GameObject parentObject, SignType signId, Severity severity, Texture2D texture = null)
		{
			Texture2D signTexture = texture;
			if (signTexture == null)
			{
				signTexture = Singleton<SignManager>.getInstance().getTexture(signId);
			}

			mSignType = signId;
			mSeverity = severity;

			// Without a parent selectable, the sprite gets size 1 and no vertical offset.
			float yOffset = parentSelectable != null ? parentSelectable.getSignYOffset() : 0.0f;
			float signSize = parentSelectable != null ? parentSelectable.getSignSize() : 1.0f;
			mSprite = SpriteManager.add(signTexture, signSize, yOffset, SeverityColors[(int)severity], parentObject);
		}

		public Severity getSeverity()
		{
			return mSeverity;
		}

		public GameObject getSprite()
		{
			return mSprite;
		}

		public void setSeverity(Severity severity)
		{
			// After destroy, the severity is no longer updated.
			if (mSprite != null && severity != mSeverity)
			{
				mSeverity = severity;
				mSprite.setColor(SeverityColors[(int)severity]);
			}
		}

		public void destroy()
		{
			if (mSprite != null)
			{
				SpriteManager.remove(mSprite);
				// Clearing the field makes destroy safe to call twice and turns later setSeverity
				// and setActive calls into no-ops.
				mSprite = null;
			}
		}

		public void setActive(bool active)
		{
			if (mSprite != null && active != mSprite.activeSelf)
			{
				mSprite.SetActive(active);
			}
		}

		public SignType getSignType()
		{
			return mSignType;
		}

		public bool isMoreImportantThan(Sign sign)
		{
			// Higher severity wins; for equal severity, the greater SignType value ranks first.
			return mSeverity > sign.mSeverity || (mSeverity == sign.getSeverity() && mSignType > sign.mSignType);
		}
	}
	
}
