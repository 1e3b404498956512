/*
 * Holds one node's A* state: back pointer, G and H scores, an open flag and the execution id it
 * was created for. F is G plus H; for example, G 4 and H 6 give 10. A new record starts open, and
 * close only clears that flag.
 */
namespace Planetbase
{
	public class AStarData
	{
		private int mExecutionId;
		private bool mOpen;
		private float mGScore;
		private float mHScore;
		private NavigationNode mPreviousNode;

		public AStarData (int executionId)
		{
			mExecutionId = executionId;
			mOpen = true;
		}

		public void setPreviousNode (NavigationNode previousNode)
		{
			mPreviousNode = previousNode;
		}

		public NavigationNode getPreviousNode ()
		{
			return mPreviousNode;
		}

		public void setHScore (float hscore)
		{
			mHScore = hscore;
		}

		public void setGScore (float gscore)
		{
			mGScore = gscore;
		}

		public float getGScore ()
		{
			return mGScore;
		}

		public float getHScore ()
		{
			return mHScore;
		}

		public float getFScore ()
		{
			return mGScore + mHScore;
		}

		public bool isOpen ()
		{
			return mOpen;
		}

		public void close ()
		{
			mOpen = false;
		}

		public int getExecutionId ()
		{
			return mExecutionId;
		}
	}
}
