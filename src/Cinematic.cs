/*
 * Base class for scripted cinematics: subclasses override the update hooks and report fade,
 * black-bar amount and captions, which default to zero or null.
 */
namespace Planetbase
{
	public abstract class Cinematic
	{
		protected Cinematic()
		{
		}
		
		public virtual void update(float timeStep)
		{
		}
		
		public virtual void fixedUpdate(float timeStep)
		{
		}
		
		public virtual float getFade()
		{
			return 0f;
		}
		
		public virtual float getBlackBars()
		{
			return 0f;
		}
		
		public virtual string getText()
		{
			return null;
		}
		
		public virtual string getSubText()
		{
			return null;
		}
	}
}
