/*
 * Describes one character animation by its type, a playback speed and up to two props, with
 * CharacterProp.Count marking an absent prop.
 */
using System;
using System.Runtime.InteropServices;
using UnityEngine;
namespace Planetbase
{
	public class CharacterAnimation
	{
		public enum PlayMode
		{
			Immediate,
			CrossFade
		}
		private CharacterAnimationType mAnimationType;
		private CharacterProp[] mProps;
		private float mSpeed = 1f;
		public CharacterAnimation(CharacterAnimationType animationType, float speed = 1f)
		{
			init(animationType, speed);
		}
		/// <summary>
		/// Speed is not set here, so it keeps the field default of 1.
		/// </summary>
		public CharacterAnimation(CharacterAnimationType animationType, CharacterProp prop1, [Optional, DefaultParameterValue(CharacterProp.Count)] CharacterProp prop2)
		{
			mAnimationType = animationType;
			// A prop2 other than Count stores both props; otherwise only a real prop1 is stored,
			// and with neither, mProps stays null for getProps.
			if (prop2 != CharacterProp.Count)
			{
				mProps = new CharacterProp[2];
				mProps[0] = prop1;
				mProps[1] = prop2;
			}
			else
			{
				if (prop1 != CharacterProp.Count)
				{
					mProps = new CharacterProp[1];
					mProps[0] = prop1;
				}
			}
		}
		public CharacterProp[] getProps()
		{
			return mProps;
		}
		private void init(CharacterAnimationType animationType, float speed = 1f)
		{
			mAnimationType = animationType;
			mSpeed = speed;
		}
		public float getSpeed()
		{
			return mSpeed;
		}
		public void setSpeed(float speed)
		{
			mSpeed = speed;
		}
		public CharacterAnimationType getAnimationType()
		{
			return mAnimationType;
		}
	}
}
