/*
 * Represents one save file found on disk, for listing, describing and loading saves. The
 * constructor records the path and file date and marks the save valid only when
 * Serialization.getVersionNumber reports a version from 8 to 11. Metadata (base name, planet
 * index, challenge id) and the screenshot are read from the file through Serialization only when a
 * getter first needs them, and are then cached behind flags; a failed metadata read permanently
 * marks the save invalid. Static helpers choose file names for new saves, quick saves and
 * autosaves, and loadAll scans the save folder newest-first, an order that getMostRecentSave
 * depends on.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Planetbase
{
	public class SaveData
	{
		/// <summary>
		/// Computed once, when the class is first used.
		/// </summary>
		public static readonly string FolderName = Util.getFilesFolder() + "/Saves";

		//######################## PRIVATE ########################
		private string mName;
		private string mBaseName;
		private string mChallengeId;
		private int mPlanetIndex;
		private string mPath;
		private DateTime mDate;
		private Texture2D mScreenshot;
		/// <summary>
		/// Set from the version check in the constructor and can later only be cleared by a failed
		/// metadata read; nothing sets it back to true.
		/// </summary>
		private bool mValid;
		/// <summary>
		/// These flags are set before the read is attempted, so a failed read is never retried.
		/// </summary>
		private bool mMetadataLoaded;
		private bool mScreenshotLoaded;

		//######################## PUBLIC ########################
		public SaveData(string path, DateTime date)
		{
			mName = System.IO.Path.GetFileName(path);
			mPath = path;
			mDate = date;
			int version = Serialization.getVersionNumber(path);
			// An unreadable file gives -1 and is therefore invalid. Serialization.beginSave writes
			// version 11, which is the top of this range.
			mValid = version >= 8 && version <= 11;
		}

		public static string getSavePath()
		{
			string path = FolderName + "/save1.sav";
			int count = 1;

			// Takes the first unused number: if save1.sav and save2.sav exist, the result is
			// save3.sav.
			while (File.Exists(path))
			{
				++count;
				path = FolderName + "/save" + count + ".sav";
			}

			return path;
		}

		public static string getQuicksavePath()
		{
			return getPrestsavePath("quick");
		}

		public static string getAutosavePath()
		{
			return getPrestsavePath("auto");
		}

		/// <summary>
		/// Uses up to three slots per prefix, such as quick1 to quick3. It returns the first slot
		/// whose file is missing; when all three exist, it reuses the one written longest ago.
		/// </summary>
		public static string getPrestsavePath(string prefix)
		{
			// Find first free 'preset' save
			string path = getPresetsavePath(prefix, 1);
			if (!File.Exists(path))
			{
				return path;
			}

			int oldIndex = 1;
			DateTime oldTime = File.GetLastWriteTime(path);

			for (int index = 2; index <= 3; ++index)
			{
				path = getPresetsavePath(prefix, index);

				// If pre-set has not been used, use it
				if (!File.Exists(path))
				{
					return path;
				}

				// Otherwise find the oldest modified file
				DateTime time = File.GetLastWriteTime(path);
				// Strict comparison, so on equal times the lower slot index is kept.
				if (time < oldTime)
				{
					oldTime = time;
					oldIndex = index;
				}
			}

			// For example, if quick1, quick2 and quick3 were last written at 10:00, 9:00 and
			// 11:00, quick2 is overwritten.
			return getPresetsavePath(prefix, oldIndex);
		}

		private static string getPresetsavePath(string prefix, int index)
		{
			return FolderName + "/" + prefix + index + ".sav";
		}

		public string getName()
		{
			return mName;
		}

		public string getPath()
		{
			return mPath;
		}

		public string getDescription()
		{
			// Lazy-load metadata and check validity
			if (!mMetadataLoaded)
			{
				mMetadataLoaded = true;
				// The out arguments write directly into the fields, so after a failure they keep
				// whatever getMetadata had assigned before it failed, starting from its "Unknown"
				// default.
				if (!Serialization.getMetadata(mPath, out mBaseName, out mPlanetIndex, out mChallengeId))
				{
					mValid = false;
				}
			}

			// Combines the base name, the file name with every ".sav" removed, and the file's
			// write date; reading the base name here triggers the lazy metadata load.
			string description = mBaseName + " - " + mName.Replace(".sav", string.Empty) + " - " + mDate.ToString("dd MMM H:mm");
			if (!mValid)
			{
				description += " (invalid)";
			}

			return description;
		}

		public DateTime getDate()
		{
			return mDate;
		}

		public Texture2D getScreenshot()
		{
			// Lazy-load screenshot
			if (!mScreenshotLoaded)
			{
				mScreenshotLoaded = true;
				// A failed load leaves null, and that null stays cached.
				Serialization.getScreenshot(mPath, out mScreenshot);
			}
			
			return mScreenshot;
		}

		public string getBaseName()
		{
			// Make sure metadata is loaded first
			if (!mMetadataLoaded)
			{
				mMetadataLoaded = true;
				// The same lazy block appears in every metadata getter, so whichever one is called
				// first performs the single read.
				if (!Serialization.getMetadata(mPath, out mBaseName, out mPlanetIndex, out mChallengeId))
				{
					mValid = false;
				}
			}
			
			return mBaseName;
		}

		public int getPlanetIndex()
		{
			// Make sure metadata is loaded first
			if (!mMetadataLoaded)
			{
				mMetadataLoaded = true;
				if (!Serialization.getMetadata(mPath, out mBaseName, out mPlanetIndex, out mChallengeId))
				{
					mValid = false;
				}
			}
			
			return mPlanetIndex;
		}

		public string getChallengeId()
		{
			// Make sure metadata is loaded first
			if (!mMetadataLoaded)
			{
				mMetadataLoaded = true;
				if (!Serialization.getMetadata(mPath, out mBaseName, out mPlanetIndex, out mChallengeId))
				{
					mValid = false;
				}
			}
			
			return mChallengeId;
		}

		public Challenge createChallenge()
		{
			string id = getChallengeId();
			// The id is null when the save has no challenge-id node or the metadata read failed,
			// so normal games get no Challenge object.
			if (id != null)
			{
				Challenge challenge = new Challenge();
				challenge.loadById(id);
				return challenge;
			}

			return null;
		}

		public void delete()
		{
			try
			{
				// A failure is only logged; callers are not told whether the file was removed.
				File.Delete(mPath);
			}
			catch (Exception ex)
			{
				Debug.LogWarning("Could not dele file: " + mPath + ": " + ex);
			}
		}

		public bool isValid()
		{
			return mValid;
		}
		
		public static void saveScreenshot(string path)
		{
			// The path is taken relative to the current working directory.
			Application.CaptureScreenshot(Directory.GetCurrentDirectory() + "/" + path);
		}

		public static SaveData getMostRecentSave()
		{
			// Find most recent save, it is assumed the load all list is sorted so that ones with most recent dates go first
			List<SaveData> saves = loadAll();
			if (saves.Count > 0)
			{
				int count = saves.Count;
				for (int index = 0; index < count; ++index)
				{
					// These objects are newly created by loadAll, so their metadata has not been
					// read yet and validity reflects only the version check.
					if (saves[index].mValid)
					{
						return saves[index];
					}
				}
			}

			return null;
		}

		public static bool anySaveGames()
		{
			return getMostRecentSave() != null;
		}

		public static List<SaveData> loadAll()
		{
			// Find all save files
			List<SaveData> saves = new List<SaveData>();
			if (Directory.Exists(FolderName))
			{
				string[] filePaths = Directory.GetFiles(FolderName);

				foreach (string path in filePaths)
				{
					// Matches any path containing ".sav", which covers the numbered, quick and
					// auto saves alike.
					if (path.Contains(".sav")) // Includes quick saves and autosaves
					{
						DateTime date = File.GetLastWriteTime(path);
						saves.Add(new SaveData(path, date));
					}
				}
			}

			// Finally return the list sorted by descending save date
			saves.Sort(new DescendedDateComparer());
			return saves;
		}
		
		//######################## INNER CLASSES ########################
		private class DescendedDateComparer : IComparer<SaveData>
		{
			public int Compare(SaveData x, SaveData y)
			{
				int comparison = Comparer<DateTime>.Default.Compare(x.getDate(), y.getDate());
				// Negating the ascending comparison puts newer dates first.
				return 0 - comparison; // Reversed
			}
		};
	}
}
