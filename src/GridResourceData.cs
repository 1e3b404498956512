/*
 * Stores the last computed figures for one grid resource: net balance, total generation, total
 * consumption, and the storage construction chosen as collector, which may be null. Setters
 * overwrite without validation, and getters return the stored values.
 */
namespace Planetbase
{
    public class GridResourceData
	{
		private float mBalance;
		private float mGeneration;
		private float mConsumption;
		private Construction mCollector;

		public void setBalance(float balance)
		{
			mBalance = balance;
		}

		public void setGeneration(float generation)
		{
			mGeneration = generation;
		}

		public void setConsumption(float consumption)
		{
			mConsumption = consumption;
		}

		public float getBalance()
		{
			return mBalance;
		}

		public float getConsumption()
		{
			return mConsumption;
		}
		
		public float getGeneration()
		{
			return mGeneration;
		}

		public void setCollector(Construction collector)
		{
			mCollector = collector;
		}
		
		public Construction getCollector()
		{
			return mCollector;
		}
	}
}
