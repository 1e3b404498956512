/*
 * Two font styles: Normal, the zero default, and Title.
 */
namespace Planetbase
{
	public enum FontType
	{
		Normal = 0,
		Title = 1
	}
}
