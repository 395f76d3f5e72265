/*
 * Stand-in for the host HMI: the trace switch and the help event that the HMI's framework gives
 * its plug-ins. They sit in namespace BelneVel so that files importing System.Windows.Forms still
 * find this HelpEventHandler first.
 */
using System;
using System.Diagnostics;

namespace BelneVel
{
	public sealed class TraceSwitches
	{
		private TraceSwitches() { }

		public static readonly TraceSwitch General = new TraceSwitch("General", "General trace output of the HMI");
	}

	public delegate void HelpEventHandler(object sender, HelpEventArgs e);

	public class HelpEventArgs : EventArgs
	{
		public HelpEventArgs(string module, string key)
		{
			this.module = module;
			this.key = key;
		}

		private readonly string module;
		private readonly string key;
		public string Module { get { return module; } }
		public string Key { get { return key; } }
	}
}
