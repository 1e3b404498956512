using System.Collections.Generic;

namespace Planetbase
{
	/// <summary>
	/// Runs a long job in stages, one stage per runStage() call, so the work is spread over several
	/// frames. A stage returning false is run again on the next call.
	/// </summary>
	public class Loader
	{
		public delegate bool Stage();

		private List<Stage> mStages = new List<Stage>();
		private int mCurrentStage = 0;

		public Loader()
		{
		}

		public void addStage(Stage stage)
		{
			mStages.Add(stage);
		}

		/// <summary>
		/// Runs the current stage and moves to the next one when it returns true. Returns true once
		/// every stage has completed.
		/// </summary>
		public bool runStage()
		{
			if(mCurrentStage < mStages.Count && mStages[mCurrentStage]())
			{
				++mCurrentStage;
			}

			return mCurrentStage >= mStages.Count;
		}
	}
}
