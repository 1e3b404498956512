namespace Planetbase
{
	// Util class with shared types and constants used by screens and graphical user interface.
	public class GuiDefinitions
	{
		/// <summary>
		/// Shared signature for GUI callbacks. The parameter is whatever object was registered with
		/// the callback.
		/// </summary>
		public delegate void Callback(object parameter);
	}
}
