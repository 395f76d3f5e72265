/*
 * Carries one key from the hand-held panel as a packed integer: the low 16 bits are the key code,
 * and bits 16 to 18 flag Shift, Control and Alt.
 */
using System;
using BelneVel.KRCModel.Robot.Kcp;

namespace BelneVel.PlugIn
{

	/// <summary>
	/// Summary description for KcpKeyEventArgs.
	/// </summary>
	public class KcpKeyEventArgs : System.EventArgs
	{
		#region constructors and accessors
		public KcpKeyEventArgs(int keyValue)
		{
			this.keyValue = keyValue;
		}

		private readonly int keyValue;
		/// <summary>
		/// For example, a value of 0x20041 gives key code 0x41 with Control set, and Modifiers
		/// 0x20000.
		/// </summary>
		public KcpKeys KeyCode { get { return (KcpKeys)(keyValue & 0xFFFF); } }
		public virtual bool Alt { get { return (keyValue & 0x40000) == 0x40000; } }
		public bool Control { get { return (keyValue & 0x20000) == 0x20000; } }
		public virtual bool Shift { get { return (keyValue & 0x10000) == 0x10000; } }
		private bool handled;
		public bool Handled { get { return handled; } set { handled = value; } }
		public int KeyValue { get { return keyValue; } }
		public KcpKeys Modifiers { get { return (KcpKeys)(keyValue & ~0xFFFF); } }
		#endregion
	}
}
