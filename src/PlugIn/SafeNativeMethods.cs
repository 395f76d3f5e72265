/*
 * Writes a memory dump of the running process through the Windows debug-help library, but only
 * while an exception is being handled. The dump goes to a fixed file in the controller log folder,
 * or to the drive root when that folder is missing. Each call replaces the previous file.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;
using System.IO;

namespace BelneVel.PlugIn
{
	[System.Security.SuppressUnmanagedCodeSecurity]
	class SafeNativeMethods
	{
		#region MiniDump

		[DllImport("DbgHelp.dll", EntryPoint = "MiniDumpWriteDump")]
		static extern bool MiniDumpWriteDump(
			IntPtr hProcess,
			int processId,
			IntPtr fileHandle,
			int dumpType,
			ref MinidumpExceptionInfo excepInfo,
			IntPtr userInfo,
			IntPtr extInfo);

		[DllImport("kernel32.dll")]
		static extern int GetCurrentThreadId();

		#region MinidumpExceptionInfoObject
		[StructLayout(LayoutKind.Sequential, Pack = 4)]
		private struct MinidumpExceptionInfo
		{
			public int ThreadId;
			public IntPtr ExceptionPointers;
			public bool ClientPointers;
		}
		#endregion
		private SafeNativeMethods()
		{
			//private
		}

		private static string GetLogPath()
		{
			String logdir = @"C:\KRC\Roboter\Log";
			if (!Directory.Exists(logdir))
			{
				logdir = @"C:\";
			}
			return Path.Combine(logdir, "landalia_hmi.exe.dmp");
		}

		public static void DumpMemory()
		{
			Process currentProcess = Process.GetCurrentProcess();
			MinidumpExceptionInfo exepInfo = new MinidumpExceptionInfo();

			exepInfo.ThreadId = GetCurrentThreadId();
			exepInfo.ExceptionPointers = Marshal.GetExceptionPointers();

			// GetExceptionPointers returns zero outside exception handling, so calls from normal
			// code write nothing and create no file.
			if (exepInfo.ExceptionPointers == IntPtr.Zero)
				return;

			exepInfo.ClientPointers = true;

			using( FileStream fileStream = new FileStream(GetLogPath( ), FileMode.Create, FileAccess.ReadWrite)) 
			{
				// The raw file handle stays valid for the whole call, because the stream is
				// disposed only after the call returns.
				MiniDumpWriteDump(currentProcess.Handle, currentProcess.Id, fileStream.SafeFileHandle.DangerousGetHandle(),
					2, ref exepInfo, IntPtr.Zero, IntPtr.Zero);
			}
		}
		#endregion
	}
}
