/*
 * Adds a ShowDialog overload that sets the owner before showing the window modally.
 */
using System.Windows;

namespace JalsaLia.WPF
{
	public static class Extensions
	{
		public static bool? ShowDialog(this Window obj, Window owner)
		{
			obj.Owner = owner;
			return obj.ShowDialog();
		}
	}
}
