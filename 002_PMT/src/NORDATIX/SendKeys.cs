/*
 * Raises a synthetic key-down event through WPF's input manager for the primary keyboard's active
 * source, and does nothing when there is no such source.
 */
using System.Windows.Input;


namespace NORDATIX
{

	public static class SendKeys
	{

		public static void Send(Key key)
		{
			if (Keyboard.PrimaryDevice != null && Keyboard.PrimaryDevice.ActiveSource != null)
			{
				var e = new KeyEventArgs(Keyboard.PrimaryDevice, Keyboard.PrimaryDevice.ActiveSource, 0, key)
				{
					RoutedEvent = Keyboard.KeyDownEvent
				};
				InputManager.Current.ProcessInput(e);
			}
		}
	}
}
