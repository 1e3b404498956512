/*
 * Runs one play session: it builds the world through a staged Loader, either as a new game or from
 * a save file, then drives the simulation in fixedUpdate and input and GUI in update and onGui.
 * mMode is the shared state that most input handlers check, and it moves between idle, placing a
 * module, editing a module, placing a component and close camera. Saving is deferred: the save,
 * quick-save and autosave paths only set mSavePath, and onEndOfFrame writes the file. Callbacks
 * handed to managers, menus and the tutorial come back into this class to open windows, post
 * messages or switch menus. destroy tears down the singletons and static registries the session
 * used.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

namespace Planetbase
{
	public class GameStateGame : GameState
	{
		/// <summary>
		/// Interaction mode that selects the branch taken in updateUi and in the Escape handling of
		/// update; several callbacks (link, close camera, milestone cinematic, construction built)
		/// act only while it is Idle.
		/// </summary>
		private enum Mode
		{
			Idle,
			PlacingModule,
			EditingModule,
			PlacingComponent,

			/// <summary>
			/// Entered only through onCloseCamera and left through endCloseCamera, either on Escape
			/// or when fixedUpdate finds that the followed selectable no longer allows close
			/// camera.
			/// </summary>
			CloseCamera,
		}

		private GuiMenuSystem mMenuSystem = new GuiMenuSystem();
		private GuiRenderer mGuiRenderer = new GuiRenderer();
		private GuiAlertRenderer mGuiAlertRenderer = new GuiAlertRenderer();

		/// <summary>
		/// mToast holds the current hint or status message; mTutorialToast is drawn only while
		/// mToast is null, so a normal toast hides the tutorial one without clearing it.
		/// </summary>
		private GuiToast mToast;
		private GuiToast mTutorialToast;

		private GuiGeneralPanel mGeneralPanel;
		private GuiResourcePanel mGuiResourcePanel;
		private GameGui mGameGui;
		private GuiInfoPanel mInfoPanel;
		/// <summary>
		/// Cost of the ghost module or component being placed, drawn next to the cursor by
		/// renderCostUi; every end of a placement or edit sets it back to null.
		/// </summary>
		private ResourceAmounts mCost;

		/// <summary>
		/// mActiveModule is the ghost module while PlacingModule and the module being edited while
		/// EditingModule; mPlacedModuleType is the type chosen from the build menu.
		/// </summary>
		private ModuleType mPlacedModuleType = null;
		private Module mActiveModule = null;
		/// <summary>
		/// Index into Module.ValidSizes, kept by the zoom input between the placed type's minimum
		/// and maximum size.
		/// </summary>
		private int mCurrentModuleSize = 1;

		private ComponentType mPlacedComponentType = null;
		/// <summary>
		/// Ghost component, created lazily by tryPlaceComponent the first frame the cursor ray hits
		/// an interior floor; null until then.
		/// </summary>
		private ConstructionComponent mPlacedComponent = null;

		/// <summary>
		/// Seconds during which updateUi ignores world clicks. It is decremented by Time.deltaTime
		/// and reset to 0.25 after the GUI consumes an event, so a click on a button does not also
		/// select something behind it.
		/// </summary>
		private float mSelectionCooldown = 0.25f;

		private Mode mMode;

		private bool mRenderTops = true;

		private TutorialManager mTutorialManager = null;

		/// <summary>
		/// Set only by the loading constructor and read by stageLoadGameStart.
		/// </summary>
		private string mLoadGameFile = null;

		/// <summary>
		/// A non-null value means a save is pending; isEndOfFramePending reports it and
		/// checkSaveGame writes the file and clears it.
		/// </summary>
		private string mSavePath = null;

		/// <summary>
		/// Root of the parsed save document, read by the later load stages by child name.
		/// </summary>
		private XmlNode mRootNode = null;

		/// <summary>
		/// Built on first use by renderLinkButton and reused afterwards.
		/// </summary>
		private Texture2D mLinkButtonIcon = null;

		/// <summary>
		/// Latches true once the colony is lost; it blocks saving and stops the game-over check
		/// from firing again.
		/// </summary>
		private bool mGameOver = false;
		private bool mChallengeOver = false;
		private ChallengeStatus mChallengeStatus = ChallengeStatus.InProgress;

		/// <summary>
		/// Unscaled seconds since the last autosave request, advanced by updateAutoSave.
		/// </summary>
		private float mTimeSinceAutosave = 0.0f;

		private Loader mLoader;

		/// <summary>
		/// New-game path. The terrain seed is set before any stage runs so the later generation
		/// stages use it; creating a TutorialManager is what makes inTutorial true for the whole
		/// session.
		/// </summary>
		public GameStateGame( int seed, int planetIndex, bool tutorial, Challenge challenge )
		{
			TerrainGenerator.getInstance().setSeed( seed );

			if( tutorial )
			{
				mTutorialManager = new TutorialManager();
			}

			PlanetManager.getInstance().setCurrentPlanetIndex( planetIndex );

			if( challenge != null )
			{
				ChallengeManager.getInstance().init( challenge );
			}

			// Stages are added in run order: shared start, terrain generation, new-game setup,
			// then the shared end stage.
			mLoader = new Loader();

			// Create new
			mLoader.addStage( new Loader.Stage( stageInitStart ) );
			mLoader.addStage( new Loader.Stage( stageTerrainGenerationStart ) );
			mLoader.addStage( new Loader.Stage( stageTerrainGeneration ) );
			mLoader.addStage( new Loader.Stage( stageInitNewGame ) );
			mLoader.addStage( new Loader.Stage( stageInitEnd ) );
		}

		/// <summary>
		/// Load path. No seed is set here: stageLoadGameStart restores planet and terrain settings
		/// from the file, and it is added before the terrain stages so the generated terrain
		/// matches the save.
		/// </summary>
		public GameStateGame( string file, int planetIndex, Challenge challenge )
		{
			mLoadGameFile = file;

			PlanetManager.getInstance().setCurrentPlanetIndex( planetIndex );

			if( challenge != null )
			{
				ChallengeManager.getInstance().init( challenge );
			}

			mLoader = new Loader();

			// Load
			mLoader.addStage( new Loader.Stage( stageInitStart ) );
			mLoader.addStage( new Loader.Stage( stageLoadGameStart ) );
			mLoader.addStage( new Loader.Stage( stageTerrainGenerationStart ) );
			mLoader.addStage( new Loader.Stage( stageTerrainGeneration ) );
			// Navigation is rebuilt in stageLoadGame1 before managers, then constructions, and
			// only then ships, characters and interactions, which come last in stageLoadGameEnd.
			mLoader.addStage( new Loader.Stage( stageLoadGame1 ) );
			mLoader.addStage( new Loader.Stage( stageLoadGame2 ) );
			mLoader.addStage( new Loader.Stage( stageLoadGame3 ) );
			mLoader.addStage( new Loader.Stage( stageLoadGameConstructionsStart ) );
			mLoader.addStage( new Loader.Stage( stageLoadGameConstructions ) );
			mLoader.addStage( new Loader.Stage( stageLoadGameEnd ) );
			mLoader.addStage( new Loader.Stage( stageInitEnd ) );
		}

		/// <summary>
		/// Returns the tutorial's landing location when in the tutorial. Otherwise it samples a
		/// grid inside a circle around the terrain centre, narrows the points through three
		/// flatness tests of growing size, and picks the candidate with the lowest summed height
		/// error among the largest flat areas.
		/// </summary>
		private Vector3 findStartPosition()
		{
			if( mTutorialManager != null )
			{
				return mTutorialManager.getLandingLocation();
			}

			// Bad inefficient test of all positions inside a circle:
			Vector3 center = TerrainGenerator.getInstance().getCenter();
			float floorHeight = TerrainGenerator.getInstance().getFloorHeight();
			// Fallback when no flat point is found: the terrain centre at floor height.
			Vector3 startPos = new Vector3( center.x, floorHeight, center.z );
			List<Vector3> flatPositions = new List<Vector3>();
			const float TEST_RADIUS = 150.0f;
			const float TEST_STEP = 10.0f;
			// x and z each run from -150 to 150 in steps of 10, giving a 31 by 31 grid, of which
			// only offsets within 150 of the centre are tested.
			for( float x = -TEST_RADIUS; x <= TEST_RADIUS; x += TEST_STEP )
			{
				for( float z = -TEST_RADIUS; z <= TEST_RADIUS; z += TEST_STEP )
				{
					Vector3 offset = new Vector3( x, 0.0f, z );
					if( offset.magnitude <= TEST_RADIUS )
					{
						Vector3 pos = center + offset;
						// With one sample at radius zero the single probe sits on the point
						// itself, so this only checks that the terrain there is at floor height.
						if( isZeroBumpiness( pos, floorHeight, 1, 0.0f ) )
						{
							flatPositions.Add( pos );
						}
					}
				}
			}

			List<Vector3> flatAreas = new List<Vector3>();
			for( int i = 0; i < flatPositions.Count; i++ )
			{
				// Second filter: the point must also be flat on a ring of radius 6.
				if( isZeroBumpiness( flatPositions[i], floorHeight, 6, 6.0f ) )
				{
					flatAreas.Add( flatPositions[i] );
				}
			}

			// The first flat point in scan order (lowest x, then lowest z) becomes the fallback if
			// no large area passes.
			if( flatPositions.Count > 0 )
			{
				startPos = flatPositions[0];
			}

			List<Vector3> flatLargeAreas = new List<Vector3>();
			for( int i = 0; i < flatAreas.Count; i++ )
			{
				// Third filter: sixteen probes on a ring of radius 20.
				if( isZeroBumpiness( flatAreas[i], floorHeight, 16, 20.0f ) )
				{
					flatLargeAreas.Add( flatAreas[i] );
				}
			}

			if( flatLargeAreas.Count > 0 )
			{
				startPos = flatLargeAreas[0];
			}

			// The current start position is scored first with no threshold; each candidate is then
			// scored with the best score so far as threshold, so getStartPosBumpiness can stop
			// early on one that is already worse, and only strictly lower scores replace it.
			float minBumpiness = getStartPosBumpiness( startPos, floorHeight, float.PositiveInfinity );
			for( int i = 0; i < flatLargeAreas.Count; i++ )
			{
				Vector3 pos = flatLargeAreas[i];
				float bumpiness = getStartPosBumpiness( pos, floorHeight, minBumpiness );
				if( bumpiness < minBumpiness )
				{
					minBumpiness = bumpiness;
					// Grid points carry the centre's y, so the height is replaced with
					// floorHeight.
					startPos = new Vector3( pos.x, floorHeight, pos.z );
				}
			}

			Debug.Log( "Found start location: flat positions: " + flatPositions.Count + ", flat areas: " + flatAreas.Count + ", flat large areas: " + flatLargeAreas.Count );

			return startPos;
		}

		/// <summary>
		/// True only if every probe on the ring finds terrain within 0.1 of floorheight; a probe
		/// that finds no floor makes it false at once. With samples of zero or less the loop does
		/// not run and the result is true.
		/// </summary>
		private bool isZeroBumpiness( Vector3 position, float floorheight, int samples, float radius )
		{
			// The probes go round the whole circle. With samples = 6 and radius 6, they sit 60
			// degrees apart at 6 units from the centre.
			float step = 2f * Mathf.PI / samples;
			float angle = 0.0f;
			for( int i = 0; i < samples; ++i )
			{
				Vector3 direction = new Vector3( Mathf.Sin( angle ), 0.0f, Mathf.Cos( angle ) ) * radius;
				Vector3 pos = position + direction;
				Vector3 hitPos;
				if( PhysicsUtil.findFloor( pos, out hitPos, Constants.LayerMaskTerrain ) )
				{
					if( Mathf.Abs( hitPos.y - floorheight ) > 0.1f )
					{
						return false;
					}
				}
				else
				{
					return false;
				}
				angle += step;
			}
			return true;
		}

		/// <summary>
		/// Sums the absolute height differences from targetHeight at eight probes: four at 25 units
		/// along the axes and four at the corners 40 units out on both axes, each raised 50 on y.
		/// If every probe is 0.5 off, the result is 8 × 0.5 = 4.0.
		/// </summary>
		private float getStartPosBumpiness( Vector3 pos, float targetHeight, float maxThreshold )
		{
			float milestoneRadius = 40.0f;
			float colonyRadius = 25.0f;

			// Note: boxes are 8 by 8
			Vector3[] offsets = {
				new Vector3( -colonyRadius, 50.0f, 0.0f ),
				new Vector3( colonyRadius, 50.0f, 0.0f ),
				new Vector3( 0.0f, 50.0f, colonyRadius ),
				new Vector3( 0.0f, 50.0f, -colonyRadius ),

				// Milestone 0
				new Vector3( -milestoneRadius, 50.0f, -milestoneRadius ),
				new Vector3( -milestoneRadius, 50.0f, milestoneRadius ),
				new Vector3( milestoneRadius, 50.0f, milestoneRadius ),
				new Vector3( milestoneRadius, 50.0f, -milestoneRadius ),
			};

			float totalDistance = 0.0f;
			for( int i = 0; i < offsets.Length; ++i )
			{
				Vector3 probePos = pos + offsets[i];
				Vector3 hitPos;
				if( PhysicsUtil.findFloor( probePos, out hitPos, Constants.LayerMaskTerrain ) )
				{
					totalDistance += Mathf.Abs( hitPos.y - targetHeight );

					// Early exit returns the partial sum, which is already above the threshold, so
					// the caller's strict comparison still rejects this candidate.
					if( totalDistance > maxThreshold )
					{
						return totalDistance;
					}
				}
				else
				{
					Debug.LogWarning( "Not hit while trying to find pos to spawn: " + pos );
					// A probe with no floor makes the candidate unusable: infinity never beats any
					// finite score.
					return float.PositiveInfinity;
				}
			}

			return totalDistance;
		}

		/// <summary>
		/// Hands each call to the loader and returns whatever runStage reports.
		/// </summary>
		public override bool load()
		{
			return mLoader.runStage();
		}

		/// <summary>
		/// Shared first stage for both paths. It registers onConstructionBuilt with Construction
		/// and creates mGameGui, which later stages and the frame updates use.
		/// </summary>
		private bool stageInitStart()
		{
			SoundList.getInstance();

			Construction.setOnBuiltCallback( onConstructionBuilt );

			mGameGui = new GameGui( onWindowCancel );

			return true;
		}

		/// <summary>
		/// New-game setup. The exterior navigation grid is built around the terrain centre before
		/// the start position is snapped to its nearest node, so the order of these steps matters.
		/// </summary>
		private bool stageInitNewGame()
		{
			EnvironmentManager.getInstance().setTimeOfDay( 0.075f );

			initNavGraph( TerrainGenerator.getInstance().getCenter() );
			TerrainGenerator.getInstance().updateNavigation(); // Initial wakeup navigation update

			CameraManager.getInstance().onNewGame();

			if( mTutorialManager != null )
			{
				mTutorialManager.init( mMenuSystem, onTutorialMessage, onTutorialAction );
			}

			PerformanceTimer prof = new PerformanceTimer();
			prof.start();

			Vector3 startPos = findStartPosition();
			prof.log( "Find start position" );

			// Only a warning is logged; the colony ship is still created at this position.
			if( startPos == Vector3.zero )
			{
				Debug.LogWarning( "Could not find position to spawn" );
			}

			// We know this point is on floor already.
			NavigationNode startNode = NavigationGraph.getExterior().findNearestNode( startPos, (int)AIFlags.IgnoreActive, null );
			// Snaps x and z to the nearest exterior node while keeping the floor height from
			// findStartPosition.
			if( startNode != null )
			{
				startPos.x = startNode.getPosition().x;
				startPos.z = startNode.getPosition().z;
			}
			else
			{
				Debug.LogWarning( "Could not find node to spawn colony ship near pos: " + startPos );
			}

			// Vector3.forward is +z, so the landing spot moves one unit towards -z.
			startPos -= Vector3.forward * 1.0f;

			// Create Colony Ship
			Vector3 hoverHeight = Vector3.up * 100.0f; // ColonyShip::ENTRY_HEIGHT;

			Planet planet = PlanetManager.getCurrentPlanet();
			ResourceAmounts startingResources = planet.getStartingResources();

			// Add some extra bio, metal and food in the tutorial since users are starving to death
			if( inTutorial() )
			{
				startingResources.add( new ResourceAmount( ResourceTypeList.BioplasticInstance, 10 ) );
				startingResources.add( new ResourceAmount( ResourceTypeList.MetalInstance, 10 ) );
				startingResources.add( new ResourceAmount( ResourceTypeList.MealInstance, 10 ) );
			}

			// The ship starts 100 units above the landing point and is given the landing point as
			// its target.
			ColonyShip.create( startPos + hoverHeight, startPos, startingResources );

			MusicManager.getInstance().onGameNewGame( PlanetManager.getCurrentPlanet().getInitialMusicTrack() );

			return true;
		}

		/// <summary>
		/// Shared last stage. It registers this class's callbacks with the milestone, tech,
		/// visitor-event and hint managers, initialises the menu with this object, and builds the
		/// mini panels so they exist on the first frame.
		/// </summary>
		private bool stageInitEnd()
		{
			VisitorEventManager.getInstance().init( onTransmissionMessageClick );
			MilestoneManager.getInstance().init( onMilestone );
			TechManager.getInstance().init( onTech );
			GameHintManager.getInstance().init( onHelp );

			CameraManager.getInstance().onGameStart();

			mMenuSystem.init( this );

			ShortcutManager.getInstance().addPriorityShortcut( ActionType.ToggleMainPanel, onCycleMiniPanel );

			updateMiniPanelVisibility();

			NavigationGraph.requestUpdateCache();

			return true;
		}

		/// <summary>
		/// Parses the save and restores planet and terrain settings ahead of terrain generation. An
		/// XmlException is turned into an error message, and the stage still returns true.
		/// </summary>
		public bool stageLoadGameStart()
		{
			try
			{
				mRootNode = Serialization.beginLoad( mLoadGameFile );
				if( mRootNode == null )
				{
					Debug.LogError( "Could not load savegame: " + mLoadGameFile );
				}

				PlanetManager.getInstance().deserialize( mRootNode["planet"] );
				TerrainGenerator.getInstance().deserialize( mRootNode["terrain"] );
			}
			catch( System.Xml.XmlException )
			{
				ErrorManager.setErrorMessage( StringList.get( "error_could_not_load_file", mLoadGameFile ) );
			}

			return true;
		}

		public bool stageTerrainGenerationStart()
		{
			TerrainGenerator.getInstance().startGeneration();
			return true;
		}

		/// <summary>
		/// Returns generate's result to the loader unchanged.
		/// </summary>
		public bool stageTerrainGeneration()
		{
			return TerrainGenerator.getInstance().generate();
		}

		/// <summary>
		/// Music and the navigation graph are set up before constructions are deserialized in later
		/// stages.
		/// </summary>
		public bool stageLoadGame1()
		{
			MusicManager.getInstance().onGameLoadGame();

			initNavGraph( TerrainGenerator.getInstance().getCenter() );
			TerrainGenerator.getInstance().updateNavigation(); // Initial wakeup navigation update

			return true;
		}

		/// <summary>
		/// Restores the managers from their named child nodes; these names must match the ones
		/// written in saveGame. DisasterManager receives the whole root, matching its serialize
		/// call that also takes the root.
		/// </summary>
		public bool stageLoadGame2()
		{
			IdGenerator.getInstance().deserialize( mRootNode["id-generator"] );
			MilestoneManager.getInstance().deserialize( mRootNode["milestones"] );
			TechManager.getInstance().deserialize( mRootNode["techs"] );
			Colony.getInstance().deserialize( mRootNode["colony"] );
			ThunderstormManager.getInstance().deserialize( mRootNode["thunderstorm-manager"] );
			EnvironmentManager.getInstance().deserialize( mRootNode["environment"] );
			DisasterManager.getInstance().deserialize( mRootNode );

			CameraManager.getInstance().deserialize( mRootNode["camera"] );

			LandingShipManager.getInstance().deserialize( mRootNode["ship-manager"] );

			ManufactureLimits.getInstance().deserialize( mRootNode["manufacture-limits"] );

			StatsCollector.getInstance().deserialize( mRootNode["stats"] );

			VisitorEventManager.getInstance().deserialize( mRootNode["visitor-events"] );

			Resource.deserializeAll( mRootNode["resources"] );

			return true;
		}

		public bool stageLoadGame3()
		{
			GameHintManager.getInstance().deserialize( mRootNode["game-hints"] );

			MeteorManager.getInstance().deserialize( mRootNode["meteor-manager"] );

			return true;
		}

		/// <summary>
		/// Starts construction deserialization; the next stage returns Construction.deserialize's
		/// result to the loader.
		/// </summary>
		public bool stageLoadGameConstructionsStart()
		{
			Construction.startDeserializing( mRootNode["constructions"] );

			return true;
		}

		public bool stageLoadGameConstructions()
		{
			return Construction.deserialize();
		}

		/// <summary>
		/// Ships, characters and interactions are read after every construction exists. Post-load
		/// hooks then run for components before constructions, and endLoad closes the load.
		/// </summary>
		public bool stageLoadGameEnd()
		{
			Ship.deserializeAll( mRootNode["ships"] );
			Character.deserializeAll( mRootNode["characters"] );
			Interaction.deserializeAll( mRootNode["interactions"] );

			ConstructionComponent.onPostLoad();
			Construction.onPostLoad();

			Serialization.endLoad();

			return true;
		}

		public override void onStartUpdating()
		{
			EnvironmentManager.getInstance().refreshAmbientSound();
		}

		/// <summary>
		/// Writes the whole session to a temporary path and only then replaces the target, so a
		/// failure while writing leaves the previous file at path untouched. Access and I/O errors
		/// go to onSaveError; the success toast is shown only when every step completed.
		/// </summary>
		public void saveGame( string path )
		{
			bool success = false;
			string tempPath = Util.getTempSavePath( path );

			try
			{
				XmlNode rootNode = Serialization.beginSave( tempPath, "save-game" );
				IdGenerator.getInstance().serialize( rootNode, "id-generator" );

				PlanetManager.getInstance().serialize( rootNode, "planet" );

				MilestoneManager.getInstance().serialize( rootNode, "milestones" );
				TechManager.getInstance().serialize( rootNode, "techs" );
				EnvironmentManager.getInstance().serialize( rootNode, "environment" );
				TerrainGenerator.getInstance().serialize( rootNode, "terrain" );
				CameraManager.getInstance().serialize( rootNode, "camera" );

				DisasterManager.getInstance().serialize( rootNode );

				Colony.getInstance().serialize( rootNode, "colony" );

				LandingShipManager.getInstance().serialize( rootNode, "ship-manager" );

				StatsCollector.getInstance().serialize( rootNode, "stats" );

				VisitorEventManager.getInstance().serialize( rootNode, "visitor-events" );

				GameHintManager.getInstance().serialize( rootNode, "game-hints" );

				MeteorManager.getInstance().serialize( rootNode, "meteor-manager" );
				ThunderstormManager.getInstance().serialize( rootNode, "thunderstorm-manager" );

				ManufactureLimits.getInstance().serialize( rootNode, "manufacture-limits" );

				ChallengeManager.getInstance().serialize( rootNode, "challenge-manager" );

				Construction.serializeAll( rootNode, "constructions" );
				Character.serializeAll( rootNode, "characters" );
				Resource.serializeAll( rootNode, "resources" );
				Ship.serializeAll( rootNode, "ships" );
				Interaction.serializeAll( rootNode, "interactions" );

				Serialization.saveScreenshot(); // Must be done before endSave
				Serialization.endSave();

				// File.Delete does not throw when the file is missing, so the first save to a new
				// path works; the move then puts the finished file in place.
				File.Delete( path );
				File.Move( tempPath, path );

				success = true;
			}
			catch( UnauthorizedAccessException e )
			{
				onSaveError( e, tempPath );
			}
			catch( IOException e )
			{
				onSaveError( e, tempPath );
			}

			if( success )
			{
				// The toast shows only the file name, e.g. a path ending in slot1.xml shows slot1.
				addToast( StringList.get( "saving_game" ) + ": " + Path.GetFileNameWithoutExtension( path ) );
			}
		}

		/// <summary>
		/// Shows the exception message in a toast for 10 seconds and removes the partial temporary
		/// file.
		/// </summary>
		private void onSaveError( Exception e, string tempPath )
		{
			ErrorManager.setToastMessage( StringList.get( "error_could_not_save_file", e.Message ), 10.0f );

			File.Delete( tempPath );
		}

		/// <summary>
		/// Empties the interior graph and builds the exterior grid around the given position; both
		/// load and new-game paths call it before anything needs navigation.
		/// </summary>
		private void initNavGraph( Vector3 startPosition )
		{
			NavigationGraph.getInterior().clear();
			NavigationGraph.getExterior().createGrid( startPosition );
		}

		/// <summary>
		/// Ends the session: clears selection and components, destroys the singleton managers,
		/// destroys all characters, interactions, constructions, sprites, resources and ships, then
		/// notifies music and planet, stops looping sounds, clears particles and the type
		/// registries, and releases the GUI renderer.
		/// </summary>
		public override void destroy()
		{
			Selection.clear();
			ConstructionComponent.clear();

			LandingShipManager.destroyInstance();
			ShortcutManager.destroyInstance();
			MessageLog.destroyInstance();
			MilestoneManager.destroyInstance();
			TimeManager.destroyInstance();
			Colony.destroyInstance();
			StatsCollector.destroyInstance();
			DisasterManager.destroyInstance();
			EnvironmentManager.destroyInstance();
			SecurityManager.destroyInstance();
			IdGenerator.destroyInstance();
			Grid.clear();
			TerrainGenerator.destroyInstance();
			VisitorEventManager.destroyInstance();
			MeteorManager.destroyInstance();
			ThunderstormManager.destroyInstance();
			GameHintManager.destroyInstance();
			TechManager.destroyInstance();
			HelpManager.destroyInstance();
			ServerInterfaceManager.destroyInstance();
			ManufactureLimits.destroyInstance();
			ChallengeManager.destroyInstance();

			Character.destroyAll();
			Interaction.destroyAll();
			Construction.destroyAll();
			SpriteManager.destroyAll();
			Resource.destroyAll();
			Ship.destroyAll();

			MusicManager.getInstance().onGameEnd();
			PlanetManager.getInstance().onGameEnd();

			AudioPlayer.getInstance().stopLoopingSounds();
			ParticleManager.getInstance().clear();

			ComponentType.clear();
			ModuleType.clear();

			mGuiRenderer.destroy();
		}

		/// <summary>
		/// Static, so the same profiling timers are shared by every game session.
		/// </summary>
		private static PerformanceTimer mGuiRenderUpdateTimer = new PerformanceTimer( "GUI Render Update", 0 );
		private static PerformanceTimer mResourcePanelTimer = new PerformanceTimer( "GUI Resource Panel", 1 );
		private static PerformanceTimer mGuiMenuTimer = new PerformanceTimer( "GUI Main Menu", 1 );
		private static PerformanceTimer mFixedUpdateTimer = new PerformanceTimer( "FixedUpdate", 0 );
		private static PerformanceTimer mEnvironmentTimer = new PerformanceTimer( "Environment Manager", 0 );
		private static PerformanceTimer mCharacterUpdateTimer = new PerformanceTimer( "Character Update All", 0 );
		private static PerformanceTimer mConstructionUpdateTimer = new PerformanceTimer( "Construction Update All", 0 );
		private static PerformanceTimer mInteractionUpdateTimer = new PerformanceTimer( "Interaction Update", 0 );

		/// <summary>
		/// Simulation tick. Autosave, music, tutorial, terrain and GUI panels always advance with
		/// the unscaled step; the colony, entities and world managers advance with the scaled step
		/// and only while the time scale is above zero, so pausing freezes them.
		/// </summary>
		public override void fixedUpdate( float timeStep, int frameIndex )
		{
			mFixedUpdateTimer.start();

			// Update timers with real-time unscaled timeStep
			float unscaledTimeStep = timeStep;

			// From here on we use a scaled timeStep
			timeStep *= TimeManager.getInstance().getTimeScale();

			updateAutoSave( unscaledTimeStep );

			MusicManager.getInstance().update( unscaledTimeStep );

			if( mTutorialManager != null )
			{
				mTutorialManager.update( unscaledTimeStep );
			}

			if( TimeManager.getInstance().getTimeScale() > 0.0f )
			{
				LandingShipManager.getInstance().update( timeStep );
				MessageLog.getInstance().update( unscaledTimeStep );
				Colony.getInstance().update( timeStep, unscaledTimeStep );
				StatsCollector.getInstance().update( timeStep );

				Grid.updateAll( unscaledTimeStep );

				NavigationGraph.update();

				// Hints, milestones, visitor events, meteors, storms, disasters and challenges run
				// only outside the tutorial, and hints only on the planet with index 0.
				if( !inTutorial() )
				{
					if( PlanetManager.getInstance().getCurrentPlanetIndex() == 0 )
					{
						GameHintManager.getInstance().update( timeStep );
					}
					MilestoneManager.getInstance().update( unscaledTimeStep );
					VisitorEventManager.getInstance().update( timeStep );
					MeteorManager.getInstance().update( timeStep );
					ThunderstormManager.getInstance().update( timeStep );
					DisasterManager.getInstance().update( timeStep );

					// Challenge
					if( !CameraManager.getInstance().isCinematic() )
					{
						ChallengeManager.getInstance().update( timeStep );
					}
				}

				mConstructionUpdateTimer.start();
				Construction.updateAll( timeStep, frameIndex );
				mConstructionUpdateTimer.stop();

				mCharacterUpdateTimer.start();
				Character.updateAll( timeStep, frameIndex );
				mCharacterUpdateTimer.stop();

				Ship.updateAll( timeStep, frameIndex );
				Resource.updateAll( timeStep, frameIndex );

				mInteractionUpdateTimer.start();
				Interaction.updateAll( timeStep );
				mInteractionUpdateTimer.stop();

				mEnvironmentTimer.start();
				EnvironmentManager.getInstance().update( timeStep, false );
				// Runs after EnvironmentManager.update, so the fixed time of day overrides
				// whatever that update advanced to.
				if( inTutorial() )
				{
					// Always day during tutorial, as an attempt to make it easier for the player
					EnvironmentManager.getInstance().setTimeOfDay( 0.1f );
				}
				mEnvironmentTimer.stop();
			}

			TerrainGenerator.getInstance().update();

			mGameGui.update( frameIndex );

			if( mGuiResourcePanel != null )
			{
				mGuiResourcePanel.update( unscaledTimeStep );
			}

			if( mGeneralPanel != null )
			{
				mGeneralPanel.update( unscaledTimeStep );
			}

			// The colony counts as lost when no colonists remain after more than 60 units of game
			// time; mGameOver makes this fire once.
			if( !mGameOver &&
				Colony.getInstance().getColonistCount() == 0 &&
				Colony.getInstance().getGameTime() > 60.0 )
			{
				onGameOver();
			}

			if( ChallengeManager.getInstance().isChallengeEnabled() && !CameraManager.getInstance().isCinematic() )
			{
				// The status is polled only until it leaves InProgress. After that it is frozen, so
				// the end window is shown at most once.
				if( mChallengeStatus == ChallengeStatus.InProgress )
				{
					mChallengeStatus = ChallengeManager.getInstance().getChallengeStatus();
					// mChallengeOver is a second guard so onChallengeOver runs once even if the
					// status were polled again.
					if( mChallengeStatus != ChallengeStatus.InProgress && !mChallengeOver )
					{
						onChallengeOver();
					}
				}
			}

			// Leaves close camera when the followed object stops supporting it, for example when
			// it is removed.
			if( mMode == Mode.CloseCamera )
			{
				CloseCameraCinematic cinematic = CameraManager.getInstance().getCinematic() as CloseCameraCinematic;
				if( cinematic != null )
				{
					Selectable selectable = cinematic.getSelectable();
					if( !selectable.isCloseCameraAvailable() )
					{
						endCloseCamera();
					}
				}
			}

			mGuiAlertRenderer.update( SecurityManager.getInstance().getAlertState(), unscaledTimeStep );
			mFixedUpdateTimer.stop();
		}

		/// <summary>
		/// Frame-rate input handling. Shortcuts are suppressed while a cinematic runs or a window
		/// that is not NonExclusive is open; world input and Escape handling happen only outside
		/// cinematics, where Escape can only end close camera.
		/// </summary>
		public override void update( float timeStep )
		{
			GuiWindow window = mGameGui.getWindow();
			bool isWindowOpen = window != null && window.getExclusivity() != GuiWindow.Exclusivity.NonExclusive;
			ShortcutManager.getInstance().update( isWindowOpen || CameraManager.getInstance().isCinematic() );

			if( !CameraManager.getInstance().isCinematic() )
			{
				if( !mGameGui.isWindowVisible() )
				{
					updateUi();
				}

				if( mToast != null && mToast.update( timeStep ) )
				{
					mToast = null;
				}

				if( mActiveModule != null && mMode == Mode.PlacingModule )
				{
					mActiveModule.showPlacementUi();
				}

				// Escape does the first applicable action in this order: close the open window,
				// cancel component placement, cancel module placement, stop editing, go back in
				// the menu, clear the selection, and otherwise toggle the game menu.
				if( Input.GetKeyUp( KeyCode.Escape ) )
				{
					GuiMenu currentMenu = mMenuSystem.getCurrentMenu();
					if( mGameGui.isWindowVisible() )
					{
						// Tutorial messages are closed through onTutorialMessageClicked so the
						// tutorial manager also hears about it.
						if( mGameGui.getWindow() is GuiTutorialMessage )
						{
							onTutorialMessageClicked( null );
						}
						else
						{
							mGameGui.setWindow( null );
						}
					}
					else if( mMode == Mode.PlacingComponent )
					{
						cancelComponentPlacement();
					}
					else if( mMode == Mode.PlacingModule )
					{
						cancelModulePlacement();
					}
					else if( mMode == Mode.EditingModule )
					{
						endEditingModule();
					}
					else if( currentMenu != null && mMenuSystem.getCurrentMenu().getBackItem() != null )
					{
						AudioPlayer.getInstance().play( SoundListMenu.getInstance().ButtonClickMenuSwitch );
						currentMenu.getBackItem().invokeCallback();
					}
					else if( Selection.getSelected() != null )
					{
						clearSelection();
					}
					else
					{
						AudioPlayer.getInstance().play( SoundListMenu.getInstance().ButtonClick );
						onGameMenu( null );
					}
				}
			}
			else
			{
				if( Input.GetKeyUp( KeyCode.Escape ) && mMode == Mode.CloseCamera )
				{
					endCloseCamera();
				}
			}
		}

		/// <summary>
		/// Tells the caller that onEndOfFrame has work: a pending save or pending video screens.
		/// </summary>
		public override bool isEndOfFramePending()
		{
			return mSavePath != null ||
				Module.anyVideoScreensPending();
		}

		/// <summary>
		/// The save runs here instead of in the button handler; saveGame also takes the screenshot
		/// at this point.
		/// </summary>
		public override void onEndOfFrame()
		{
			checkSaveGame();

			Module.checkPendingVideoScreens();
		}

		public override bool isCameraFixed()
		{
			return false;
		}

		/// <summary>
		/// GUI pass. Cinematic overlays are always drawn. Outside cinematics, an Exclusive window
		/// hides the mini panels and challenge panel, and any window that is not NonExclusive also
		/// hides the cost, menu, message log, info panel and toasts.
		/// </summary>
		public override void onGui()
		{
			renderCinematicUi();

			// Optimization, for screenshots
			if( Input.GetKey( KeyCode.Space ) )
			{
				return;
			}

			mGuiRenderUpdateTimer.start();

			if( !CameraManager.getInstance().isCinematic() )
			{
				if( Selection.isLinkable() )
				{
					renderLinkButton();
				}

				mGameGui.render( mGuiRenderer, onHelp );

				GuiWindow window = mGameGui.getWindow();
				if( window == null || window.getExclusivity() != GuiWindow.Exclusivity.Exclusive )
				{
					if( mGeneralPanel != null )
					{
						mGuiRenderer.renderGeneralPanel( mGeneralPanel, onCycleMiniPanel );
					}

					mResourcePanelTimer.start();
					if( mGuiResourcePanel != null )
					{
						mGuiRenderer.renderResourcePanel( mGuiResourcePanel, onCycleMiniPanel );
					}
					mResourcePanelTimer.stop();

					if( ChallengeManager.getInstance().isChallengeEnabled() )
					{
						mGuiRenderer.renderChallengePanel( ChallengeManager.getInstance().getCurrentChallenge() );
					}
				}

				if( window == null || window.getExclusivity() == GuiWindow.Exclusivity.NonExclusive )
				{
					// Create/Destroy cost display: only do this when render has been called, not update
					if( mCost != null && !mGameGui.isWindowVisible() )
					{
						renderCostUi();
					}

					mGuiMenuTimer.start();
					GuiMenu menu = mMenuSystem.getCurrentMenu();
					if( menu != null )
					{
						mGuiRenderer.renderMenu( menu );
					}
					mGuiMenuTimer.stop();

					// Both the message log and the info panel receive the full screen height as
					// their vertical margin.
					float yMargin = Screen.height;

					mGuiRenderer.renderMessageLog( MessageLog.getInstance(), yMargin );

					if( mInfoPanel != null )
					{
						mGuiRenderer.renderInfoPanel( mInfoPanel, onHelp, onCloseCamera, onPanelCallback, yMargin );
					}

					if( mToast != null )
					{
						mGuiRenderer.renderToast( mToast );
					}
					else if( mTutorialToast != null )
					{
						mGuiRenderer.renderToast( mTutorialToast );
					}
				}

				mGuiAlertRenderer.render( SecurityManager.getInstance().getAlertState() );

				// A GUI event consumed this pass resets the cooldown so the same click does not
				// reach updateSelection.
				if( Event.current != null && Event.current.type == EventType.Used )
				{
					mSelectionCooldown = 0.25f;
				}

				// Help tooltip must be rendered last
				mGuiRenderer.renderTooltip();
			}

			mGuiRenderUpdateTimer.stop();
		}

		/// <summary>
		/// Draws the black bars and, when the fade alpha is above zero, a fade over the screen.
		/// </summary>
		private void renderCinematicUi()
		{
			Cinematic cinematic = CameraManager.getInstance().getCinematic();
			if( cinematic != null )
			{
				mGuiRenderer.renderBlackBars( cinematic.getBlackBars(), CameraManager.getInstance().getCinematic() );

				float alpha = cinematic.getFade();
				if( alpha > 0.0f )
				{
					mGuiRenderer.renderFade( alpha );
				}
			}
		}

		/// <summary>
		/// Adds to the cooldown instead of setting it, so closing a window extends any cooldown
		/// already running.
		/// </summary>
		private void onWindowCancel( object parameter )
		{
			mSelectionCooldown += 0.25f;
			mGameGui.setWindow( null );
		}

		/// <summary>
		/// Draws a button halfway between the selected construction and its link target. It is only
		/// called when Selection.isLinkable holds, and it draws nothing outside Idle.
		/// </summary>
		private void renderLinkButton()
		{
			if( mMode == Mode.Idle )
			{
				Vector3 startPos = Selection.getSelected().getPosition();
				Vector3 endPos = Selection.getLinkTarget().getPosition();

				// Move start and end positions towards each other so they are just on the edge of each radius
				Vector3 direction = endPos - startPos;
				direction.y = 0.0f;
				direction.Normalize();
				// Each end is pulled in by its construction's radius along the flat direction, so
				// the midpoint lies between the two edges rather than the two centres.
				startPos += direction * Selection.getSelected().getRadius();
				endPos -= direction * Selection.getLinkTarget().getRadius();

				// Convert start/end to screen space
				startPos = Camera.main.WorldToScreenPoint( startPos );
				// WorldToScreenPoint measures y from the bottom while GUI rectangles measure from
				// the top; with a screen height of 1080, a point at y 100 becomes 980.
				startPos.y = Screen.height - startPos.y;
				endPos = Camera.main.WorldToScreenPoint( endPos );
				endPos.y = Screen.height - endPos.y;

				// Calculate midpoint between start and end
				Vector3 midPos = ( startPos + endPos ) * 0.5f;

				// The icon is scaled up once when it is narrower than the GUI icon size and the
				// result is cached in mLinkButtonIcon.
				if( mLinkButtonIcon == null )
				{
					mLinkButtonIcon = ResourceList.StaticIcons.Connection;
					int size = GuiStyles.getIconSize();
					if( mLinkButtonIcon.width < size )
					{
						mLinkButtonIcon = Util.createRescaled( mLinkButtonIcon, size, size );
					}
				}

				int iconSize = GuiStyles.getIconSize();
				Rect rect = new Rect( midPos.x - iconSize * 0.5f, midPos.y - iconSize * 0.5f, iconSize, iconSize );
				GUIContent content = new GUIContent();
				content.image = mLinkButtonIcon;
				content.tooltip = StringList.get( "tooltip_link" );
				if( mGuiRenderer.renderButton( rect, content ) )
				{
					onButtonLink( null );
					// Resetting the cooldown stops this click from also changing the selection in
					// updateUi.
					mSelectionCooldown = 0.25f;
				}
			}
		}

		/// <summary>
		/// Draws the cost beside the cursor, offset to the right by 5% of the screen height and
		/// with y flipped to GUI coordinates; an empty cost draws nothing.
		/// </summary>
		private void renderCostUi()
		{
			if( mCost != null && mCost.getCount() > 0 )
			{
				mGuiRenderer.renderResourceAmounts( mCost, Input.mousePosition.x + Screen.height * 0.05f, Screen.height - Input.mousePosition.y, int.MaxValue );
			}
		}

		private void setRenderTops( bool renderTops )
		{
			Construction.setRenderTops( renderTops, false );
		}

		/// <summary>
		/// Applies world input once the cooldown has run out. Idle and editing select on left mouse
		/// release; placement modes move the ghost every frame and react to left click, right click
		/// and zoom.
		/// </summary>
		private void updateUi()
		{
			if( mSelectionCooldown > 0.0f )
			{
				mSelectionCooldown -= Time.deltaTime;
			}

			if( mSelectionCooldown <= 0.0f )
			{
				float zoom = Input.GetAxisRaw( "Zoom" );
				switch( mMode )
				{
					case Mode.Idle:// Fall through
					case Mode.EditingModule:
						{
							// Select construction
							if( mSelectionCooldown <= 0.0f && Input.GetMouseButtonUp( 0 ) )
							{
								// A click inside the info panel or the current menu is left to the
								// GUI and does not change the selection.
								bool infoPanelTopButtons = false;

								// If clicked on panel front region, don't update selection
								if( mInfoPanel != null )
								{
									Rect panelRect = mInfoPanel.getRect( Screen.height );
									if( panelRect.Contains( new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y ) ) )
									{
										infoPanelTopButtons = true;
									}
								}
								GuiMenu menu = mMenuSystem.getCurrentMenu();

								if( menu != null )
								{
									Rect menuRect = menu.getRect();

									if( menuRect.Contains( new Vector2( Input.mousePosition.x, Screen.height - Input.mousePosition.y ) ) )
									{
										infoPanelTopButtons = true;
									}
								}
								if( !infoPanelTopButtons )
								{
									updateSelection();
								}
							}
						}
						break;

					// The ghost follows the cursor first; left release places it, and zoom axis or
					// zoom keys change the size only when no click happened this frame.
					case Mode.PlacingModule:
						tryPlaceModule();

						KeyBindingManager keyBinding = KeyBindingManager.getInstance();
						if( Input.GetMouseButtonUp( 0 ) )
						{
							placeModule();
						}
						else if( zoom <= -0.1f || keyBinding.getBinding( ActionType.CameraZoomOut ).justUp() )
						{
							// With a minimum of 1, a maximum of 3 and size 2, zooming out gives 1,
							// and a further zoom out stays at 1.
							if( mCurrentModuleSize > mPlacedModuleType.getMinSize() )
							{
								mCurrentModuleSize--;
							}
						}
						else if( zoom >= 0.1f || keyBinding.getBinding( ActionType.CameraZoomIn ).justUp() )
						{
							if( mCurrentModuleSize < mPlacedModuleType.getMaxSize() )
							{
								mCurrentModuleSize++;
							}
						}

						// Checked separately from the left click, so a right release cancels
						// placement even in a frame where the size changed.
						if( Input.GetMouseButtonUp( 1 ) )
						{
							cancelModulePlacement();
						}
						break;

					case Mode.PlacingComponent:
						tryPlaceComponent();

						if( Input.GetMouseButtonUp( 0 ) )
						{
							// An invalid click, or a click before any ghost exists, cancels
							// placement with an error sound and a hint instead of placing.
							if( mPlacedComponent != null && mPlacedComponent.isValidPosition() )
							{
								placeComponent();
							}
							else
							{
								AudioPlayer.getInstance().play( SoundList.getInstance().ButtonClickWrong );
								cancelComponentPlacement();
								addToast( StringList.get( "hint_placement_invalid" ) );
							}
						}
						else if( Input.GetMouseButtonUp( 1 ) )
						{
							cancelComponentPlacement();
						}
						break;
				}
			}
		}

		/// <summary>
		/// Enters PlacingModule for the given type. Camera zoom is locked so the zoom input changes
		/// module size instead, the selection and menu are cleared, and a combined hint is shown
		/// until removeToast clears it at the end of placement.
		/// </summary>
		private void startPlacingModule( ModuleType type )
		{
			CameraManager.getInstance().lockZoom();

			Selection.clear();
			mMode = Mode.PlacingModule;
			mPlacedModuleType = type;
			mSelectionCooldown = 0.25f;
			mCurrentModuleSize = type.getDefaultSize();

			mMenuSystem.setMenuNone();

			string text = string.Empty;

			// The size hint only appears for types with more than one size.
			if( mPlacedModuleType.getMaxSize() != mPlacedModuleType.getMinSize() )
			{
				text += StringList.get( "hint_placement_size", KeyBindingManager.getInstance().getCameraZoomDescription() ) + "\n";
			}

			// The exterior or interior hint is skipped while no construction exists yet.
			if( Construction.getCount() > 0 )
			{
				if( mPlacedModuleType.isExterior() )
				{
					text += StringList.get( "hint_placement_exterior" ) + "\n";
				}
				else
				{
					text += StringList.get( "hint_placement_interior" ) + "\n";
				}
			}

			// ModuleType.FlagMine selects the mine hint; the flag's meaning is defined by ModuleType.
			if( mPlacedModuleType.hasFlag( ModuleType.FlagMine ) )
			{
				text += StringList.get( "hint_placement_mine" ) + "\n";
			}

			// Trim drops the trailing newline left by the last hint line; with no hint lines no
			// toast is shown.
			if( text.Length > 0 )
			{
				addToast( text.Trim(), float.MaxValue );
			}

			if( inTutorial() )
			{
				mTutorialManager.onPlacingModuleStart( type );
			}
		}

		/// <summary>
		/// Does nothing when no ghost exists yet, that is when the cursor has not hit terrain, so
		/// the mode stays PlacingModule. A valid ghost is set down at floor height (the ghost
		/// hovers 0.1 above it) and handed over as a real placement; an invalid one is destroyed.
		/// Both outcomes end placement.
		/// </summary>
		private void placeModule()
		{
			if( mActiveModule != null )
			{
				if( mActiveModule.isValidPosition() )
				{
					mActiveModule.setPositionY( TerrainGenerator.getInstance().getFloorHeight() );
					mActiveModule.onUserPlaced();
					mActiveModule.playSound( SoundList.getInstance().ConstructionPlace );
					mCost = null;

					onModulePlacementEnd();
				}
				else
				{
					AudioPlayer.getInstance().play( SoundList.getInstance().ButtonClickWrong );

					mActiveModule.destroy();
					onModulePlacementEnd();
					addToast( StringList.get( "hint_placement_invalid" ) );
				}
			}
		}

		private void cancelModulePlacement()
		{
			if( mActiveModule != null )
			{
				mActiveModule.destroy();
			}
			onModulePlacementEnd();
		}

		/// <summary>
		/// Common exit from module placement: unlocks zoom, drops the ghost reference, returns to
		/// Idle with the build menu and removes the hint toast.
		/// </summary>
		private void onModulePlacementEnd()
		{
			CameraManager.getInstance().unlockZoom();

			mActiveModule = null;
			mMode = Mode.Idle;
			mCost = null;
			mMenuSystem.setBuildMenu();
			removeToast();

			if( inTutorial() )
			{
				mTutorialManager.onPlacingModuleEnd();
			}
		}

		/// <summary>
		/// Only acts when the selection is a Module. The camera focuses on it with 10 units beyond
		/// its radius and its roof is hidden while editing.
		/// </summary>
		private void startEditingModule()
		{
			mActiveModule = Selection.getSelected() as Module;
			if( mActiveModule != null )
			{
				mMenuSystem.setEditMenu( mActiveModule );
				mMode = Mode.EditingModule;

				Construction construction = Selection.getSelectedConstruction();
				CameraManager.getInstance().focusOnPosition( construction.getPosition(), construction.getRadius() + 10.0f );
				construction.setRenderTop( false );
			}
		}

		/// <summary>
		/// Expects mActiveModule to be the edited module. Any component being placed is cancelled
		/// first, because onComponentPlacementEnd sets the mode to EditingModule; Idle is set
		/// afterwards. The roof goes back to the global setting.
		/// </summary>
		private void endEditingModule()
		{
			cancelComponentPlacement();

			mActiveModule.setRenderTop( mRenderTops );

			CameraManager.getInstance().unfocus();

			mMenuSystem.setActionMenu();
			mMode = Mode.Idle;
			mCost = null;
			mActiveModule = null;
		}

		/// <summary>
		/// Replaces any ghost from an earlier component placement; the new ghost is created only
		/// when the cursor reaches an interior floor.
		/// </summary>
		private void startPlacingComponent( ComponentType componentType )
		{
			if( mPlacedComponent != null )
			{
				cancelComponentPlacement();
			}

			mMode = Mode.PlacingComponent;
			mPlacedComponentType = componentType;
			mPlacedComponent = null;

			if( inTutorial() )
			{
				addToast( StringList.get( "hint_component_placement_tutorial" ), float.MaxValue );
			}
			else
			{
				addToast( StringList.get( "hint_component_placement" ), float.MaxValue );
			}
		}

		/// <summary>
		/// Expects a valid ghost. It is added to the edited module and placed. While Shift is held
		/// outside the tutorial, the component type is saved before onComponentPlacementEnd clears
		/// the fields and placement restarts with the same type.
		/// </summary>
		private void placeComponent()
		{
			mPlacedComponent.setPositionY( mPlacedComponent.getParentConstruction().getFloorPosition().y ); // Should be snapped to 0 = terrain height anyway
			mActiveModule.addComponent( mPlacedComponent );
			mPlacedComponent.onUserPlaced();
			mPlacedComponent.playSound( SoundList.getInstance().ComponentPlace );

			bool holdingShift = Input.GetKey( KeyCode.LeftShift ) || Input.GetKey( KeyCode.RightShift );
			ComponentType nextPlacedComponentType = null;
			if( holdingShift && mPlacedComponent != null && !inTutorial() )
			{
				nextPlacedComponentType = mPlacedComponent.getComponentType();
			}

			onComponentPlacementEnd();

			if( nextPlacedComponentType != null )
			{
				startPlacingComponent( nextPlacedComponentType );
			}
		}

		private void cancelComponentPlacement()
		{
			if( mPlacedComponent != null )
			{
				mPlacedComponent.destroy();
			}

			onComponentPlacementEnd();
		}

		/// <summary>
		/// Returns to EditingModule rather than Idle, since components are only placed inside a
		/// module being edited.
		/// </summary>
		private void onComponentPlacementEnd()
		{
			mCost = null;
			mMode = Mode.EditingModule;
			mPlacedComponent = null;
			mPlacedComponentType = null;
			removeToast();
		}

		/// <summary>
		/// Casts the cursor ray against characters, components, and ships, constructions and
		/// resources, and selects the nearest hit; in EditingModule only components of the edited
		/// module are candidates. Afterwards the menu and info panel are brought in line with the
		/// selection and the tutorial is told.
		/// </summary>
		private void updateSelection()
		{
			PerformanceTimer prof = new PerformanceTimer();
			prof.start();
			List<SelectionInfo> infos = new List<SelectionInfo>();

			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			if( mMode != Mode.EditingModule )
			{
				float distance;
				Character character = Character.selectionCast( ray, out distance );
				if( character != null )
				{
					infos.Add( new SelectionInfo( character, distance ) );
				}

				ConstructionComponent component = ConstructionComponent.selectionCastAll( ray, out distance );
				if( component != null )
				{
					infos.Add( new SelectionInfo( component, distance ) );
				}

				RaycastHit hit;
				if( Physics.Raycast( ray, out hit, float.PositiveInfinity, 4267008 ) &&
					hit.collider != null )
				{
					// Ships and constructions are looked up by the hit collider's root object;
					// resources by the collider's direct parent.
					GameObject gameObject = hit.collider.gameObject;
					GameObject parentObject = gameObject.transform.root.gameObject;

					if( parentObject != null )
					{
						Ship ship = Ship.find( parentObject );
						if( ship != null )
						{
							infos.Add( new SelectionInfo( ship, hit.distance ) );
						}

						Construction construction = Construction.find( parentObject );
						if( construction != null )
						{
							infos.Add( new SelectionInfo( construction, hit.distance ) );
						}

						// For resources, hit collider's parent (due to physics proxy)
						if( gameObject.transform.parent != null )
						{
							Resource resource = Resource.find( gameObject.transform.parent.gameObject );
							if( resource != null )
							{
								infos.Add( new SelectionInfo( resource, hit.distance ) );
							}
						}
					}
				}
			}
			else
			{
				float distance;
				ConstructionComponent component = mActiveModule.componentSelectionCast( ray, out distance );
				if( component != null )
				{
					infos.Add( new SelectionInfo( component, distance ) );
				}
			}

			if( infos.Count == 0 )
			{
				Selection.clear();
			}
			else
			{
				// Compare and select the closest
				int selectionCount = infos.Count;
				float closestDistance = float.PositiveInfinity;
				Selectable closestSelectable = null;
				for( int i = 0; i < selectionCount; ++i )
				{
					float distance = infos[i].getDistance();
					if( distance < closestDistance )
					{
						closestSelectable = infos[i].getSelectable();
						closestDistance = distance;
					}
				}

				if( closestSelectable != null )
				{
					if( closestSelectable.isSelected() )
					{
						Selection.clear();
					}

					closestSelectable.setSelected( true );
					closestSelectable.playSound( SoundList.getInstance().ConstructionSelect );
				}
			}

			// Selecting a merchant ship that can trade opens its trade window straight away.
			MerchantShip merchantShip = Selection.getSelected() as MerchantShip;
			if( merchantShip != null && merchantShip.canTrade() )
			{
				mGameGui.setWindow( new GuiMerchantWindow( merchantShip ) );
			}

			// With nothing selected the menu falls back to the edit menu or the main menu;
			// otherwise a new info panel is built for the selection.
			if( Selection.getSelected() == null )
			{
				if( mMode == Mode.EditingModule )
				{
					mMenuSystem.setEditMenu( mActiveModule );
				}
				else
				{
					mMenuSystem.setMainMenu();
				}
				mInfoPanel = null;
			}
			else
			{
				mInfoPanel = new GuiInfoPanel( Selection.getSelected() );
				mMenuSystem.setActionMenu(); // No alternative for characters yet, just update the menu anyway
			}

			// Update tutorial with selection
			if( inTutorial() )
			{
				mTutorialManager.onSelectionUpdated();
			}
			prof.check( "Updating selection", 2 );
		}

		/// <summary>
		/// Moves the ghost module to the terrain point under the cursor, within 150 units. The
		/// ghost and its cost are created on the first hit and rebuilt when the size index changes;
		/// validity comes from canPlaceModule and, in the tutorial, from the preset position check.
		/// </summary>
		private void tryPlaceModule()
		{
			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			const int MASK = Constants.LayerMaskTerrain;
			if( Physics.Raycast( ray, out hit, 150.0f, MASK ) )
			{
				float size = Module.ValidSizes[mCurrentModuleSize];

				// Create ghost module if there isn't one
				if( mActiveModule == null )
				{
					mActiveModule = Module.create( hit.point, mCurrentModuleSize, mPlacedModuleType );
					mActiveModule.setRenderTop( mRenderTops );
					mActiveModule.setValidPosition( false ); // Needed to force changed zOffset later
					mCost = mActiveModule.calculateCost();
				}

				if( mCurrentModuleSize != mActiveModule.getSizeIndex() )
				{
					mActiveModule.changeSize( mCurrentModuleSize );
					mCost = mActiveModule.calculateCost();
					mActiveModule.setValidPosition( false ); // Needed to force changed zOffset later
				}

				bool validPosition = mActiveModule.canPlaceModule( hit.point, hit.normal, size );

				if( inTutorial() )
				{
					snapToTutorialPosition( ref hit, ref validPosition );
				}

				Vector3 placementPosition = hit.point;
				float floorHeight = TerrainGenerator.getInstance().getFloorHeight();
				placementPosition.y = floorHeight;

				// Set module position and validity only if something has changed to avoid
				// calling GameObject.SetActive and similar performance heavy functions every frame
				if( !mActiveModule.isValidPosition() ||
					validPosition ||
					( placementPosition - mActiveModule.getPosition() ).magnitude > 5.0f ) // Handles Exterior / ground positions changes when module is valid
				{
					mActiveModule.setValidPosition( validPosition );
					mActiveModule.setPosition( placementPosition );
				}
				// Set every frame: the ghost hovers 0.1 above the floor until placeModule sets it
				// to floor height.
				mActiveModule.setPositionY( floorHeight + 0.1f );
			}
		}

		/// <summary>
		/// When the tutorial has a preset for this module type, the placement is valid only at the
		/// preset size and within 1 unit on x and z of the preset, in which case the hit point
		/// snaps onto the preset. It reports the module's stored validity, which tryPlaceModule
		/// updates only after this call.
		/// </summary>
		private void snapToTutorialPosition( ref RaycastHit hit, ref bool validPosition )
		{
			int sizeIndex = mCurrentModuleSize;
			Vector3 position;
			if( mTutorialManager.isModuleTypePreset( mActiveModule.getModuleType(), out sizeIndex, out position ) )
			{
				// Snap it!
				Vector3 xzOffset = position - hit.point;
				xzOffset.y = 0.0f;
				if( mCurrentModuleSize != sizeIndex || xzOffset.sqrMagnitude > 1.0f )
				{
					validPosition = false;
				}
				else
				{
					hit.point = position;
				}
			}

			mTutorialManager.onPlacingModuleUpdate( mActiveModule.isValidPosition() );
		}

		/// <summary>
		/// Moves the ghost component to the interior floor under the cursor, within 100 units;
		/// validity is checked after the move, and the ghost is then raised 0.1 above the module
		/// floor.
		/// </summary>
		private void tryPlaceComponent()
		{
			Ray ray = Camera.main.ScreenPointToRay( Input.mousePosition );
			RaycastHit hit;
			const int MASK = Constants.LayerMaskInteriorFloors;
			if( Physics.Raycast( ray, out hit, 100.0f, MASK ) )
			{
				Module module = mActiveModule;

				// Create ghost component if there isn't one
				if( mPlacedComponent == null )
				{
					mPlacedComponent = ConstructionComponent.create( module, mPlacedComponentType );
					mPlacedComponent.setRotation( module.getTransform().localRotation.y );
					mCost = mPlacedComponent.calculateCost();
				}

				mPlacedComponent.setPosition( hit.point );
				mPlacedComponent.setValidPosition( module.canPlaceComponent( mPlacedComponent ) );
				mPlacedComponent.setPositionY( mPlacedComponent.getParentConstruction().getFloorPosition().y + 0.1f );
			}
		}

		public bool shouldRenderTops()
		{
			return mRenderTops;
		}

		/*
		* Menu callbacks: These are called from the menu via GuiButton, the callbacks are points to these methods
		*/
		public void onButtonBuildModule( object parameter )
		{
			startPlacingModule( parameter as ModuleType );
		}

		public void onButtonEdit( object parameter )
		{
			startEditingModule();
		}

		public void onButtonPlaceComponent( object parameter )
		{
			startPlacingComponent( parameter as ComponentType );
		}

		public void onButtonCancelEdit( object parameter )
		{
			endEditingModule();
		}

		/// <summary>
		/// Links the selected module with the link target and returns to the main menu. The sound
		/// is played before clearSelection, while Selection.getSelected still returns the source.
		/// </summary>
		public void onButtonLink( object parameter )
		{
			if( mMode == Mode.Idle )
			{
				if( Selection.isLinkable() )
				{
					// Only supports modules right now
					Module.linkModules( Selection.getSelected() as Module, Selection.getLinkTarget() as Module, mRenderTops );

					mMenuSystem.setMainMenu();
					Selection.getSelected().playSound( SoundList.getInstance().ConnectionPlace );
					clearSelection();
				}
			}
		}

		private void clearSelection()
		{
			Selection.clear();
			mInfoPanel = null;
			mMenuSystem.setMainMenu();
		}

		/// <summary>
		/// Recycling asks for confirmation only when it would return resources; otherwise the
		/// object is recycled at once.
		/// </summary>
		public void onButtonRecycle( object parameter )
		{
			bool isDeleteable;
			if( Selection.isDeleteable( out isDeleteable ) && isDeleteable )
			{
				Selectable selectable = Selection.getSelected();
				if( selectable != null )
				{
					ResourceAmounts resources = Selection.getSelected().calculateRecycleAmounts();

					if( resources != null && resources.getCount() > 0 )
					{
						mGameGui.setWindow( new GuiConfirmWindow( StringList.get( "confirm_recycle" ), onRecycle, null, resources, GuiConfirmItem.FlagSilentYes ) );
					}
					else
					{
						onRecycle( null );
					}
				}
			}
		}

		/// <summary>
		/// Toggling roofs is ignored while paused.
		/// </summary>
		public void onButtonRenderTops( object parameter )
		{
			if( !TimeManager.getInstance().isPaused() )
			{
				mRenderTops = !mRenderTops;
				setRenderTops( mRenderTops );
				AudioPlayer.getInstance().play( mRenderTops ? SoundList.getInstance().RoofsOn : SoundList.getInstance().RoofsOff );
			}
		}

		/// <summary>
		/// Replaces any current toast; the default lasts 3 seconds, and callers pass float.MaxValue
		/// for hints that stay until removeToast.
		/// </summary>
		private void addToast( string text, float timeLeft = 3.0f )
		{
			mToast = new GuiToast( text, timeLeft );
		}

		private void removeToast()
		{
			mToast = null;
		}

		/// <summary>
		/// The toast shows the resulting scale, so a scale of 2 ends with x2.
		/// </summary>
		private void increaseSpeed()
		{
			TimeManager.getInstance().increaseSpeed();

			if( mTutorialManager != null )
			{
				mTutorialManager.onIncreaseSpeed();
			}

			addToast( StringList.get( "speed_set" ) + " x" + TimeManager.getInstance().getTimeScale() );
		}

		private void decreaseSpeed()
		{
			TimeManager.getInstance().decreaseSpeed();

			addToast( StringList.get( "speed_set" ) + " x" + TimeManager.getInstance().getTimeScale() );
		}

		public void onButtonFaster( object parameter )
		{
			increaseSpeed();
		}

		public void onButtonSlower( object parameter )
		{
			decreaseSpeed();
		}

		/// <summary>
		/// The window is closed and the request cleared after the attempt whether or not the save
		/// succeeded.
		/// </summary>
		private void checkSaveGame()
		{
			if( mSavePath != null )
			{
				saveGame( mSavePath );

				mGameGui.setWindow( null );
				mSavePath = null;
			}
		}

		/// <summary>
		/// The recycle sound is played before the deletion, while the object still exists. The menu
		/// then falls back to the edit menu when editing a module.
		/// </summary>
		public void onRecycle( object parameter )
		{
			Selectable selectable = Selection.getSelected();
			if( selectable != null )
			{
				selectable.playSound( SoundList.getInstance().ConstructionRecycle );
			}
			Selection.deleteSelected();

			if( mMode == Mode.EditingModule )
			{
				mMenuSystem.setEditMenu( mActiveModule );
			}
			else
			{
				mMenuSystem.setMainMenu();
			}

			mInfoPanel = null;

			// Close info window if one is open
			mGameGui.setWindow( null );
		}

		/// <summary>
		/// Quick save keeps any open window; onSaveGame closes the game menu first. Both write
		/// later, in onEndOfFrame.
		/// </summary>
		public void onQuickSave( object parameter )
		{
			if( isSaveAllowed() )
			{
				mSavePath = SaveData.getQuicksavePath();
			}
		}

		public void onSaveGame( object parameter )
		{
			if( isSaveAllowed() )
			{
				mGameGui.setWindow( null );
				mSavePath = SaveData.getSavePath();
			}
		}

		private void onExitGamePrompt( object parameter )
		{
			mGameGui.setWindow( null );
			mGameGui.setWindow( new GuiConfirmExitGameWindow( onExitGameForReal ) );
		}

		private void onExitGameForReal( object parameter )
		{
			GameManager.getInstance().setGameStateTitle();
		}

		private void onReturnToGame( object parameter )
		{
			mGameGui.setWindow( null );
		}

		private void onCycleMiniPanel( object parameter )
		{
			AudioPlayer.getInstance().play( SoundListMenu.getInstance().ButtonClickMenuSwitch );

			mGameGui.cyclePanels();

			updateMiniPanelVisibility();
		}

		/// <summary>
		/// A general panel that already exists is kept, while the resource panel is rebuilt on
		/// every call.
		/// </summary>
		private void updateMiniPanelVisibility()
		{
			// GameGui.FlagMiniPanelGeneral shows the general panel with a small resource panel of 5 beside it. GameGui.FlagMiniPanelResources
			// on its own shows a wider resource panel of 7. When neither is visible, the previous
			// panels are left as they are.
			if( mGameGui.isMiniPanelVisible( GameGui.FlagMiniPanelGeneral ) )
			{
				if( mGeneralPanel == null )
				{
					mGeneralPanel = new GuiGeneralPanel();
				}

				if( mGameGui.isMiniPanelVisible( GameGui.FlagMiniPanelResources ) )
				{
					mGuiResourcePanel = new GuiResourcePanel( 5, GuiStyles.getIconSize() );
				}
				else
				{
					mGuiResourcePanel = null;
				}
			}
			else if( mGameGui.isMiniPanelVisible( GameGui.FlagMiniPanelResources ) )
			{
				mGeneralPanel = null;
				mGuiResourcePanel = new GuiResourcePanel( 7, 0.0f );
			}
		}

		/// <summary>
		/// Toggles the game menu; whether its save button is enabled is decided when the menu
		/// opens.
		/// </summary>
		public void onGameMenu( object parameter )
		{
			if( mGameGui.getWindow() is GuiGameMenu )
			{
				mGameGui.setWindow( null );
			}
			else
			{
				GuiGameMenu window = new GuiGameMenu();
				window.addButton( "save_game", onSaveGame, isSaveAllowed() );
				window.addButton( "exit_game", onExitGamePrompt );
				window.addButton( "return_to_game", onReturnToGame );
				mGameGui.setWindow( window );
			}
		}

		/// <summary>
		/// The game menu is the only open window that still allows saving.
		/// </summary>
		public bool isSaveAllowed()
		{
			return !mGameOver && !inTutorial() &&
				( !mGameGui.isWindowVisible() || mGameGui.getWindow() is GuiGameMenu ) &&
				!CameraManager.getInstance().isCinematic();
		}

		private void onDebugMenu( object parameter )
		{
			DebugManager.getInstance().toggle();
		}

		private void onConsole( object parameter )
		{
		}

		/// <summary>
		/// A null parameter means the root help item and toggles the window; a help id always opens
		/// that item, passing the id currently shown so the window can refer back to it.
		/// </summary>
		public void onHelp( object parameter )
		{
			string helpId = parameter == null ? "help" : ( parameter as string );

			GuiWindow window = mGameGui.getWindow();
			if( window is GuiHelpWindow && parameter == null )
			{
				// Close window if user presses help while help is open already
				mGameGui.setWindow( null );
			}
			else
			{
				string currentHelpId = null;
				if( window != null && window is GuiHelpWindow )
				{
					currentHelpId = ( window as GuiHelpWindow ).getHelpItemId();
				}

				mGameGui.setWindow( new GuiHelpWindow( HelpManager.getInstance().findItem( helpId ), onHelp, currentHelpId ) );
			}
		}

		/// <summary>
		/// Close camera can only start from Idle; the game speed is reset to normal when it starts.
		/// </summary>
		public void onCloseCamera( object parameter )
		{
			if( mMode == Mode.Idle )
			{
				mMode = Mode.CloseCamera;
				CameraManager.getInstance().setCinematic( new CloseCameraCinematic( parameter as Selectable, mRenderTops ) );

				TimeManager.getInstance().setNormalSpeed();
			}
		}

		/// <summary>
		/// Must only be called while the active cinematic is a CloseCameraCinematic, since the cast
		/// result is used directly.
		/// </summary>
		public void endCloseCamera()
		{
			mMode = Mode.Idle;
			( CameraManager.getInstance().getCinematic() as CloseCameraCinematic ).finish();

			Selection.clear();
		}

		/// <summary>
		/// Posts an important log message whose click opens the milestone cinematic.
		/// </summary>
		private void onMilestone( object parameter )
		{
			Milestone milestone = (Milestone)parameter;
			string text = StringList.get( "milestone_x_reached", milestone.getName() );
			MessageLog.getInstance().addMessage( new Message( text, ResourceList.StaticIcons.Milestone, onMilestoneMessageClick, parameter, Message.FlagImportant ) );
		}

		private void onTech( object parameter )
		{
			Tech tech = (Tech)parameter;
			string text = StringList.get( "tech_x_acquired", tech.getName() );
			MessageLog.getInstance().addMessage( new Message( text, ResourceList.StaticIcons.Tech, onTechMessageClick, parameter, Message.FlagImportant ) );
		}

		/// <summary>
		/// Ignored outside Idle so it cannot interrupt placement, editing or close camera.
		/// </summary>
		private void onMilestoneMessageClick( object parameter )
		{
			if( mMode == Mode.Idle )
			{
				Milestone milestone = (Milestone)parameter;
				CameraManager.getInstance().setCinematic( new MilestoneCinemetic( milestone, mRenderTops ) );
			}
		}

		private void onTechMessageClick( object parameter )
		{
			mGameGui.setWindow( new GuiTechsWindow() );
		}

		/// <summary>
		/// The event is passed as the callback parameter so onEventAccepted receives it back.
		/// </summary>
		private void onTransmissionMessageClick( object parameter )
		{
			VisitorEvent visitorEvent = (VisitorEvent)parameter;
			mGameGui.setWindow( new GuiTransmissionWindow( visitorEvent, onEventAccepted, parameter ) );
		}

		private void onEventAccepted( object parameter )
		{
			VisitorEventManager.getInstance().onEventAccepted( (VisitorEvent)parameter );
			mGameGui.setWindow( null );
		}

		private void onGridsControls( object parameter )
		{
			toggleWindow<GuiGridWindow>();
		}

		public void toggleWindow<T>( object parameter = null ) where T : GuiWindow, new()
		{
			mGameGui.toggleWindow<T>( parameter );
		}

		public void onPanelCallback( object window )
		{
			mGameGui.toggleWindow( (GuiWindow)window );
		}

		public override bool shouldShowLoadingScreen()
		{
			return true;
		}

		public override float getLoadingWaitTime()
		{
			return 1.1f;
		}

		/// <summary>
		/// Shows the tutorial's current message as a window, drops the tutorial toast, leaves
		/// module editing and switches to the main menu.
		/// </summary>
		public void onTutorialMessage( object message )
		{
			mGameGui.setWindow( new GuiTutorialMessage( mTutorialManager.getTitle(), mTutorialManager.getMessage(), mTutorialManager.getIcon(), onTutorialMessageClicked ) );
			mTutorialToast = null;
			if( mMode == Mode.EditingModule )
			{
				endEditingModule();
			}
			mMenuSystem.setMainMenu();
		}

		/// <summary>
		/// The action hint stays until the next tutorial message clears it.
		/// </summary>
		public void onTutorialAction( object message )
		{
			mTutorialToast = new GuiToast( (string)message, float.MaxValue );
		}

		public void onTutorialMessageClicked( object message )
		{
			mGameGui.setWindow( null );
			mTutorialManager.onMessageClicked( null );
		}

		/// <summary>
		/// Disables saving in the menu and shows the game-over window.
		/// </summary>
		private void onGameOver()
		{
			mGameOver = true;
			mMenuSystem.setSetSaveGameAllowed( false );
			mGameGui.setWindow( new GuiGameOverWindow( onWindowCancel,
				StringList.get( "game_over_title" ),
				StringList.get( "game_over_text" )
				) );
		}

		/// <summary>
		/// A Done status records the challenge in the profile, saves the profile and checks
		/// achievements; every other finished status shows the failure window.
		/// </summary>
		private void onChallengeOver()
		{
			mChallengeOver = true;
			if( mChallengeStatus == ChallengeStatus.Done )
			{
				Challenge challenge = ChallengeManager.getInstance().getCurrentChallenge();
				Profile.getInstance().addChallenge( challenge.getId() );
				Profile.getInstance().save();

				ServerInterfaceManager.getInstance().checkAllAchievements();
				mGameGui.setWindow( new ChallengeOverWindow(
					onWindowCancel,
					StringList.get( "challenge_done_title" ),
					challenge.getDoneDescription()
				) );
			}
			else
			{
				mGameGui.setWindow( new ChallengeOverWindow(
					onWindowCancel,
					StringList.get( "challenge_failed_title" ),
					StringList.get( "challenge_failed_text" )
				) );
			}
		}

		public bool inTutorial()
		{
			return mTutorialManager != null;
		}

		/// <summary>
		/// The counter only advances while saving is allowed, no window is open and the game is not
		/// paused, and it keeps its value while blocked. Once it passes 900 unscaled seconds a save
		/// is requested and the counter restarts from zero.
		/// </summary>
		private void updateAutoSave( float unscaledTimeStep )
		{
			if( isSaveAllowed() && mGameGui.getWindow() == null && !TimeManager.getInstance().isPaused() )
			{
				mTimeSinceAutosave += unscaledTimeStep;
				if( mTimeSinceAutosave > 900.0f ) // Ever 15 minutes
				{
					mSavePath = SaveData.getAutosavePath();
					mTimeSinceAutosave = 0.0f;
				}
			}
		}

		/// <summary>
		/// In Idle, switches to the action menu when the built construction or one of its links is
		/// selected, so the menu reflects the new state.
		/// </summary>
		public void onConstructionBuilt( object parameter )
		{
			if( mMode == Mode.Idle )
			{
				Construction construction = (Construction)parameter;
				int count = construction.getLinkCount();

				for( int i = 0; i < count; i++ )
				{
					if( construction.isSelected() )
					{
						mMenuSystem.setActionMenu();
						break;
					}

					if( construction.getLink( i ).isSelected() )
					{
						mMenuSystem.setActionMenu();
						break;
					}
				}
			}
		}
	}
}
