/*
 * Provides an attached ControlBoxes property that turns a window's native minimize, maximize and
 * system-menu buttons on or off by rewriting its Win32 style word. A change on a Window is applied
 * at once if the window is loaded. Otherwise it waits for the Loaded event, since the HwndSource
 * behind the window is needed. Targets that are not windows are ignored.
 */
using System;
using System.Windows;
using System.Windows.Interop;

namespace JalsaLia.WPF
{
	/// <summary>
	/// ウィンドウのタイトルバーに出すボタン
	/// </summary>
	[Flags]
	public enum ControlBoxes
	{
		None = 0,
		Minimize = 1,
		Maximize = 2,
		Control = 4,
	}

	public class ControlBoxHelper
	{
		public static void SetControlBoxes(DependencyObject dp, ControlBoxes value)
		{
			dp.SetValue(ControlBoxesProperty, value);
		}

		public static ControlBoxes GetControlBoxes(DependencyObject dp)
		{
			return (ControlBoxes)dp.GetValue(ControlBoxesProperty);
		}

		// Using a DependencyProperty as the backing store for ControlBox.  This enables animation, styling, binding, etc...
		public static readonly DependencyProperty ControlBoxesProperty =
		DependencyProperty.RegisterAttached(
		"ControlBoxes",
		typeof(ControlBoxes),
		typeof(ControlBoxHelper),
		new PropertyMetadata(ControlBoxes.None, new PropertyChangedCallback(controlBoxesChanged)));

		/// <summary>
		/// Win32 style bits for the system menu, which carries the close button, and the minimize
		/// and maximize boxes; GWL_STYLE selects the style word.
		/// </summary>
		const uint WS_SYSMENU = 0x00080000;
		const uint WS_MINIMIZEBOX = 0x00020000;
		const uint WS_MAXIMIZEBOX = 0x00010000;
		const int GWL_STYLE = -16;

		[System.Runtime.InteropServices.DllImport("user32")]
		private static extern uint GetWindowLong(
		 IntPtr hWnd, int index);

		[System.Runtime.InteropServices.DllImport("user32")]
		private static extern uint SetWindowLong(
		 IntPtr hWnd, int index, uint dwLong);

		private static void controlBoxesChanged(DependencyObject o, DependencyPropertyChangedEventArgs e)
		{
			Window target = o as Window;
			if (target == null)
				return;

			ControlBoxes cb = (ControlBoxes)e.NewValue;
			if (!target.IsLoaded)
			{
				// Each change made before loading adds its own handler with that change's value.
				// They all run at load in the order added, so the last value wins.
				target.Loaded += (sender, ea) =>
				{
					updateStyleOfWindow(cb, target);

				};
			}
			else
			{
				updateStyleOfWindow(cb, target);
			}
		}

		private static void updateStyleOfWindow(ControlBoxes cb, Window target)
		{
			var h = (HwndSource)PresentationSource.FromVisual(target);

			var hwnd = h.Handle;

			uint style = GetWindowLong(hwnd, GWL_STYLE);

			var updatedStyle = updateFlags(cb, style);

			// The style is written back only when at least one bit actually changed.
			if (style != updatedStyle)
			{
				SetWindowLong(hwnd, GWL_STYLE, updatedStyle);
			}
		}

		/// <summary>
		/// Each flag sets its bit or clears it, and all other style bits are kept. For example,
		/// Minimize|Control (5) on a style with the maximize bit set gives the minimize and sysmenu
		/// bits set and the maximize bit cleared.
		/// </summary>
		private static uint updateFlags(ControlBoxes cb, uint flags)
		{
			if (cb.HasFlag(ControlBoxes.Minimize))
				flags |= WS_MINIMIZEBOX;
			else
				flags &= ~(WS_MINIMIZEBOX);

			if (cb.HasFlag(ControlBoxes.Maximize))
				flags |= WS_MAXIMIZEBOX;
			else
				flags &= ~(WS_MAXIMIZEBOX);

			if (cb.HasFlag(ControlBoxes.Control))
				flags |= WS_SYSMENU;
			else
				flags &= ~(WS_SYSMENU);

			return flags;
		}
	}
}
