/*
 * Relays notifications from a wrapped control to the AxWrapperBase given to the constructor,
 * calling the matching Raise method on it. Null string arguments are replaced with empty strings
 * before forwarding, so the parent's handlers never receive null text. Any exception from a Raise
 * call is caught and, when the general trace switch enables errors, reported through Trace.Fail
 * with the parent's Name; it never propagates back to the caller. ParaKeys and InitOK do nothing
 * here, and every method is virtual so derived multicasters can change the forwarding.
 */
using System;
using System.Diagnostics;
using BelneVel.AxWrapper;

namespace BelneVel.AxWrapper
{
	/// <summary>
	/// Base multicaster class.
	/// </summary>
	public class AxEventMulticasterBase
	{
		/// <summary>
		/// Receives every forwarded notification; the constructor rejects null, so methods use it
		/// without checking.
		/// </summary>
		protected AxWrapperBase parent;

		public AxEventMulticasterBase(AxWrapperBase parent)
		{
			if (parent == null)
				throw new ArgumentNullException();
			this.parent = parent;
		}

		public virtual void ParaKeyEnable(short nIndex, bool bEnable)
		{
			// A failing handler on the parent cannot unwind into the notifying control; only the
			// exception message is traced, not the stack.
			try
			{
				parent.RaiseParaKeyEnable(nIndex, bEnable);
			}
			catch (Exception exc)
			{
				if (TraceSwitches.General.TraceError)
					Trace.Fail("RaiseParaKeyEnable Failed in " + parent.Name, exc.Message);
			}
		}

		public virtual void ParaKeyValue(short nIndex, string strValue)
		{
			// A null value is forwarded as "", so handlers can use it without null checks.
			if (strValue == null)
				strValue = string.Empty;
			try
			{
				parent.RaiseParaKeyValue(nIndex, strValue);
			}
			catch (Exception exc)
			{
				if (TraceSwitches.General.TraceError)
					Trace.Fail("RaiseParaKeyValue Failed in " + parent.Name, exc.Message);
			}
		}

        public virtual void ParaKeyText(short nIndex, string strText)
        {
            if (strText == null)
                strText = string.Empty;
            try
            {
                parent.RaiseParaKeyText(nIndex, strText);
            }
            catch (Exception exc)
            {
                if (TraceSwitches.General.TraceError)
                    Trace.Fail("RaiseParaKeyText Failed in " + parent.Name, exc.Message);
            }
        }

		/// <summary>
		/// The show flag is ignored and nothing is forwarded unless a derived class overrides this.
		/// </summary>
		public virtual void ParaKeys(bool bShow)
		{
		}

		public virtual void SoftKeyBtn(short nBtn, string strBtn, short nProcID, string strParaList)
		{
			if (strBtn == null)
				strBtn = string.Empty;
			if (strParaList == null)
				strParaList = string.Empty;
			try
			{
				parent.RaiseSoftKeyBtn(nBtn, strBtn,nProcID, strParaList);
			}
			catch(Exception exc)
			{
				if (TraceSwitches.General.TraceError)
					Trace.Fail("RaiseSoftKeyBtn Failed in " + parent.Name, exc.Message);
			}
		}

		public virtual void SoftKeyBar(string strSFKB)
		{
			if(strSFKB == null)
				strSFKB = string.Empty;
			try
			{
				parent.RaiseSoftKeyBar(strSFKB);
			}
			catch(Exception exc)
			{
				if (TraceSwitches.General.TraceError)
					Trace.Fail("RaiseSoftKeyBar Failed in " + parent.Name, exc.Message);
			}
		}

		/// <summary>
		/// Each string is normalized to empty independently, so a null module with a valid bar
		/// still forwards the bar.
		/// </summary>
		public virtual void SoftKeyBar(string strModule, string strSKB)
		{
			if(strModule == null)
				strModule = string.Empty;
			if(strSKB == null)
				strSKB = string.Empty;
			try
			{
				parent.RaiseSoftKeyBar(strModule, strSKB);
			}
			catch(Exception exc)
			{
				if (TraceSwitches.General.TraceError)
					Trace.Fail("RaiseSoftKeyBar Failed in " + parent.Name, exc.Message);
			}
		}

		public virtual void NewWidth(short nNewWidth)
		{
			try
			{
				parent.RaiseNewWidth(nNewWidth);
			}
			catch(Exception exc)
			{
				if (TraceSwitches.General.TraceError)
					Trace.Fail("RaiseNewWidth Failed in " + parent.Name, exc.Message);
			}
		}

		/// <summary>
		/// The parent receives this as a close request; nothing is closed here.
		/// </summary>
		public virtual void Close()
		{
			try
			{
				parent.RaiseCloseRequest();
			}
			catch(Exception exc)
			{
				if (TraceSwitches.General.TraceError)
					Trace.Fail("RaiseCloseRequest Failed in " + parent.Name, exc.Message);
			}
		}

		public virtual void CheckModulProc(short nProcID, bool bCheck)
		{
			try
			{
				parent.RaiseCheckModulProc(nProcID, bCheck);
			}
			catch(Exception exc)
			{
				if (TraceSwitches.General.TraceError)
					Trace.Fail("RaiseCheckModulProc Failed in " + parent.Name, exc.Message);
			}
		}

		public virtual void EnableModulProc(short nProcID, bool bEnable)
		{
			try
			{
				parent.RaiseEnableModulProc(nProcID, bEnable);
			}
			catch(Exception exc)
			{
                if (TraceSwitches.General.TraceError)
                    Trace.Fail("RaiseEnableModulProc Failed in " + parent.Name, exc.Message);
			}
		}

		/// <summary>
		/// The flag is discarded unless overridden.
		/// </summary>
		public virtual void InitOK(bool bOK)
		{
		}

		/// <summary>
		/// A null module or key is forwarded as "", like the other string arguments.
		/// </summary>
		public virtual void Help(string strModule, string strKey)
		{
			if(strModule == null)
				strModule = string.Empty;
			if(strKey == null)
				strKey = string.Empty;
			try
			{
				parent.RaiseHelp(strModule, strKey);
			}
			catch(Exception exc)
			{
                if (TraceSwitches.General.TraceError)
                    Trace.Fail("RaiseHelp Failed in " + parent.Name, exc.Message);
			}
		}
	}
}
