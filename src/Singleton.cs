using System;

namespace Planetbase
{
	/// <summary>
	/// Generic singleton for use with non-monobehaviour classes, i.e. basic classes.
	/// </summary>
	/// <typeparam name="T">Type of the singleton class.</typeparam>
	public abstract class Singleton<T> where T : Singleton<T>, new()
	{
		/// <summary>
		/// Holds the singleton instance.
		/// </summary>
		public static T mInstance = null;

		/// <summary>
		/// Protected constructor to avoid creating a direct instance.
		/// </summary>
		protected Singleton()
		{
		}

		/// <summary>
		/// Gets the singleton instance.
		/// </summary>
		public static T getInstance()
		{
			// Lazy creation is not thread-safe; two threads could each create an instance.
			if (mInstance == null)
			{
				// Create a new instance.
				mInstance = new T();
			}

			return mInstance;
		}

		/// <summary>
		/// Method that is called before destroying the instance.
		/// </summary>
		public virtual void destroy()
		{
		}

		/// <summary>
		/// Destroys the singleton instance.
		/// </summary>
		public static void destroyInstance()
		{
			if ( mInstance != null )
			{
				// destroy runs while the instance is still reachable, so cleanup code may still
				// call getInstance.
				mInstance.destroy();

				mInstance = null;
			}
		}
	}
}
