/*
 * Holds the player's persistent progress and settings as a singleton: per-planet milestone sets,
 * completed challenge and achievement ids, tutorial flags, and display, audio and language
 * settings. load reads settings and then progress from two separate XML files, reporting an error
 * message when the XML cannot be parsed and keeping whatever values were set before the failure.
 * save writes each file to a temporary path and moves it over the real file only after the write
 * finishes, so a failed write leaves the previous file in place. The milestone array is created
 * only by load, so load must run before any milestone accessor or save.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class Profile : Singleton<Profile>
	{
		private static readonly string ProfilePath = Util.getFilesFolder() + "/Profile/profile.sav";
		private static readonly string SettingsPath = Util.getFilesFolder() + "/Settings/settings.sav";

		/// <summary>
		/// One set per entry of the planet list, indexed by the planet's position in that list.
		/// </summary>
		private HashSet<Milestone>[] mPlanetMilestones;			///< List of completed milestones for each planet.
		/// <summary>
		/// Null until a loaded profile has a challenges node or addChallenge is called; readers
		/// treat null as empty.
		/// </summary>
		private HashSet<string> mCompletedChallenges;				///< Set of all challenges that have been completed.
		/// <summary>
		/// Null until loaded or added to, and reset to null by clearAchievements; readers treat
		/// null as empty.
		/// </summary>
		private HashSet<string> mCompletedAchievements;				///< Set of all Steam achievements that have been completed.
		private string mLanguage = "en";
		private int mQualitySetting = 1;
		private int mAaSetting;
		/// <summary>
		/// Volumes are integer steps; the normalized getters multiply by 0.1, so the default 8
		/// becomes 0.8.
		/// </summary>
		private int mMusicVolumeSetting = 8;
		private int mSfxVolumeSetting = 8;
		private int mResolutionWidth;
		private int mResolutionHeight;
		private bool mTutorialPlayed;
		private bool mTutorialCompleted;

		public Profile()
		{
		}

		public void load()
		{
			// Apply settings before general profile as this determines the language, post FX etc., that
			// might get overwritten by any dedicated profile settings.
			loadSettings();

			loadProfile();
		}

		private void loadProfile()
		{
			try
			{
				// Milestone sets are built for every planet before parsing, so a missing or broken
				// file still leaves usable empty sets.
				// Initialize milestones.
				int planetTypeCount = TypeList<Planet, PlanetList>.get().Count;
				mPlanetMilestones = new HashSet<Milestone>[planetTypeCount];
				for (int i = 0; i < mPlanetMilestones.Length; ++i)
				{
					mPlanetMilestones[i] = new HashSet<Milestone>();
				}

				// A null node leaves all progress at its defaults apart from the fresh empty
				// milestone sets.
				XmlNode profileNode = Serialization.beginLoad(ProfilePath);

				if (profileNode != null)
				{
					// Completion.
					XmlNode completionNode = profileNode["completion"];
					if (completionNode != null)
					{
						mTutorialPlayed = Serialization.deserializeBool(completionNode["tutorial-played"]);
						mTutorialCompleted = Serialization.deserializeBool(completionNode["tutorial-completed"]);
					}

					// Challenges.
					XmlNode challengesNode = profileNode["challenges"];
					if (challengesNode != null)
					{
						// A new set replaces any earlier one, so loading twice does not merge
						// challenges.
						mCompletedChallenges = new HashSet<string>();
						// Every child is read as a challenge id whatever its element name.
						foreach (XmlNode node in challengesNode.ChildNodes)
						{
							mCompletedChallenges.Add(Serialization.deserializeString(node));
						}
					}

					// Steam achievements.
					XmlNode achievementsNode = profileNode["achievements"];
					if (achievementsNode != null)
					{
						mCompletedAchievements = new HashSet<string>();
						foreach (XmlNode node in achievementsNode.ChildNodes)
						{
							mCompletedAchievements.Add(Serialization.deserializeString(node));
						}
					}

					// Planets.
					XmlNode planetsNode = profileNode["planets"];
					int planetIndex = 0;
					// Planets are matched by position, not by the type name written for each
					// planet in saveProfile, so file order must follow the planet list; entries
					// past the list length are skipped by the bounds check below.
					foreach (XmlNode node in planetsNode.ChildNodes)
					{
						// Milestones.
						XmlNode milestonesNode = node["milestones"];
						foreach (XmlNode milestoneNode in milestonesNode.ChildNodes)
						{
							string milestoneName = Serialization.deserializeString(milestoneNode);

							// Names matching no known milestone are ignored.
							Milestone milestone = TypeList<Milestone, MilestoneList>.find(milestoneName);
							if (milestone != null && planetIndex < mPlanetMilestones.Length)
							{
								mPlanetMilestones[planetIndex].Add(milestone);
							}
						}
						++planetIndex;
					}

					// Key bindings.
					KeyBindingManager.getInstance().deserialize(profileNode["key-bindings"]);
				}

				Serialization.endLoad();

				// Could not load file. Just continue with the default profile.
			}
			catch (XmlException)
			{
				// Values read before the failure stay in place; the rest keep their defaults.
				ErrorManager.setErrorMessage(StringList.get("error_could_not_load_file", ProfilePath));
			}
		}

		private void loadSettings()
		{
			// Initialize with native screen size as fallback.
			Resolution nativeResolution = Screen.currentResolution;
			// The current screen size is the fallback, so a settings file without resolution nodes
			// still yields a usable size.
			mResolutionWidth = nativeResolution.width;
			mResolutionHeight = nativeResolution.height;

			try
			{
				XmlNode profileNode = Serialization.beginLoad(SettingsPath);
				if (profileNode != null)
				{
					// Settings.
					XmlNode settingsNode = profileNode["settings"];
					if (settingsNode != null)
					{
						XmlNode languageNode = settingsNode["language"];
						if (languageNode != null)
						{
							mLanguage = Serialization.deserializeString(languageNode);
							// An unknown language code falls back to "en".
							if (!StringList.getAllLanguageCodes().Contains(mLanguage))
							{
								mLanguage = "en";
							}
						}

						// Resolution sizes. Don't deduce that previous settings don't exist just because these one's are missing.
						if (settingsNode["resolution-width"] != null)
						{
							// The height is read whenever the width node exists, so the two are
							// expected together.
							mResolutionWidth = Serialization.deserializeInt(settingsNode["resolution-width"]);
							mResolutionHeight = Serialization.deserializeInt(settingsNode["resolution-height"]);
						}

						mQualitySetting = Serialization.deserializeInt(settingsNode["quality"]);
						mAaSetting = Serialization.deserializeInt(settingsNode["aa"]);

						// Don't deduce that previous settings don't exist just because these one's are missing.
						if (settingsNode["music-volume"] != null)
						{
							mMusicVolumeSetting = Serialization.deserializeInt(settingsNode["music-volume"]);
							mSfxVolumeSetting = Serialization.deserializeInt(settingsNode["sfx-volume"]);
						}
					}
				}
				else
				{
					// With no settings file, the language comes from the system language instead.
					mLanguage = StringList.getLanguageCode(Application.systemLanguage);
					Debug.Log("Language detected: " + mLanguage);
				}

				Serialization.endLoad();
			}
			catch (XmlException)
			{
				ErrorManager.setErrorMessage(StringList.get("error_could_not_load_file", SettingsPath));
			}
		}

		public void save()
		{
			saveProfile();
			saveSettings();
		}

		private void saveProfile()
		{
			// The real file is replaced only after the whole document has been written to this
			// temporary path.
			string tempPath = Util.getTempSavePath(ProfilePath);

			try
			{
				XmlNode profileNode = Serialization.beginSave(tempPath, "profile");

				// Completion.
				XmlNode completionNode = Serialization.createNode(profileNode, "completion", null);
				Serialization.serializeBool(completionNode, "tutorial-played", mTutorialPlayed);
				Serialization.serializeBool(completionNode, "tutorial-completed", mTutorialCompleted);

				// Challenges.
				XmlNode challengesNode = Serialization.createNode(profileNode, "challenges", null);
				if (mCompletedChallenges != null)
				{
					foreach (string challenge in mCompletedChallenges)
					{
						Serialization.serializeString(challengesNode, "challenge", challenge);
					}
				}

				// Steam achievements.
				XmlNode achievementsNode = Serialization.createNode(profileNode, "achievements", null);
				if (mCompletedAchievements != null)
				{
					foreach (string achievement in mCompletedAchievements)
					{
						Serialization.serializeString(achievementsNode, "achievements", achievement);
					}
				}

				// Planets.
				XmlNode planetsNode = Serialization.createNode(profileNode, "planets", null);
				for (int i = 0; i < mPlanetMilestones.Length; ++i)
				{
					// Each planet node carries the type name of the planet at the same index.
					XmlNode node = Serialization.createNode(planetsNode, "planet", TypeList<Planet, PlanetList>.get()[i].GetType().Name);

					// Milestones.
					XmlNode milestonesNode = Serialization.createNode(node, "milestones", null);
					foreach (Milestone milestone in mPlanetMilestones[i])
					{
						// Milestones are written by type name, which loadProfile looks up again
						// through the milestone list.
						Serialization.serializeString(milestonesNode, "milestone", milestone.GetType().Name);
					}
				}

				// Key bindings.
				KeyBindingManager.getInstance().serialize(profileNode, "key-bindings");
				Serialization.endSave();

				// If all went well, delete any previous file and move file.
				File.Delete(ProfilePath);
				File.Move(tempPath, ProfilePath);
			}
			catch (Exception e)
			{
				// Other exception types end the save with no message; for file and access errors
				// the temporary file is deleted and a toast is shown.
				if (e is IOException || e is UnauthorizedAccessException)
				{
					// Save failed for some reason. Try to delete temp file, if possible, so we don't leave any incomplete details.
					File.Delete(tempPath);
					ErrorManager.setToastMessage(StringList.get("error_could_not_save_file", e.Message), 10f);
				}
			}
		}

		private void saveSettings()
		{
			string tempPath = Util.getTempSavePath(SettingsPath);

			try
			{
				// Settings use a root element also named profile but live in their own file, apart
				// from progress.
				XmlNode profileNode = Serialization.beginSave(tempPath, "profile");

				// Settings.
				XmlNode settingsNode = Serialization.createNode(profileNode, "settings", null);
				Serialization.serializeString(settingsNode, "language", mLanguage);

				Serialization.serializeInt(settingsNode, "resolution-width", mResolutionWidth);
				Serialization.serializeInt(settingsNode, "resolution-height", mResolutionHeight);

				Serialization.serializeInt(settingsNode, "quality", mQualitySetting);
				Serialization.serializeInt(settingsNode, "aa", mAaSetting);
				Serialization.serializeInt(settingsNode, "music-volume", mMusicVolumeSetting);
				Serialization.serializeInt(settingsNode, "sfx-volume", mSfxVolumeSetting);

				Serialization.endSave();

				// If all went well, delete any previous file and move file.
				File.Delete(SettingsPath);
				File.Move(tempPath, SettingsPath);
			}
			catch (Exception e)
			{
				if (e is IOException || e is UnauthorizedAccessException)
				{
					// Save failed for some reason. Try to delete temp file, if possible, so we don't leave any incomplete details.
					File.Delete(tempPath);

					ErrorManager.setToastMessage(StringList.get("error_could_not_save_file", e.Message), 10f);
				}
			}
		}

		/// <summary>
		/// Needs load to have run and an index inside the planet list; adding a milestone twice has
		/// no effect.
		/// </summary>
		public void addPlanetMilestone(int planetIndex, Milestone milestone)
		{
			mPlanetMilestones[planetIndex].Add(milestone);
		}

		public void addChallenge(string challengeId)
		{
			if (mCompletedChallenges == null)
			{
				mCompletedChallenges = new HashSet<string>();
			}

			mCompletedChallenges.Add(challengeId);
		}

		public void addAchievement(string achievementId)
		{
			if (mCompletedAchievements == null)
			{
				mCompletedAchievements = new HashSet<string>();
			}

			mCompletedAchievements.Add(achievementId);
		}

		/// <summary>
		/// Setting null makes isAchievementCompleted return false for every id and makes the next
		/// save write an empty achievements node.
		/// </summary>
		public void clearAchievements()
		{
			mCompletedAchievements = null;
		}

		public bool isMilestoneCompleted(int planetIndex, Milestone milestone)
		{
			return mPlanetMilestones[planetIndex].Contains(milestone);
		}

		public bool isChallengeCompleted(string challenge)
		{
			if (mCompletedChallenges != null)
			{
				return mCompletedChallenges.Contains(challenge);
			}

			return false;
		}

		public bool isAchievementCompleted(string achievementId)
		{
			if (mCompletedAchievements != null)
			{
				return mCompletedAchievements.Contains(achievementId);
			}

			return false;
		}

		public int getMilestoneCount(int planetIndex)
		{
			return mPlanetMilestones[planetIndex].Count;
		}

		/// <summary>
		/// Sums over the planet list's current count, which must not exceed the array size fixed at
		/// load.
		/// </summary>
		public int getTotalMilestoneCount()
		{
			int r_total = 0;
			int planetCount = TypeList<Planet, PlanetList>.get().Count;

			for (int i = 0; i < planetCount; ++i)
			{
				r_total += mPlanetMilestones[i].Count;
			}

			return r_total;
		}

		public void setQualitySetting(int qualitySetting)
		{
			mQualitySetting = qualitySetting;
		}

		public void setAaSetting(int aaSetting)
		{
			mAaSetting = aaSetting;
		}

		public void setMusicVolumeSetting(int musicVolume)
		{
			mMusicVolumeSetting = musicVolume;
		}

		public void setSfxVolumeSetting(int sfxVolumeSetting)
		{
			mSfxVolumeSetting = sfxVolumeSetting;
		}

		public int getQualitySetting()
		{
			return mQualitySetting;
		}

		public int getAaSetting()
		{
			return mAaSetting;
		}

		public int getMusicVolumeSetting()
		{
			return mMusicVolumeSetting;
		}

		/// <summary>
		/// E.g. setting 8 gives 0.8 and setting 10 gives 1.0.
		/// </summary>
		public float getMusicVolumeNormalized()
		{
			return mMusicVolumeSetting * 0.1f;
		}

		public int getSfxVolumeSetting()
		{
			return mSfxVolumeSetting;
		}

		public float getSfxVolumeNormalized()
		{
			return mSfxVolumeSetting * 0.1f;
		}

		public string getLanguage()
		{
			return mLanguage;
		}

		public void setLanguage(string language)
		{
			mLanguage = language;
		}

		public void setTutorialPlayed()
		{
			mTutorialPlayed = true;
		}

		public bool isTutorialPlayed()
		{
			return mTutorialPlayed;
		}

		public void setTutorialCompleted()
		{
			mTutorialCompleted = true;
		}

		public bool isTutorialCompleted()
		{
			return mTutorialCompleted;
		}

		public int getResolutionWidth()
		{
			return mResolutionWidth;
		}

		public int getResolutionHeight()
		{
			return mResolutionHeight;
		}

		public void setResolutionWidth(int width)
		{
			mResolutionWidth = width;
		}

		public void setResolutionHeight(int height)
		{
			mResolutionHeight = height;
		}

		public int getTotalChallengeCount()
		{
			return mCompletedChallenges != null ? mCompletedChallenges.Count : 0;
		}
	}
}
