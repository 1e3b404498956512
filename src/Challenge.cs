/*
 * Loads a challenge scenario from an XML text asset or disk file and exposes its settings,
 * modifiers and objectives to the game. loadById looks in the resources folder, then the extra
 * challenges folder, then each workshop folder, and passes the first path that exists to
 * loadByPath. loadByPath loads the localized strings first, then reads the root element's
 * attributes and each optional child section into fields. Bad values raise ChallengeException, and
 * loadByPath turns it, or an XmlException, into an error name and description instead of passing
 * it on. The apply and query methods later walk the stored lists, and most of them give a neutral
 * answer when a section was absent.
 */
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System;
using System.Reflection;
using System.Globalization;
using UnityEngine;

namespace Planetbase
{
	/// <summary>
	/// Raised for missing or invalid values in a challenge definition; the overloads build messages
	/// that list the accepted values, and setFailed copies that message into the error description.
	/// </summary>
	public class ChallengeException : Exception
	{
		public ChallengeException( string message ) :
			base( message )
		{
		}

		/// <summary>
		/// Used when the attribute name is known; the accepted names come from
		/// Util.getEnumValuesString for the given enum type.
		/// </summary>
		public ChallengeException( string valueName, string foundValue, Type enumType ) :
			base( "Invalid " + enumType.Name + " value '" + foundValue + "' for " + valueName + "\nAllowed values are: " + Util.getEnumValuesString( enumType ) )
		{
		}

		public ChallengeException( string foundValue, Type enumType ) :
			base( "Invalid " + enumType.Name + " value '" + foundValue + "'\nAllowed values are: " + Util.getEnumValuesString( enumType ) )
		{
		}

		/// <summary>
		/// For types looked up through a TypeList rather than an enum, so the caller supplies the
		/// allowed-values string itself.
		/// </summary>
		public ChallengeException( string typeName, string foundValue, string allowedValues ) :
			base( "Invalid " + typeName + " value '" + foundValue + "'\nAllowed values are: " + allowedValues )
		{
		}
	}

	/// <summary>
	/// Describes a scenario that the player must complete, and is loaded from an XML file.
	/// </summary>
	public class Challenge : System.IComparable< Challenge >
	{
		/// <summary>
		/// Resources path prefix that loadById combines with "/challenge_" and the id.
		/// </summary>
		public static string ChallengesResourceFolder = "Challenges";
		/// <summary>
		/// Ids in this array mark a challenge as official, and CompareTo sorts official challenges
		/// ahead of the rest.
		/// </summary>
		public static string[] ChallengeList = new string[] { "mining_station_alpha", "starport_atlantis", "frozen_cage", "dark_moon" };

		/// <summary>
		/// Second location searched by loadById, computed once when the type is initialized.
		/// </summary>
		public static string ExtraChallengesFolder = Util.getFilesFolder() + "/Challenges";

		public Challenge()
		{
		}

		/// <summary>
		/// Expects a path without the .xml extension, because getText appends it when reading from
		/// disk. Errors are absorbed: fields assigned before the failure keep their values, and
		/// setFailed marks the challenge as broken.
		/// </summary>
		public void loadByPath( string path )
		{
			mPath = path;

			try
			{
				// Removes every "challenge_" occurrence from the file name, so
				// ".../challenge_dark_moon" gives the id "dark_moon".
				mId = Path.GetFileName( path ).Replace( "challenge_", string.Empty );
				string text = getText( path );

				XmlDocument document = new XmlDocument();
				document.LoadXml( text );

				XmlElement challengeNode = document[ "challenge" ];
				if( challengeNode == null )
				{
					UnityEngine.Debug.LogError( "Error loading: " + path + "\nChallenge has no root node" );
					// Thrown inside the try block, so the catch below turns it into a failed
					// challenge rather than a crash.
					throw new ChallengeException( "Challenge has no root node" );
				}

				// NOTE: Need to load the localization text to get the correct strings below!
				StringList.loadChallengeStrings( Path.GetDirectoryName( path ), Singleton<Profile>.getInstance().getLanguage() );

				// The XML difficulty is 1-based and indexes the first four planets' difficulty
				// strings; a missing attribute reads as 0 and clamps to index 0, and a value of 7
				// clamps to index 3.
				int difficulty = Mathf.Clamp( getIntAttribute( challengeNode, "difficulty" ) - 1, 0, 3 );
				mDifficultyDescription = TypeList< Planet, PlanetList >.get()[ difficulty ].getDifficultyString();
				mGroupId = getAttribute( challengeNode, "group_id" );
				mOrder = getIntAttribute( challengeNode, "order" );
				mRequiredChallengeId = getAttribute( challengeNode, "requires" );

				// checkId only logs an error and never stops the load; missing group_id or
				// requires attributes give empty strings, which pass the check.
				checkId( mId );
				checkId( mGroupId );
				checkId( mRequiredChallengeId );

				// Keys are the id plus a suffix, for example "dark_moon_name", which is why the
				// strings had to be loaded above.
				mName = StringList.get( mId + "_name" ).Trim();
				mBaseName = StringList.get( mId + "_base_name" ).Trim();
				mDescription = StringList.get( mId + "_description" ).Trim();

				// The group's text is keyed by the group id itself; setFailed overwrites it if a
				// later step fails.
				mGroupDescription = StringList.get( mGroupId ).Trim();
				
				mObjectiveDescription = StringList.get( mId + "_objective" ).Trim();
				mDoneDescription = StringList.get( mId + "_done" ).Trim();

				// Starting location
				XmlElement startNode = challengeNode[ "starting_location" ];
				if( startNode != null )
				{
					// Without a starting_location element the planet index, coordinates and
					// savegame flag keep their defaults of 0 and false. Missing latitude or
					// longitude attributes also read as 0.
					mPlanetIndex = Singleton<PlanetManager>.getInstance().getIndexFromClass( getAttribute( startNode, "planet_class" ) );
					mLatitude = getIntAttribute( startNode, "latitude" );
					mLongitude = getIntAttribute( startNode, "longitude" );
					mStartingSavegame = getBoolAttribute( startNode, "savegame" );
				}

				// Starting specializations
				XmlNode startingSpecializationsNode = challengeNode[ "starting_specializations" ];
				if( startingSpecializationsNode != null )
				{
					// Only element children are read, so whitespace and comment nodes are skipped.
					// An unknown type aborts the whole load, while a missing amount counts as 0.
					mStartingSpecializations = new List< SpecializationCount >();
					foreach( XmlNode specializationNode in startingSpecializationsNode.ChildNodes )
					{
						XmlElement specializationElement = specializationNode as XmlElement;
						if( specializationElement != null )
						{
							string typeString = getAttribute( specializationElement, "type" );
							Specialization type = TypeList< Specialization, SpecializationList >.find( typeString );
							if( type == null )
								throw new ChallengeException( "Specialization", typeString, TypeList< Specialization, SpecializationList >.getAllowedValuesString() );

							mStartingSpecializations.Add( new SpecializationCount( type, getIntAttribute( specializationElement, "amount" ) ) );
						}
					}
				}

				// Starting resources
				XmlNode startingResourcesNode = challengeNode[ "starting_resources" ];
				if( startingResourcesNode != null )
				{
					// Each entry is passed to ResourceAmounts.add, so how repeated types combine
					// depends on that method.
					mStartingResources = new ResourceAmounts();
					foreach( XmlNode resourceNode in startingResourcesNode.ChildNodes )
					{
						XmlElement resourceElement = resourceNode as XmlElement;
						if( resourceElement != null )
						{
							string resourceString = getAttribute( resourceElement, "type" );
							ResourceType type = TypeList< ResourceType, ResourceTypeList >.find( resourceString );
							if( type == null )
								throw new ChallengeException( "Resource type", resourceString, TypeList< ResourceType, ResourceTypeList >.getAllowedValuesString() );

							mStartingResources.add( type, getIntAttribute( resourceElement, "amount" ) );
						}
					}
				}

				// Gameplay modifiers
				XmlNode gameplayModifiersNode = challengeNode[ "gameplay_modifiers" ];
				if( gameplayModifiersNode != null )
				{
					mGameplayModifiers = new List< GameplayModifier >();
					foreach( XmlNode modifierNode in gameplayModifiersNode.ChildNodes )
					{
						XmlElement element = modifierNode as XmlElement;
						if( element != null )
							mGameplayModifiers.Add( new GameplayModifier( getEnumAttribute< GameplayModifierType >( element, "type" ), getAttribute( element, "param" ) ) );
					}
				}

				// Terrain modifiers
				XmlNode terrainModifiersNode = challengeNode[ "terrain_modifiers" ];
				if( terrainModifiersNode != null )
				{
					mTerrainModifiers = new List< TerrainModifier >();
					foreach( XmlNode modifierNode in terrainModifiersNode.ChildNodes )
					{
						XmlElement element = modifierNode as XmlElement;
						if( element != null )
							mTerrainModifiers.Add( new TerrainModifier( getEnumAttribute< TerrainModifierType >( element, "type" ), getAttribute( element, "param" ), getVector4Attribute( element, "value" ) ) );
					}
				}

				// Environment modifiers
				XmlNode environmentModifiersNode = challengeNode[ "environment_modifiers" ];
				if( environmentModifiersNode != null )
				{
					mEnvironmentModifiers = new List< EnvironmentModifier >();
					// Enumerating an XmlNode walks its child nodes, the same as ChildNodes in the
					// other loops.
					foreach( XmlNode modifierNode in environmentModifiersNode )
					{
						XmlElement element = modifierNode as XmlElement;
						if( element != null )
							mEnvironmentModifiers.Add( new EnvironmentModifier( getEnumAttribute< EnvironmentModifierType >( element, "type" ), getVector4Attribute( element, "value" ) ) );
					}
				}

				// Objectives
				XmlNode objectivesNode = challengeNode[ "objectives" ];
				if( objectivesNode != null )
				{
					mObjectives = new List< ChallengeObjective >();
					foreach( XmlNode objectiveNode in objectivesNode.ChildNodes )
					{
						XmlElement element = objectiveNode as XmlElement;
						if( element != null )
							mObjectives.Add( new ChallengeObjective( getEnumAttribute< ChallengeObjectiveType >( element, "type" ), getAttribute( element, "param" ), getIntAttribute( element, "value" ) ) );
					}
				}

				// Computed last, so a challenge whose load fails partway is never marked official.
				mOfficial = Array.IndexOf( ChallengeList, mId ) != -1;
			}
			catch( XmlException xmlException )
			{
				// Only these two exception types are handled here; any other exception thrown
				// while loading reaches the caller.
				setFailed( xmlException, "XML parse error loading challenge" );
			}
			catch( ChallengeException exception )
			{
				setFailed( exception, "Could not load challenge" );
			}
		}

		/// <summary>
		/// Appends the marker to whatever name was loaded, which gives just " - ERROR" when the
		/// failure happened before the name lookup, because concatenating a null string adds
		/// nothing. The error text combines the description, the id and the exception message.
		/// </summary>
		private void setFailed( Exception e, string description )
		{
			mName = mName + " - ERROR";
			mGroupDescription = "Hover mouse over for more info";
			mErrorDescription = description + ": " + mId + "\n\n" + e.Message;
		}
		
		/// <summary>
		/// Sorts official challenges first, then by group id using culture-sensitive string
		/// comparison, then by ascending order. When this group id is null the group step is
		/// skipped, and a non-null group id sorts after a null one. For example, two official
		/// challenges in the same group with orders 2 and 1 compare as 1, so the order-1 challenge
		/// comes first.
		/// </summary>
		public int CompareTo( Challenge c )
		{
			if( mOfficial && !c.mOfficial )
				return -1;
			else if( !mOfficial && c.mOfficial )
				return 1;

			if( mGroupId != null && mGroupId.CompareTo( c.mGroupId ) < 0 )
				return -1;
			if( mGroupId != null && mGroupId.CompareTo( c.mGroupId ) > 0 )
				return 1;

			if( mOrder < c.mOrder )
				return -1;
			if( mOrder > c.mOrder )
				return 1;

			return 0;
		}

		/// <summary>
		/// Loads a challenge by id from the resources, the extra challenges folder or the workshop items
		/// </summary>
		public void loadById( string id )
		{
			// In the resources folder
			if( tryLoadChallenge( ChallengesResourceFolder + "/challenge_" + id ) )
				return;

			// In the extra challenges folder
			if( tryLoadChallenge( ExtraChallengesFolder + "/challenge_" + id ) )
				return;

			// In installed workshop folders
			List<string> workshopFolders = Singleton< ServerInterfaceManager >.getInstance().getWorkshopItems();
			// Folders are tried in list order and the first match wins; a null list skips this
			// step.
			if( workshopFolders != null )
			{
				for( int i = 0; i < workshopFolders.Count; ++i )
					if( tryLoadChallenge( workshopFolders[i] + "/challenge_" + id ) )
						return;
			}

			// Reached only when no location had the file or asset, so every field is left unset.
			ErrorManager.setErrorMessage( StringList.get( "error_challenge_not_found" ) + ": " + id );
		}

		/// <summary>
		/// The existence check accepts either a disk file at path plus ".xml" or a Resources asset
		/// at the bare path. A true result means loadByPath ran, not that it succeeded.
		/// </summary>
		private bool tryLoadChallenge( string path )
		{
			if( File.Exists( path + ".xml" ) || ( Resources.Load( path ) != null ) )
			{
				loadByPath( path );
				return true;
			}
			else
				return false;
		}

		/// <summary>
		/// A Resources asset at the path is preferred over a disk file. If neither exists the
		/// thrown ChallengeException is caught by loadByPath.
		/// </summary>
		private string getText( string path )
		{
			TextAsset textResource = ( TextAsset )Resources.Load( path );
			if( textResource != null )
				return textResource.text;

			if( File.Exists( path + ".xml" ) )
				return System.IO.File.ReadAllText( path + ".xml" );

			throw new ChallengeException( "Could not loat challenge at path: " + path );
		}

		/// <summary>
		/// Never returns null: a missing attribute gives an empty string, which later lookups and
		/// id checks receive as is.
		/// </summary>
		private string getAttribute( XmlElement node, string name )
		{
			XmlAttribute attribute = node.Attributes[ name ];
			if( attribute != null )
				return attribute.Value;
			else
				return string.Empty;
		}
		
		/// <summary>
		/// Accepts only exact, case-sensitive member names, checked with Enum.IsDefined; a missing
		/// attribute gives default(T), the enum's zero value.
		/// </summary>
		private T getEnumAttribute< T >( XmlElement node, string name )
		{
			Type type = typeof( T );
			XmlAttribute attribute = node.Attributes[ name ];

			if( attribute != null )
			{
				string stringValue = getAttribute( node, name );
				if( Enum.IsDefined( type, stringValue ) )
					return ( T )Enum.Parse( type, getAttribute( node, name ) );
				else
					throw new ChallengeException( stringValue, type );
			}
			else
				return default( T );
		}

		/// <summary>
		/// bool.TryParse accepts "true" or "false" in any letter case; a missing attribute means
		/// false.
		/// </summary>
		private bool getBoolAttribute( XmlElement node, string name )
		{
			XmlAttribute attribute = node.Attributes[ name ];
			if( attribute != null )
			{
				bool result;
				if( bool.TryParse( attribute.Value, out result ) )
					return result;
				else
					throw new ChallengeException( "Invalid bool value: '" + attribute.Value + "'" );
			}
			else
				return false;
		}

		/// <summary>
		/// Uses the current culture's integer parsing; a missing attribute means 0, and text that
		/// does not fit in an int, such as "3000000000", throws.
		/// </summary>
		private int getIntAttribute( XmlElement node, string name )
		{
			XmlAttribute attribute = node.Attributes[ name ];
			if( attribute != null )
			{
				int result;
				if( int.TryParse( attribute.Value, out result ) )
					return result;
				else
					throw new ChallengeException( "Invalid int value: '" + attribute.Value + "'" );
			}
			else
				return 0;
		}

		/// <summary>
		/// Parses with the invariant culture, so "1.5" reads the same whatever the user's locale.
		/// </summary>
		private float getFloatAttribute( XmlElement node, string name )
		{
			XmlAttribute attribute = node.Attributes[ name ];
			if( attribute != null )
			{
				float result;
				if( float.TryParse( attribute.Value, NumberStyles.Float, CultureInfo.InvariantCulture, out result ) )
					return result;
				else
					throw new ChallengeException( "Invalid float value: '" + attribute.Value + "'" );
			}
			else
				return 0;
		}

		/// <summary>
		/// A missing or empty attribute gives Vector4.zero. Components past the fourth are ignored
		/// and absent ones stay 0, so "1, 2.5" gives (1, 2.5, 0, 0). An empty component, as in
		/// "1,,2", fails to parse and throws.
		/// </summary>
		private Vector4 getVector4Attribute( XmlElement node, string name )
		{
			string valueString = getAttribute( node, name );
			Vector4 result = Vector4.zero;

			if( valueString.Length > 0 )
			{
				string[] parts = valueString.Split( ',' );
				for( int i = 0; i < parts.Length && i < 4; ++i )
				{
					string part = parts[i].Trim();
					float value;
					if( !float.TryParse( part, NumberStyles.Float, CultureInfo.InvariantCulture, out value ) )
						throw new ChallengeException( "Invalid float value: " + part );

					result[i] = value;
				}
			}

			return result;
		}

		/// <summary>
		/// Modifiers are applied in the order they appear in the file; does nothing when the
		/// section was absent.
		/// </summary>
		public void applyTerrainModifiers( PlanetDefinition planetDefinition )
		{
			if( mTerrainModifiers != null )
			{
				for( int i = 0; i < mTerrainModifiers.Count; ++i )
					mTerrainModifiers[i].apply( planetDefinition );
			}
		}

		public void applyEnvironmentModifiers( PlanetDefinition planetDefinition, EnvironmentParameters environmentParameters )
		{
			if( mEnvironmentModifiers != null )
			{
				for( int i = 0; i < mEnvironmentModifiers.Count; ++i )
					mEnvironmentModifiers[i].apply( planetDefinition, environmentParameters );
			}
		}

		/// <summary>
		/// Returns at the first modifier whose isTintTexture reports a match; that call is what
		/// writes tint.
		/// </summary>
		public bool hasTintTexture( int terrainTexture, ref Color tint )
		{
			if( mTerrainModifiers != null )
			{
				for( int i = 0; i < mTerrainModifiers.Count; ++i )
				{
					if( mTerrainModifiers[i].isTintTexture( terrainTexture, ref tint ) )
						return true;
				}
			}

			return false;
		}
		
		/// <summary>
		/// Same first-match rule as hasTintTexture, with the match writing the HSL transform.
		/// </summary>
		public bool hasHslTransformTexture( int terrainTexture, ref Vector3 transform )
		{
			if( mTerrainModifiers != null )
			{
				for( int i = 0; i < mTerrainModifiers.Count; ++i )
				{
					if( mTerrainModifiers[i].isHslTransformTexture( terrainTexture, ref transform ) )
						return true;
				}
			}

			return false;
		}

		public string getId()
		{
			return mId;
		}

		public string getGroupId()
		{
			return mGroupId;
		}

		public string getName()
		{
			return mName;
		}

		public string getBaseName()
		{
			return mBaseName;
		}

		public string getDescription()
		{
			return mDescription;
		}
		public string getObjectiveDescription()
		{
			return mObjectiveDescription;
		}
		public string getDoneDescription()
		{
			return mDoneDescription;
		}
		
		public int getPlanetIndex()
		{
			return mPlanetIndex;
		}

		public int getLatitude()
		{
			return mLatitude;
		}

		public int getLongitude()
		{
			return mLongitude;
		}

		public List< SpecializationCount > getStartingSpecializations()
		{
			return mStartingSpecializations;
		}

		public ResourceAmounts getStartingResources()
		{
			return mStartingResources;
		}

		/// <summary>
		/// True only when the objectives section exists and every objective reports done. An
		/// objectives section with no elements counts as done, but a challenge without the section
		/// never does.
		/// </summary>
		public bool isDone()
		{
			if( mObjectives != null )
			{
				for( int i = 0; i < mObjectives.Count; ++i )
				{
					if( !mObjectives[i].isDone() )
						return false;
				}

				return true;
			}

			return false;
		}

		/// <summary>
		/// True as soon as any single objective reports failure; false when there are no
		/// objectives.
		/// </summary>
		public bool isFailed()
		{
			if( mObjectives != null )
			{
				for( int i = 0; i < mObjectives.Count; ++i )
				{
					if( mObjectives[i].isFailed() )
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Returns the first modifier of the type in file order, or null when none exists.
		/// </summary>
		public GameplayModifier getGameplayModifier( GameplayModifierType type )
		{
			if( mGameplayModifiers != null )
			{
				for( int i = 0; i < mGameplayModifiers.Count; ++i )
				{
					if( mGameplayModifiers[i].getType() == type )
						return mGameplayModifiers[i];
				}
			}

			return null;
		}

		/// <summary>
		/// Acquires the tech of each UnlockTech modifier, skipping techs the TechManager already
		/// has.
		/// </summary>
		public void unlockTechs()
		{
			if( mGameplayModifiers != null )
			{
				for( int i = 0; i < mGameplayModifiers.Count; ++i )
				{
					if( mGameplayModifiers[i].getType() == GameplayModifierType.UnlockTech )
					{
						Tech tech = mGameplayModifiers[i].getTech();
						if( !Singleton<TechManager>.getInstance().isAcquired( tech ) )
							Singleton<TechManager>.getInstance().acquire( tech );
					}
				}
			}
		}

		public bool hasGameplayModifier( GameplayModifierType type )
		{
			return getGameplayModifier( type ) != null;
		}

		public bool isModuleDisabled( ModuleType moduleType )
		{
			if( mGameplayModifiers != null )
			{
				for( int i = 0; i < mGameplayModifiers.Count; ++i )
				{
					GameplayModifier gameplayModifier = mGameplayModifiers[i];
					if( gameplayModifier.getType() == GameplayModifierType.DisableStructure &&
						gameplayModifier.getModuleType() == moduleType )
					{
						return true;
					}
				}
			}

			return false;
		}

		public bool isModuleWitoutRequirements( ModuleType moduleType )
		{
			if( mGameplayModifiers != null )
			{
				for( int i = 0; i < mGameplayModifiers.Count; ++i )
				{
					GameplayModifier gameplayModifier = mGameplayModifiers[i];
					if( gameplayModifier.getType() == GameplayModifierType.DisableStructureRequirements )
					{	// The argument is null when there are no requirments for any structure
						if( ( gameplayModifier.getModuleType() == null ) ||
							( gameplayModifier.getModuleType() == moduleType ) )
						{
							return true;
						}
					}
				}
			}

			return false;
		}
		
		public bool isComponentDisabled( ComponentType componentType )
		{
			if( mGameplayModifiers != null )
			{
				for( int i = 0; i < mGameplayModifiers.Count; ++i )
				{
					GameplayModifier gameplayModifier = mGameplayModifiers[i];
					if( gameplayModifier.getType() == GameplayModifierType.DisableComponent &&
						gameplayModifier.getComponentType() == componentType )
					{
						return true;
					}
				}
			}

			return false;
		}

		/// <summary>
		/// Built from the path given to loadByPath, so ".../challenge_x" starts from
		/// ".../challenge_x_save.xml". Returns null when the savegame flag is false or
		/// starting_location was absent.
		/// </summary>
		public string getSavegamePath()
		{
			if( mStartingSavegame )
				return mPath + "_save.xml";
			else
				return null;
		}

		public string getDifficultDescription()
		{
			return mDifficultyDescription;
		}

		public string getGroupDescription()
		{
			return mGroupDescription;
		}

		public string getErrorDescription()
		{
			return mErrorDescription;
		}

		public string getRequiredChallengeId()
		{
			return mRequiredChallengeId;
		}

		public bool hasObjectives()
		{
			return mObjectives != null && mObjectives.Count > 0;
		}

		public bool anyObjetiveRequiresTimer()
		{
			if( mObjectives != null )
			{
				for( int i = 0; i < mObjectives.Count; ++i )
				{
					if( mObjectives[i].requiresTimer() )
						return true;
				}
			}

			return false;
		}

		/// <summary>
		/// Rejects ids containing a space or any character that lower-casing under the current
		/// culture would change; digits and other symbols pass.
		/// </summary>
		public static bool isValidId( string id )
		{
			if( id.Contains( " " ) )
				return false;

			if( id.ToLower() != id )
				return false;

			return true;
		}

		/// <summary>
		/// Only logs, so an invalid id never stops a load.
		/// </summary>
		public void checkId( string id )
		{
			if( !isValidId( id ) )
				UnityEngine.Debug.LogError( "Ids should only contain lowercase letters and underscores: '" + id + "'" );
		}

		/// <summary>
		/// Public counterpart of getEnumAttribute, with the same exact-name rule but throwing
		/// instead of defaulting.
		/// </summary>
		public static T stringToEnum< T >( string stringValue )
		{
			Type type = typeof( T );

			if( Enum.IsDefined( type, stringValue ) )
				return ( T )Enum.Parse( type, stringValue );
			else
				throw new ChallengeException( stringValue, type );
		}
		
		/// <summary>
		/// Kept so getSavegamePath can derive the save file next to the challenge.
		/// </summary>
		private string mPath;
		private bool mOfficial;

		/// <summary>
		/// Orders challenges within a group in CompareTo.
		/// </summary>
		private int mOrder;
		private string mId;
		private string mRequiredChallengeId;

		// Challenges are grouped by this id
		private string mGroupId;
		// Localized description of the group
		private string mGroupDescription;

		private string mName;
		private string mBaseName;
		private string mDescription;
		
		private string mObjectiveDescription;
		private string mDoneDescription;
		private string mDifficultyDescription;
		private string mErrorDescription;

		private int mPlanetIndex;
		private int mLatitude;
		private int mLongitude;

		private bool mStartingSavegame;
		/// <summary>
		/// This list and the other section lists stay null when their section is absent, which is
		/// why every query method checks for null first.
		/// </summary>
		private List< SpecializationCount > mStartingSpecializations;
		private List< TerrainModifier > mTerrainModifiers;
		private List< EnvironmentModifier > mEnvironmentModifiers;

		private List< ChallengeObjective > mObjectives;
		private List< GameplayModifier > mGameplayModifiers;
		private ResourceAmounts mStartingResources;
	}
}
