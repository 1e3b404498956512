/*
 * Interface for types that set up their strings through initStrings.
 */
namespace Planetbase
{
	public interface Localizable
	{
		void initStrings();
	}
}
