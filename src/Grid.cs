using System.Collections.Generic;
using UnityEngine;

namespace Planetbase
{
	// A grid represents any number of structures that are connected to each other
	public class Grid
	{
		private const int FlagBuiltOnly = (1<<0);	// Exclude structures that aren't currently built
		private const int FlagInteriorOnly = (1<<1); // Exclude structures that are located on the exterior (a.k.a. don't pass through the airlock)

		private float mTimeToCalculateBalance;

		// Constructions that belong to this grid
		private HashSet<Construction> mConstructions = new HashSet<Construction>();

		// Data for resources in this grid (like power and water)
		private GridResourceData[] mData = { new GridResourceData(), new GridResourceData() };

		// The complete set of grids that exists in the world
		private static List<Grid> mGrids = new List<Grid> ();

		private static PerformanceTimer mPerformanceTimer = new PerformanceTimer("Grid Calculation", 0);
		private static PerformanceTimer mConnectionsTimer = new PerformanceTimer("Grid Connections", 0);
		
		// calculate the entire grid layout
		public void calculate(Construction startingConstruction)
		{
			if (!mGrids.Contains(this))
			{
				mGrids.Add(this);
			}

			// Only a warning is logged for a construction with no links; the walk still runs and
			// then yields a grid of just this construction.
			if (startingConstruction.getLinks().Count == 0)	// Assuming a grid only uses links, and not Next or Previous connections (similar but different)
			{
				Debug.LogError("Trying to generate grid for construction with 0 links: " + startingConstruction.getName());
			}

			mPerformanceTimer.start();
			// Only built structures are walked, so an unbuilt link splits the network into
			// separate grids until it is finished.
			mConstructions = calculateGrid(startingConstruction, null, FlagBuiltOnly);
			foreach (Construction construction in mConstructions)
			{
				construction.setGrid(this);
			}
			// The balance is recomputed at once here, unlike requestCalculateBalance which delays
			// it by two seconds.
			calculateBalance();
			mPerformanceTimer.check("Calculating grid", 3000);
		}

		// Finds whether a Construction is a key part of one or more sub-grids
		private static bool isSplitter(Construction construction, int flags)
		{
			if (construction.getLinkCount() > 0)
			{
				Construction secondConstruction = null;
				if ((flags & FlagBuiltOnly) != 0)
				{
					if ((flags & FlagInteriorOnly) != 0)
					{
						secondConstruction = construction.getBuiltInteriorLink();					
					}
					else
					{
						secondConstruction = construction.getBuiltLink();					
					}
				}
				else
				{
					if ((flags & FlagInteriorOnly) != 0)
					{
						secondConstruction = construction.getInteriorLink();				
					}
					else
					{
						secondConstruction = construction.getLink(0);										
					}
				}
				
				if (secondConstruction != null)
				{
					// The first count includes the construction itself, so when nothing is split
					// the second walk, which excludes it, finds exactly one fewer. Example: 6
					// reachable from the start means 5 must be reachable from the neighbour
					// without passing back through it.
					int baseConstructions = calculateGrid(construction, null, flags).Count;
					int secondaryConstructions = calculateGrid(secondConstruction, construction, flags).Count;

					// If we can't see our neighbor when starting from the first structure, but
					// our neighbor can still see all of the other structures, the first structure is a splitter
					// Example: marked X
					/*
					 * I(x)-I(x)
					 *        |
					 *       I(x)-I
					 *        |
					 *       I-I-I
					 */
					return secondaryConstructions != baseConstructions - 1;
				}
			}

			return false;
		}

		/// <summary>
		/// Interior structures are tested first with exterior links dropped, then on the whole
		/// graph. Any pass that finds a split makes the construction a splitter.
		/// </summary>
		public static bool isSplitterConstruction(Construction construction)
		{
			if (construction.getLinkCount() == 0)
			{
				return false;
			}

			if (construction.getLocation() == Location.Interior)
			{
				// First, check on the major link
				if (isSplitter(construction, FlagBuiltOnly | FlagInteriorOnly))
				{
					return true;
				}

				// Second, check graph without the major link
				if (isSplitter(construction, FlagInteriorOnly))
				{
					return true;
				}
			}

			// And now the whole thing
			if (isSplitter(construction, FlagBuiltOnly))
			{
				return true;
			}

			// Just in case the structure shouldn't be built right now...
			if (isSplitter(construction, 0))
			{
				return true;
			}

			return false;
		}

		public static bool isGridConnected(bool builtOnly = false)
		{
			Construction construction = Construction.getFirst();
			if (construction != null)
			{
				// Connected only when one walk from the first construction reaches every
				// construction. With builtOnly, any unbuilt construction makes this false, because
				// the walk never adds it but it still counts toward getCount.
				return calculateGrid(Construction.getFirst(), null, builtOnly ? FlagBuiltOnly : 0).Count == Construction.getCount();
			}

			return false;
		}

		/// <summary>
		/// Breadth-first walk over links. The start is always in the result, even when it fails the
		/// flags. The excluded construction is never entered, which lets the splitter test see the
		/// graph without it.
		/// </summary>
		private static HashSet<Construction> calculateGrid(Construction startingConstruction, Construction excludedConstruction = null, int flags = 0)
		{
			mConnectionsTimer.start();
			
			// Store first pass locally so we don't modify it
			HashSet<Construction> allConstructions = new HashSet<Construction> ();
			allConstructions.Add(startingConstruction);

			// Store second pass (for use in iteration 2+)
			HashSet<Construction> nextConstructions = new HashSet<Construction> ();

			HashSet<Construction> sourceConstructions = new HashSet<Construction> ();
			sourceConstructions.Add(startingConstruction);
			while (sourceConstructions.Count > 0)
			{
				nextConstructions.Clear ();
				foreach (Construction construction in sourceConstructions)
				{
					// Add any neighbor links (if they aren't already in list)
					List<Construction> linkedConstructions = construction.getLinks();
					foreach (Construction linkedConstruction in linkedConstructions)
					{
						if (linkedConstruction != excludedConstruction)
						{
							bool valid = true;

							if ((flags & FlagBuiltOnly) != 0 && !linkedConstruction.isBuilt())
							{
								valid = false;
							}

							// Skip the exterior structures when passed to the grid calculator
							// Example: marked X
							/*
							 * Airlock
							 * x-I-I-I-I
							 *      |
							 * M(x)-I-I
							 */
							if ((flags & FlagInteriorOnly) != 0 && linkedConstruction.getLocation() == Location.Exterior)
							{
								valid = false;
							}

							// Checking allConstructions keeps any construction out of a later wave
							// once it is reached, so the loop ends when a wave adds nothing new,
							// even in cyclic layouts.
							if (valid && !allConstructions.Contains(linkedConstruction))
							{
								nextConstructions.Add(linkedConstruction);
							}
						}
					}
				}

				// Merge next constructions into all constructions list
				allConstructions.UnionWith(nextConstructions);

				// Swap things around
				HashSet<Construction> swap = sourceConstructions;
				// The old source set is reused as the next buffer and cleared at the top of the
				// loop, so no new set is allocated per wave.
				sourceConstructions = nextConstructions;
				nextConstructions = swap;
			}

			mConnectionsTimer.check("Calculating grid connectivity", 2000);

			return allConstructions;
		}

		public void update(float timeStep)
		{
			// Zero or less means no recalculation is pending, so idle grids do nothing here.
			if (mTimeToCalculateBalance > 0)
			{
				mTimeToCalculateBalance -= timeStep;
				if (mTimeToCalculateBalance <= 0)
				{
					calculateBalance();
				}
			}
		}

		public void requestCalculateBalance()
		{
			// We don't need multiple expensive calculations if there are already many being requested
			if (mTimeToCalculateBalance <= 0)
			{
				mTimeToCalculateBalance = 2.0f;
			}
		}

		public void calculateBalance()
		{
			mTimeToCalculateBalance = 0;
			calculateBalance(GridResource.Power);
			calculateBalance(GridResource.Water);
		}

		private void calculateBalance(GridResource gridResource)
		{
			HashSet<Construction> deficitStructures = new HashSet<Construction>();
			GridResourceData resourceData = getData(gridResource);
			float balance = 0;
			float generation = 0;
			float consumption = 0;
			foreach (Construction construction in mConstructions)
			{
				// Unbuilt, disabled and extremely damaged structures count neither as generation
				// nor as consumption, and they lose the resource outright.
				if (construction.isBuilt() && construction.isEnabled() && !construction.isExtremelyDamaged())
				{
					float resourceValue = getGeneration(construction, gridResource);
					balance += resourceValue;
					
					// Keep track of inflows and outflows
					if (resourceValue > 0.0f)
					{
						generation += resourceValue;
					}
					
					if (resourceValue < 0.0f)
					{
						consumption += -resourceValue;
					}
					
					// This reads the state from the previous calculation before resetting it to
					// true, so structures that were already short get warned about again.
					if (!isResourceAvailable(construction, gridResource))
					{
						deficitStructures.Add(construction);
					}
					setResourceAvailable(construction, gridResource, true);
				}
				else
				{
					// If it isn't built, there is no resource available to it
					setResourceAvailable(construction, gridResource, false);
				}
			}

			// A collector is searched for with the raw balance. Only when the balance is negative
			// and no store holds any resource are consumers shut down.
			Construction collector = findCollector(gridResource, balance);

			// Allocate resources deficits
			if (balance < 0 && collector == null)
			{
				// Grab resource-consuming structures and set as unavailable
				HashSet<Construction> deficitStructuresSubSet = new HashSet<Construction>();
				foreach (Construction construction in mConstructions)
				{
					// This sees every enabled consumer, including unbuilt ones, which were already
					// set unavailable above.
					if (getGeneration(construction, gridResource) < 0f && construction.isEnabled())
					{
						setResourceAvailable(construction, gridResource, false);

						if (!deficitStructures.Contains(construction))
						{
							deficitStructuresSubSet.Add(construction);
						}
					}
				}

				// Start filling up the shutdown structures until we've used all of the reported generation
				float resourceAvailable = generation;
				bool passRequired = true;
				while (passRequired)
				{
					passRequired = false;
					foreach (Construction construction in mConstructions)
					{
						if (getGeneration(construction, gridResource) < 0f && construction.isEnabled() && !isResourceAvailable(construction, gridResource))
						{
							foreach (Construction link in construction.getLinks())
							{
								if (isResourceAvailable(link, gridResource) || getGeneration(link, gridResource) > 0)
								{
									float requirement = -getGeneration(construction, gridResource);
									// Strictly less-than: a demand exactly equal to what is left
									// is not met. Example: with 5 left, a consumer needing 5 stays
									// off.
									if (requirement < resourceAvailable)
									{
										setResourceAvailable(construction, gridResource, true);
										if (deficitStructuresSubSet.Contains(construction))
										{
											// Remove from structures that are "deficit structures" but are getting electricity anyways
											deficitStructuresSubSet.Remove(construction);
										}
										resourceAvailable -= requirement;
										passRequired = true;
									}
									// Only the first qualifying link is considered. A consumer
									// that cannot be afforded is skipped, and the search moves to
									// the next consumer.
									break;
								}
							}
						}
					}
				}

				// Broadcast the message that there are deficit structures (only once while the condensed message is present)
				if (gridResource == GridResource.Water && !MessageLog.getInstance().contains(Message.StructuresNoWater) || gridResource == GridResource.Power && !MessageLog.getInstance().contains(Message.StructuresNoPower))
				{
					// All of the structures that aren't getting what they need show an alert, regardless of whether they still weren't getting something before or after the reallotment routine above
					HashSet<Construction> deficitStructuresAll = new HashSet<Construction>();
					deficitStructuresAll.UnionWith(deficitStructures);
					deficitStructuresAll.UnionWith(deficitStructuresSubSet);
					addMessage(deficitStructuresAll, gridResource);
				}
			}

			// Update resource data after the new balance is available
			resourceData.setCollector(collector);
			resourceData.setBalance(balance);
			resourceData.setGeneration(generation);
			resourceData.setConsumption(consumption);
		}

		private void addMessage(HashSet<Construction> deficitStructures, GridResource gridResource)
		{
			foreach (Construction construction in deficitStructures)
			{
				// Don't add basic warnings for some structures
				if (construction.shouldDisplayWarningMessages())
				{
					// Add message, either for power or water
					Message message = null;
					if (gridResource == GridResource.Power)
					{
						string messageString = StringList.get("message_structure_no_power", construction.getName());
						Texture2D texture = ResourceList.StaticIcons.PowerConsumption;
						message = new Message(messageString, texture, construction, Message.FlagPowerDown);
						message.setCondensedMessage(Message.StructuresNoPower);
					}
					else
					{
						string messageString = StringList.get("message_structure_no_water", construction.getName());
						Texture2D texture = ResourceList.StaticIcons.WaterConsumption;
						message = new Message(messageString, texture, construction, Message.FlagWarning);
						message.setCondensedMessage(Message.StructuresNoWater);
					}
					MessageLog.getInstance().addMessage(message);
				}
			}
		}

		// Finds a storage structure that can take up the current imbalance
		private Construction findCollector(GridResource gridResource, float balance)
		{
			foreach (Construction construction in mConstructions)
			{
				// Don't use structures unless they are ready to save resources
				if (construction.isOperational())
				{
					float capacity = getResourceCapacity(construction, gridResource);
					if (capacity > 0)
					{
						float storedResource = getStoredResource(construction, gridResource);
						if ((storedResource > 0 && balance < 0) || (storedResource < capacity && balance > 0))
						{
							return construction;
						}
					}
				}
			}

			return null;
		}

		public Indicator getPowerGridIndicator()
		{
			// Use the first grid indicator found
			foreach (Construction construction in mConstructions)
			{
				if (construction.getPowerGridIndicator() != null)
				{
					return construction.getPowerGridIndicator();
				}
			}

			return null;
		}

		public Indicator getPowerStorageIndicator()
		{
			int power = 0;
			int capacity = 0;

			foreach(Construction construction in mConstructions)
			{
				// Only Modules contribute, so other constructions with storage are left out of
				// these totals.
				Module module = construction as Module;
				if (module != null)
				{
					power += module.getStoredPower();
					capacity += module.getPowerStorageCapacity();
				}
				
			}

			return new Indicator(StringList.get("power_storage"), ResourceList.StaticIcons.PowerStorage, IndicatorType.Storage, power, capacity);
		}
		
		public Indicator getWaterGridIndicator()
		{
			// Use the first grid indicator found
			foreach (Construction construction in mConstructions)
			{
				if (construction.getWaterGridIndicator() != null)
				{
					return construction.getWaterGridIndicator();
				}
			}
			
			return null;
		}
		
		public Indicator getWaterStorageIndicator()
		{
			int water = 0;
			int capacity = 0;
			
			foreach(Construction construction in mConstructions)
			{
				Module module = construction as Module;
				if (module != null)
				{
					water += module.getStoredWater();
					capacity += module.getWaterStorageCapacity();
				}
			}
			
			return new Indicator(StringList.get("water_storage"), ResourceList.StaticIcons.Water, IndicatorType.Storage, water, capacity);
		}

		private float getStoredResource(Construction construction, GridResource gridResource)
		{
			if (gridResource == GridResource.Power)
			{
				return construction.getStoredPower();
			}
			else if (gridResource == GridResource.Water)
			{
				return construction.getStoredWater();
			}
			return 0;
		}
		
		private float getResourceCapacity(Construction construction, GridResource gridResource)
		{
			if (gridResource == GridResource.Power)
			{
				return construction.getPowerStorageCapacity();
			}
			else if (gridResource == GridResource.Water)
			{
				return construction.getWaterStorageCapacity();
			}
			return 0;
		}

		private float getGeneration(Construction construction, GridResource gridResource)
		{
			if (gridResource == GridResource.Power)
			{
				return construction.getPowerGeneration();
			}
			else if (gridResource == GridResource.Water)
			{
				return construction.getWaterGeneration();
			}
			return 0;
		}
			
		private void setResourceAvailable(Construction construction, GridResource gridResource, bool available)
		{
			if (gridResource == GridResource.Power)
			{
				construction.setPower(available);
			}
			else if (gridResource == GridResource.Water)
			{
				construction.setHasWater(available);
			}
		}

		private bool isResourceAvailable(Construction construction, GridResource gridResource)
		{
			if (gridResource == GridResource.Power)
			{
				return construction.isPowered();
			}
			else if (gridResource == GridResource.Water)
			{
				return construction.hasWater();
			}
			return false;
		}

		public float getBalance(GridResource gridResource)
		{
			return getData(gridResource).getBalance();
		}

		public float getGeneration(GridResource gridResource)
		{
			return getData(gridResource).getGeneration();
		}
		
		public float getConsumption(GridResource gridResource)
		{
			return getData(gridResource).getConsumption();
		}

		public Construction getCollector(GridResource gridResource)
		{
			return getData(gridResource).getCollector();
		}
		
		private GridResourceData getData(GridResource gridResource)
		{
			// The array index follows the GridResource value, so mData holds one entry per
			// resource, in enum order. A new resource needs a new entry here.
			return mData[(int)gridResource];
		}

		public float getTotalPowerGeneration() 
		{
			return mData [(int)GridResource.Power].getGeneration ();
		}

		public void disableAllNolVitalConstructions()
		{
			foreach (Construction construction in mConstructions)
			{
				if (construction.isEnabled() && !construction.isVital())
				{
					construction.setEnabled(false);
				}
			}
		}
		
		public void enableAllConstructions()
		{
			foreach (Construction construction in mConstructions)
			{
				if (!construction.isEnabled())
				{
					construction.setEnabled(true);
				}
			}
		}

		public string getDescription()
		{
			// mData[0] is taken as the power entry, so the KW figure assumes Power is the first
			// GridResource value.
			string description = System.String.Concat(mConstructions.Count, " constructions, ", mData[0].getBalance(), "KW\n", mGrids.Count, " total grids\n");

			return description;
		}

		/// <summary>
		/// Charge fills stores in iteration order until the amount runs out. Anything left over
		/// when all stores are full is dropped.
		/// </summary>
		public void recharge(float amount)
		{
			foreach (Construction construction in mConstructions)
			{
				float capacity = construction.getPowerStorageCapacity();
				if (capacity > 0)
				{
					float usedSpace = capacity - construction.getStoredPower();
					if (usedSpace > 0)
					{
						float demand = Mathf.Min(amount, usedSpace);
						construction.storePower(demand);
						amount -= demand;

						if (amount <= 0)
						{
							break;
						}
					}
				}
			}
		}

		public static Grid getLargest()
		{
			Grid largestGrid = null;
			// Starting from zero makes an empty grid list, or grids with no constructions, return
			// null. Ties keep the earliest grid.
			int highScore = 0;
			for (int i = 0; i < mGrids.Count; i++)
			{
				int currentScore = mGrids[i].mConstructions.Count;
				if (currentScore > highScore)
				{
					highScore = currentScore;
					largestGrid = mGrids[i];
				}
			}

			return largestGrid;
		}

		public static void updateAll(float timeStep)
		{
			for (int i = 0; i < mGrids.Count; i++)
			{
				mGrids[i].update(timeStep);
			}
		}

		public static void clear()
		{
			mGrids.Clear();
		}
	}
}
