/*
 * Singleton that tracks the planet in play, both as an index into PlanetList and as a Planet
 * object. The index is set directly, after clamping, or found from a class letter, and it is saved
 * and loaded under planet-index. modifyCurrentPlanet swaps in a challenge-adjusted clone, and
 * onGameEnd destroys that clone.
 */
using System.Xml;
using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	public class PlanetManager : Singleton<PlanetManager>
	{
		public PlanetManager()
		{
		}
		
		public void setCurrentPlanetIndex(int currentPlanetIndex)
		{
			// Clamping moves out-of-range input to the nearest end: with four planets, 7 becomes 3
			// and -2 becomes 0.
			mCurrentPlanetIndex = Mathf.Clamp(currentPlanetIndex, 0, PlanetList.getCount() - 1);

			if(mCurrentPlanetIndex < PlanetList.getCount())
			{
				mCurrentPlanet = PlanetList.get()[mCurrentPlanetIndex];
			}
			else
			{
				Debug.LogError("Invalid planet: " + mCurrentPlanetIndex);
			}
		}

		public int getIndexFromClass(string planetClass)
		{
			List<Planet> planets = PlanetList.get();
			for(int planetIndex = 0; planetIndex < planets.Count; ++planetIndex)
			{
				// planetClass must be non-empty because only its uppercased first character is
				// compared, so "m" and "Moon" both return 2 in the D, F, M, S order.
				if(planets[planetIndex].getLetter() == planetClass.ToUpper()[0])
				{
					return planetIndex;
				}
			}
			
			Debug.LogError("Could not found planet class: " + planetClass);
			// A class that matches no planet logs an error and falls back to index 0.
			return 0;
		}
		
		public int getCurrentPlanetIndex()
		{
			return mCurrentPlanetIndex;
		}

		public static Planet getCurrentPlanet()
		{
			return Singleton<PlanetManager>.getInstance().mCurrentPlanet;
		}

		public void serialize(XmlNode rootNode, string name)
		{
			XmlNode node = Serialization.createNode(rootNode, name, null);
			Serialization.serializeInt(node, "planet-index", mCurrentPlanetIndex);
		}

		public void deserialize(XmlNode node)
		{
			// Only the index is restored here, and mCurrentPlanet is unchanged until
			// setCurrentPlanetIndex or modifyCurrentPlanet is called.
			mCurrentPlanetIndex = Serialization.deserializeInt(node["planet-index"]);
		}

		public void modifyCurrentPlanet(Challenge challenge)
		{
			// Uses mCurrentPlanetIndex without clamping and works on the result of clone() rather
			// than the list entry, keeping it in mClonePlanet so that onGameEnd can destroy it.
			mCurrentPlanet = PlanetList.get()[mCurrentPlanetIndex].clone();
			mCurrentPlanet.applyCustomParameters(challenge);
			mClonePlanet = mCurrentPlanet;
		}

		public void onGameEnd()
		{
			if(mClonePlanet != null)
			{
				mClonePlanet.destroy();
				mClonePlanet = null;
			}
		}
		
		private Planet mClonePlanet;
		private Planet mCurrentPlanet;
		private int mCurrentPlanetIndex;
	}
}
