/*
 * Builds display names from three word lists loaded as text resources, shared through a lazily
 * created single instance. A name is an optional "Dr. " prefix, a first-name form picked at
 * random, and a last name that may combine parts of two hyphenated entries.
 */
using System;
using UnityEngine;

namespace Planetbase
{
	internal class NameGenerator
	{
		private static readonly char[] Separators = new char[] { '\n', '\r' };
		private string[] mMaleFirstNames;
		private string[] mFemaleFirstNames;
		private string[] mLastNames;
		private System.Random mRandom;
		
		public NameGenerator()
		{
			mMaleFirstNames = loadList( "male_names" );
			mFemaleFirstNames = loadList( "female_names" );
			mLastNames = loadList( "last_names" );
			mRandom = new System.Random();
		}
		
		private static NameGenerator mInstance = null;
		public static NameGenerator getInstance()
		{
			// The first call loads all three lists. After clear, the next call builds a fresh
			// instance and reloads them.
			if( mInstance == null )
			{
				mInstance = new NameGenerator();
			}
			return mInstance;
		}
		
		public void clear()
		{
			mInstance = null;
		}
		
		public string generate( Human.Gender gender, bool doctor )
		{
			string[] firstNames = ( gender == Human.Gender.Male ) ? mMaleFirstNames : mFemaleFirstNames;
			string name = string.Empty;
			if( doctor )
			{
				name += "Dr. ";
			}
			
			// Next(0, 8) yields 0 to 7: 0 gives a full first name plus one initial, 1 gives two
			// initials with no space between them, and 2 to 7 (6 in 8) give a full first name
			// only.
			int random = mRandom.Next( 0, 8 );
			if( random == 0 )
			{
				name += firstNames[mRandom.Next( 0, firstNames.Length )] + " ";
				// Indexing [0] relies on loadList dropping the empty entries that blank lines
				// between separators would give.
				name += firstNames[mRandom.Next( 0, firstNames.Length )][0] + ". ";
			}
			else if( random == 1 )
			{
				name += firstNames[mRandom.Next( 0, firstNames.Length )][0] + ".";
				name += firstNames[mRandom.Next( 0, firstNames.Length )][0] + ". ";
			}
			else
			{
				name += firstNames[mRandom.Next( 0, firstNames.Length )] + " ";
			}
			
			name += getRandomLastName();
			
			return name;
		}
		
		string getRandomLastName()
		{
			int random = mRandom.Next( 0, 4 );  // Gives 75% probability to a compound last name

			string lastName = mLastNames[mRandom.Next( 0, mLastNames.Length )];
			string[] tokens = lastName.Split( new char[] { '-' } );
			// Only hyphenated entries can combine. They join the first part of this entry with the
			// last part of another hyphenated entry, without a hyphen. The loop always ends,
			// because the entry just drawn proves the list holds at least one hyphenated name.
			if( tokens.Length > 1 && random != 0 )
			{
				string[] otherTokens = null;
				while( otherTokens == null || otherTokens.Length <= 1 )
				{
					otherTokens = mLastNames[mRandom.Next( 0, mLastNames.Length )].Split( new char[] { '-' } );
				}
				
				return tokens[0] + otherTokens[otherTokens.Length - 1];
			}
			
			// A name that is not combined keeps all its parts, with the hyphens removed.
			return lastName.Replace( "-", string.Empty );
		}
		
		string[] loadList( string name )
		{
			TextAsset textAsset = (TextAsset)Resources.Load( "Text/" + name );
			// Splitting on both '\n' and '\r' and dropping empty entries handles CRLF line
			// endings and trailing newlines.
			string[] list = textAsset.text.Split( Separators, StringSplitOptions.RemoveEmptyEntries );
			
			return list;
		}
	}
}
