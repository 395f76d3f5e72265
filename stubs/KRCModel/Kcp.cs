/*
 * Stand-in for the host HMI's keys of the hand-held panel (KCP). A key message carries the key
 * code in its low 16 bits and the modifiers above them; the panel's own keys have codes above the
 * PC's virtual keys, so ordinary typing is not taken for a panel key.
 */
using System;

namespace BelneVel.KRCModel.Robot.Kcp
{
	[Flags]
	public enum KcpKeys
	{
		StartForward = 0x101,
		StartBackward = 0x102,
		Stop = 0x103,
		Shift = 0x10000,
		Control = 0x20000,
		Alt = 0x40000
	}
}
