/*
 * The contract through which the host HMI places a plug-in on screen: its display and command-bar
 * modes, its size and style, its bars, and the requests it sends to the host.
 */
using System;
using System.Drawing;
using BelneVel.KRCModel.Commands;

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Schnittstelle, über die der KRC ein PlugIn anzeigt.
	/// </summary>
	public interface IPlugInDisplay
	{
		void Accept();
		void Cancel();
		void Apply();
		/// <summary>
		/// ChangePreferedSize carries only EventArgs, so a host that handles it reads the new size
		/// from PreferedSize.
		/// </summary>
		event EventHandler ChangePreferedSize;
		Size PreferedSize { get; }
		bool CanBeDisplayed { get; }
		event ChangeDisplayModeEventHandler ChangeDisplayMode;
		/// <summary>
		/// The host can set DisplayMode, but CommandBarMode below has only a getter, so through
		/// this interface its changes reach the host only by ChangeCommandBarMode.
		/// </summary>
		DispMode DisplayMode { get; set; }
		event ChangeCommandBarModeEventHandler ChangeCommandBarMode;
		CmdBarMode CommandBarMode { get; }
		event ChangeDisplayStyleEventHandler ChangeDisplayStyle;
		DisplayStyleFlags DisplayStyle { get; set; }
		/// <summary>
		/// In the sample host, CloseRequest closes the window that holds the plug-in.
		/// </summary>
		event EventHandler CloseRequest;
		event EventHandler SubmitFocus;
		event ShowRequestEventHandler ShowRequest;
		MenuBarIdentifyer MenuBar { get; }
		SoftKeyBar SoftKeyBar { get; }
		ParamKeyBar ParamKeyBar { get; }
	}

	/// <summary>
	/// Without explicit values, the modes are numbered 0 to 3 in this order, so reordering them
	/// changes any stored or compared number.
	/// </summary>
	public enum DispMode { None, Normal, Container, HeadlessMode }

	public enum CmdBarMode { HideCustom, DynamicStandard }

	/// <summary>
	/// As a Flags enum, styles combine with bitwise OR; None must stay 0, and any added style needs
	/// its own bit, such as 2 for the next one.
	/// </summary>
	[Flags]
	public enum DisplayStyleFlags { None = 0, Movable = 1 }

	public delegate void ChangeDisplayModeEventHandler(object sender, ChangeDisplayModeEventArgs e);

	/// <summary>
	/// Each of these argument classes holds one value that is fixed in its constructor and
	/// read-only afterwards, so every handler of one raise sees the same value.
	/// </summary>
	public class ChangeDisplayModeEventArgs : EventArgs
	{
		public ChangeDisplayModeEventArgs(DispMode displayMode) { this.displayMode = displayMode; }
		private readonly DispMode displayMode;
		public DispMode DisplayMode { get { return displayMode; } }
	}

	public delegate void ChangeCommandBarModeEventHandler(object sender, ChangeCommandBarModeEventArgs e);

	public class ChangeCommandBarModeEventArgs : EventArgs
	{
		public ChangeCommandBarModeEventArgs(CmdBarMode commandBarMode) { this.commandBarMode = commandBarMode; }
		private readonly CmdBarMode commandBarMode;
		public CmdBarMode CommandBarMode { get { return commandBarMode; } }
	}

	public delegate void ChangeDisplayStyleEventHandler(object sender, ChangeDisplayStyleEventArgs e);

	public class ChangeDisplayStyleEventArgs : EventArgs
	{
		public ChangeDisplayStyleEventArgs(DisplayStyleFlags displayStyle) { this.displayStyle = displayStyle; }
		private readonly DisplayStyleFlags displayStyle;
		public DisplayStyleFlags DisplayStyle { get { return displayStyle; } }
	}

	public delegate void ShowRequestEventHandler(object sender, ShowRequestEventArgs e);

	public class ShowRequestEventArgs : EventArgs
	{
		public ShowRequestEventArgs(bool select) { this.select = select; }
		private readonly bool select;
		public bool Select { get { return select; } }
	}
}
