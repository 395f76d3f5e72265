/*
 * Hosts an ActiveX control through AxHost and adapts it to the IPlugIn and IPlugInDisplay
 * contracts. Connect stores the model, subscribes to its language, configuration and user-mode
 * events, registers the command map and marks a connection as pending. OnConnection then
 * initialises the OCX once it exists, which happens from Connect itself, OnCreateControl, or
 * OnParentChanged for headless plug-ins. Language and configuration changes that arrive while the
 * control is hidden or has no OCX are held in flags, and DoPendingChanges applies them when the
 * plug-in becomes visible. Commands, Accept, Cancel and ShowHelp all reach the OCX through
 * _ModulProc, and display-state setters raise their interface events only when a value actually
 * changes.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Diagnostics;

using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.LogBook;
using BelneVel.PlugIn;

namespace BelneVel.AxWrapper
{
    //Base class for all AX plug-ins
    public abstract class AxWrapperBase : AxHost, IPlugIn, IPlugInDisplay
    {
        /// <summary>
        /// Set only by Connect and cleared only by Disconnect. While it is non-null, Connect
        /// refuses a second model, and the Raise helpers can reach the model's command service.
        /// </summary>
        protected KRCModel.IKRCModel krcModel;
        protected AxHost.ConnectionPointCookie cookie;

        /// <summary>
        /// Set from the runtime type name in the constructor, so each subclass gets its own module
        /// name. It is the default module for soft key bars and buttons.
        /// </summary>
        protected String moduleName;
        /// <summary>
        /// True from Connect until OnConnection consumes it. Disconnect also clears it, and so do
        /// OnAccept and OnCancel when no OCX exists yet. It is only ever set together with
        /// krcModel, so OnConnection can rely on a connected model.
        /// </summary>
        protected bool connectionPending;
        /// <summary>
        /// Set once _InitOCX has returned in OnConnection. OnHandleCreated uses it to detect that a
        /// recreated handle needs a re-init, and Disconnect uses it to decide whether _ExitOCX is
        /// due.
        /// </summary>
        bool ocxInitialized;

        #region Height/Width
        //Changing in the height/width
        event EventHandler changePreferedSizeEvent;
        /// <summary>
        /// Explicit interface event backed by the private delegate field. Hosts subscribe through
        /// IPlugInDisplay, and RaiseChangePreferedSize invokes the field directly.
        /// </summary>
        event System.EventHandler IPlugInDisplay.ChangePreferedSize
        {
            add      { changePreferedSizeEvent += value;}
            remove   { changePreferedSizeEvent -= value;}
        }

        //Raise ChangePreferedSize event
        void RaiseChangePreferedSize()
        {
            if (changePreferedSizeEvent != null)
                changePreferedSizeEvent(this, EventArgs.Empty);
        }
        #endregion

        #region ModulProc-Funktionsaufrufe
        /// <summary>
        /// Stored by Show(object[]) before any parsing, so it keeps the array even when parsing the
        /// proc id fails.
        /// </summary>
        protected object[] showParameters = null;

        //Muss von allen abgeleiteten Klassen überschrieben werden
        protected abstract Int16  _ModulProc(Int16 procID, String parameterList);
        #endregion

        #region UserMode
        /// <summary>
        /// DoPendingChanges compares this with the model's user mode and writes it only when they
        /// differ. OnUserModeChanged writes it on every model change while an OCX exists.
        /// </summary>
        protected abstract short _UserMode
        {
            get;
            set;
        }
        #endregion

        #region Events

        //ChangeCommandBarMode
        event ChangeCommandBarModeEventHandler changeCommandBarModeEvent;
        event ChangeCommandBarModeEventHandler IPlugInDisplay.ChangeCommandBarMode
        {
            add { changeCommandBarModeEvent += value; }
            remove {changeCommandBarModeEvent -= value; }
        }

        /// <summary>
        /// Called only from SetCommandBarMode, after the value has changed. It sends the already
        /// updated mode to subscribers.
        /// </summary>
        private void RaiseChangeCommandBarMode()
        {
            if (changeCommandBarModeEvent != null)
            {
                ChangeCommandBarModeEventArgs ea = new ChangeCommandBarModeEventArgs(commandBarMode);
                changeCommandBarModeEvent(this, ea);
            }
        }

        private CmdBarMode commandBarMode; //Status für Softkeys

        //ChangeDisplayMode
        event ChangeDisplayModeEventHandler changeDisplayModeEvent;
        event ChangeDisplayModeEventHandler IPlugInDisplay.ChangeDisplayMode
        {
            add { changeDisplayModeEvent += value; }
            remove { changeDisplayModeEvent -= value; }
        }

        private void RaiseChangeDisplayMode()
        {
            if (changeDisplayModeEvent != null)
                changeDisplayModeEvent(this, new ChangeDisplayModeEventArgs(displayMode));
        }

        /// <summary>
        /// HeadlessMode here decides three things: whether Show raises show requests, whether
        /// CanBeDisplayed is true, and whether OnParentChanged forces handle creation.
        /// </summary>
        DispMode displayMode; 

        //ChangeDisplayStyle
        event ChangeDisplayStyleEventHandler changeDisplayStyleEvent;
        event ChangeDisplayStyleEventHandler IPlugInDisplay.ChangeDisplayStyle
        {
            add { changeDisplayStyleEvent += value; }
            remove { changeDisplayStyleEvent -= value; }
        }

        private void RaiseChangeDisplayStyle()
        {
            if (changeDisplayStyleEvent != null)
            {
                ChangeDisplayStyleEventArgs ea = new ChangeDisplayStyleEventArgs(displayStyle);
                changeDisplayStyleEvent(this, ea);
            }
        }

        DisplayStyleFlags displayStyle;

        //CloseRequest
        event EventHandler closeRequestHandler;
        event System.EventHandler IPlugInDisplay.CloseRequest
        {
            add { closeRequestHandler += value; }
            remove { closeRequestHandler -= value; }
        }

        //ShowRequest
        event ShowRequestEventHandler showRequestHandler;
        event ShowRequestEventHandler IPlugInDisplay.ShowRequest
        {
            add { showRequestHandler += value;}
            remove { showRequestHandler -= value;}
        }

        /// <summary>
        /// Re-entrancy guard for RaiseShowRequest, so that a handler which calls back into Show
        /// does not raise a nested ShowRequest.
        /// </summary>
        private bool showRequested;

        //SubmitFocus
        event EventHandler submitFocusHandler;
        event System.EventHandler IPlugInDisplay.SubmitFocus
        {
            add { submitFocusHandler += value; }
            remove { submitFocusHandler -= value; }
        }

        //Help
        event HelpEventHandler helpHandler;
        event HelpEventHandler IPlugIn.Help
        {
            add { helpHandler += value; }
            remove { helpHandler -= value; }
        }
        #endregion

        #region Members
        /// <summary>
        /// Set when a configuration change arrives while the control is hidden or has no OCX.
        /// DoPendingChanges later clears it and calls _NewConDB.
        /// </summary>
        private bool configChangePending;
        /// <summary>
        /// Same deferral as configChangePending, but for language changes, which end in
        /// _NewLanguage.
        /// </summary>
        private bool languageChangePending;

        /// <summary>
        /// Tracks Visible &amp;&amp; Parent != null. It only changes in OnVisibleChanged, so
        /// PlugInVisibleChanged runs once per real transition rather than on every Visible event.
        /// </summary>
        private bool isPlugInVisible;
        /// <summary>
        /// Set by CreateHandle when base creation throws. While it is set, CanBeDisplayed reports
        /// false.
        /// </summary>
        private bool createHandleFailed;
        #endregion

        #region Abstract members
        //Muss von allen abgeleiteten Klassen überschrieben werden
        protected abstract void _InitOCX();
        /// <summary>
        /// Called by Disconnect, and also just before _InitOCX when OnHandleCreated re-initialises
        /// after a handle recreation.
        /// </summary>
        protected abstract void _ExitOCX();
        /// <summary>
        /// Receives the pressed parameter key's Tag: 0 to 3 for the first four keys and -1 for the
        /// fifth.
        /// </summary>
        protected abstract void _IncParam(Int16 nIndex, bool bPlus, Int16 nStep);

        /// <summary>
        /// Invoked immediately from OnConfigChanged when visible with an OCX, otherwise later from
        /// DoPendingChanges.
        /// </summary>
        protected abstract void _NewConDB();
        protected abstract void _NewLanguage();

        /// <summary>
        /// OCX-side copy of logLevel as a short. It is written from the IPlugIn.LogLevel setter and
        /// synced in DoPendingChanges.
        /// </summary>
        protected abstract Int16 _LogLevel
        {
            get;
            set;
        }
        /// <summary>
        /// Used as the preferred width once an OCX exists; the preferred height is always 370 in
        /// this class.
        /// </summary>
        protected abstract int _DefaultWidth
        {
            get;
        }
        /// <summary>
        /// OLE color as a uint. The BackColor override converts between this and
        /// System.Drawing.Color.
        /// </summary>
        protected abstract uint _BackColor
        {
            get;
            set;
        }
        #endregion

        /// <summary>
        /// Casts to the interface so that code inside the class can call its own explicit interface
        /// members, such as InvokeCommand.
        /// </summary>
        protected IPlugIn thisPlugIn
        {
            get
            {
                return this;
            }
        }

        /// <summary>
        /// Interface view used to read the explicit DisplayMode property, for example in Show and
        /// CanBeDisplayed.
        /// </summary>
        protected IPlugInDisplay thisPlugInDisplay
        {
            get
            {
                return this;
            }
        }
        
        /// <summary>
        /// Builds the default soft key bar "skMAIN" and parameter key bar "MAIN" under the
        /// type-derived module name, and wires up five parameter keys. No OCX work happens here;
        /// that waits for Connect and control creation.
        /// </summary>
        public AxWrapperBase(string strGuid, DispMode displayState, CmdBarMode commandBarMode)
            : base(strGuid)
        {
            // The control starts hidden, so isPlugInVisible stays false until Visible is set and a
            // parent exists.
            Visible=false;

            this.displayMode = displayState;
            this.commandBarMode = commandBarMode;
            this.moduleName = GetType().Name;

            currentSoftKeyBar = new SoftKeyBar(moduleName, "skMAIN");
            currentParamKeyBar = new ParamKeyBar(moduleName, "MAIN");
            
            // Keys 0 to 3 use their own index as Tag, and slot 4 is tagged -1, matching
            // CalcRealIndex. An OCX call for index -1 thus updates slot 4, and pressing slot 4
            // sends -1 back through _IncParam.
            for (int i = 0; i < 5; i++)
	        {
                currentParamKeyBar[i] = new ParamKeyButton(); //defined Parameter Key

                // Every key starts disabled; RaiseParaKeyEnable switches keys on.
                currentParamKeyBar[i].Enabled = false; //Start mit disabledtem Parameterkey 

                // All five keys share one handler, which tells them apart by Tag.
                currentParamKeyBar[i].Increment += new IncrementEventHandler(OnIncParam);

                if (i == 4)
                    currentParamKeyBar[i].Tag = (short) -1;
                else
                    currentParamKeyBar[i].Tag = (short)i;		 
	        }
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // Called only on the explicit disposing path, after base.Dispose has run.
                GC.SuppressFinalize(this);
            }
        }

        /// <summary>
        /// On the first creation ocxInitialized is false and nothing extra happens, because
        /// OnConnection does the init. On a later recreation of an already initialised control, the
        /// OCX is exited and re-initialised.
        /// </summary>
        protected override void OnHandleCreated(EventArgs ea)
        {
            base.OnHandleCreated(ea);

            if (ocxInitialized)
            {
                if (TraceSwitches.General.TraceError)
                    Trace.WriteLine("Recreated OnHandleCreated: " + Name);

                // A failure here is only traced, so handle creation continues even if the OCX
                // could not be re-initialised.
                try
                {
                    _ExitOCX();
                    _InitOCX();
                }
                catch (System.Exception e)
                {
                    if (TraceSwitches.General.TraceError)
                        Trace.Fail("Reinit failed in OnHandleCreated: " + Name + "! ", e.Message);
                }
            }
        }

        protected override void OnHandleDestroyed(EventArgs ea)
        {
            base.OnHandleDestroyed(ea);

            if (TraceSwitches.General.TraceError)
                Trace.WriteLine(String.Format("OnHandleDestroyed: {0} - {1}", Name, GetType()));
        }

        //IPlugIn
        #region IPlugIn Members
        //Name eines Plugis
        string IPlugIn.Name
        {
            get
            {
                // The control's Name doubles as the command map key and as the module in
                // ModulProcIdentifyer and the proc event args.
                return Name;
            }
            set
            {
                Name = value;
            }
        }

        //ModuleName
        string IPlugIn.ModuleName
        {
            get
            {
                return moduleName;
            }
        }

        //Connect
        bool IPlugIn.Connect(KRCModel.IKRCModel Model)
        {
            // A second Connect while connected returns false and leaves the existing model and
            // subscriptions untouched.
            if (krcModel != null)
                return false;

            krcModel = Model;

            // Disconnect removes these three handlers using new delegates of the same target and
            // method. This works because .NET delegate removal compares by target and method.
            krcModel.Language.LanguageChanged += new BelneVel.KRCModel.Language.LanguageChangedEventHandler(OnLanguageChanged);
            krcModel.UserText.ConfigChanged += new BelneVel.KRCModel.Language.ConfigChangedEventHandler(OnConfigChanged);
            krcModel.UserModeChanged += new EventHandler(OnUserModeChanged);

            // A command map only gets registered if SetCommandMap ran before Connect. It is keyed
            // by Name, and Disconnect removes it by the same key.
            if (commands != null)
                krcModel.Commands.AddCommandMap(Name, commands);

            // The flag is set before checking for the OCX. Without an OCX yet, OnCreateControl or
            // OnParentChanged later finishes the connection.
            connectionPending = true;
            if(this.GetOcx() != null)
                OnConnection();
            
            return true;
        }

        /// <summary>
        /// Does the work only when a connection is pending, so repeated calls from Connect,
        /// OnCreateControl and OnParentChanged initialise the OCX at most once per Connect.
        /// </summary>
        protected virtual void OnConnection()
        {
            if (IsDisposed)
                throw new ObjectDisposedException(Name);

            if (connectionPending)
            {
                // Cleared before _InitOCX. If _InitOCX throws, no retry happens and ocxInitialized
                // stays false.
                connectionPending = false;

                _InitOCX();
                ocxInitialized = true;

                // Example: if PreferedSize was read earlier without an OCX, it is cached as
                // 220×370. With a _DefaultWidth of 300, this call replaces it with 300×370 and
                // raises ChangePreferedSize.
                SetPreferedSize(new Size(_DefaultWidth, 370));

                // Safe to reach the model here because connectionPending is only true while
                // krcModel is set.
                DoPendingChanges();
            }
        }

        //Disconnect 
        void IPlugIn.Disconnect()
        {
            if (krcModel == null)
                return;

            // Exceptions from the subclass hook are traced and swallowed, so unsubscribing and
            // releasing the model always happen.
            try
            {
                OnDisconnection();
            }
            catch (System.Exception e)
            {
                if (TraceSwitches.General.TraceError)
                    Trace.Fail("AxWrapperBase Disconnect failed", e.Message);
            }

            krcModel.Language.LanguageChanged -= new BelneVel.KRCModel.Language.LanguageChangedEventHandler(OnLanguageChanged);
            krcModel.UserText.ConfigChanged -= new BelneVel.KRCModel.Language.ConfigChangedEventHandler(OnConfigChanged);
            krcModel.UserModeChanged -= new EventHandler(OnUserModeChanged);
            if (commands != null)
                krcModel.Commands.RemoveCommandMap(Name);

            // The model is cleared before _ExitOCX runs, so subclass exit code sees no connected
            // model.
            krcModel = null;
            connectionPending = false;

            // The flag is cleared before _ExitOCX, so an exception from _ExitOCX still leaves the
            // plug-in marked as uninitialised.
            if(this.GetOcx() != null && ocxInitialized)
            {
                ocxInitialized = false;
                _ExitOCX();
            }
        }

        protected virtual void OnDisconnection()
        {
        }

        //Initialized
        void IPlugIn.Initialized()
        {
            OnInitialized();
        }

        //Hook for thisPlugIn.Initialized
        protected virtual void OnInitialized()
        {
        }

        #region LogLevel
        /// <summary>
        /// Kept even while no OCX exists. DoPendingChanges pushes it to _LogLevel once the OCX is
        /// up.
        /// </summary>
        protected KRCModel.LogBook.LogData.LogLevels logLevel = LogData.LogLevels.Information;

        LogData.LogLevels IPlugIn.LogLevel
        {
            get
            {
                return logLevel;
            }
            set
            {
                logLevel = value;

                // Without an OCX only the field changes; the OCX catches up in DoPendingChanges.
                if (this.GetOcx() != null)
                    _LogLevel = (short)value;
            }
        }
        #endregion

        //Invoke einer Funktion im OCX
        void IPlugIn.InvokeCommand(KRCModel.Commands.CommandIdentifyer command)
        {
            // Only ModulProcIdentifyer commands are supported; any other command type fails this
            // cast. When no OCX exists, the command is dropped without notice.
            ModulProcIdentifyer mpID = (ModulProcIdentifyer)command;

            if (this.GetOcx() != null)
            {
                _ModulProc(mpID.ProcID, mpID.ParamList);
                // Invalidate(true) also repaints child controls after the OCX has handled the
                // proc.
                this.Invalidate(true);
            }
        }

        #endregion

        #region IPlugInDisplay Members
        Size IPlugInDisplay.PreferedSize
        {
            get
            {
                // Computed lazily and then cached. A read before the OCX exists yields 220×370, a
                // read afterwards yields _DefaultWidth×370, and later changes go through
                // SetPreferedSize.
                if (preferedSize.IsEmpty == true)
                {
                    if (this.GetOcx() == null)
                    {
                        preferedSize = new Size(220, 370);
                    }
                    else
                    {
                        preferedSize = new Size(_DefaultWidth, 370);
                    } 
                }

                return preferedSize;
            }
        }

        protected void SetPreferedSize(Size size)
        {
            if (this.IsDisposed)
                throw new ObjectDisposedException(Name);

            // Raises ChangePreferedSize only for a real change, so setting the same size twice
            // notifies hosts once.
            if (preferedSize != size)
            {
                preferedSize = size;
                RaiseChangePreferedSize();
            }
        }

        /// <summary>
        /// Empty marks "not yet computed" for the PreferedSize getter.
        /// </summary>
        private Size preferedSize = System.Drawing.Size.Empty;
        
        #region BackColor
        /// <summary>
        /// -501 is the standard OLE dispatch id for the BackColor property. The getter prefers the
        /// OCX value when its properties are valid, otherwise it falls back to the AxHost value.
        /// The setter always updates the base and also the OCX when one exists.
        /// </summary>
        [DispId(-501)]
        [BrowsableAttribute(true)]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        [ComAliasName("System.UInt32")]
        public override System.Drawing.Color BackColor
        {
            get
            {
                if (IsDisposed)
                    throw new ObjectDisposedException(Name);

                if (this.GetOcx() != null && PropsValid())
                {
                    return GetColorFromOleColor(_BackColor);
                }
                else
                {
                    return base.BackColor;
                }
            }
            set
            {
                if (this.IsDisposed)
                    throw new ObjectDisposedException(Name);

                base.BackColor = value;

                if (this.GetOcx() != null)
                {
                    _BackColor = GetOleColorFromColor(value);
                }
            }
        }
        #endregion

        protected virtual void OnUserModeChanged(object sender,  EventArgs ea)
        {
            if (this.IsDisposed)
                throw new ObjectDisposedException(Name);

            if (this.GetOcx () != null)
            {
                // The sender is cast to the model type, so this handler expects to be raised by
                // the model it was subscribed to in Connect.
                _UserMode = ((KRCModel.IKRCModel)sender).UserMode;
            }
        }

        //Ein Wrapper kann über den Aufruf von Show(parameter) ein ModulProc im Wrapper aufrufen
        //-> So werden die Fähigkeiten des alten LogEmu gegeben.
        //parameter[0] muss dazu den integer-Wert der ProcID enthalten!
        //parameter[1] ParamList, muss String sein
        //parameter[i] > 1 Es können beliebig viele Parameter mit übergeben werden, welche bei der ParamList durch ";" getrennt hinzugefügt werden.
        public virtual void Show(object[] parameter)
        {
            if (this.IsDisposed)
                throw new ObjectDisposedException(Name);

            if (parameter == null)
                throw new ArgumentNullException();

            //Kann nicht aufgerufen werden, bevor etwas angeklemmt wurde!
            if (krcModel == null || this.GetOcx() == null)
            {
                if (TraceSwitches.General.TraceError)
                    Trace.WriteLine("Show impossible! " + this.Name);
                return;
            }

            // Reached only with a connected model and an existing OCX; otherwise Show returns
            // after tracing.
            showParameters = parameter;

            if (parameter.Length > 0)
            {
                #region Options with Parameters
                try
                {
                    // Int16.Parse throws for non-numeric text or values outside -32768..32767.
                    // That exception, like any other here, is caught below and only traced.
                    Int16 procID = Int16.Parse(parameter[0].ToString());

                    String paramList = String.Empty;

                    if (parameter.Length > 1)
                    {
                        paramList = parameter[1].ToString();

                        // Elements from index 2 onward are appended with ";". Example: {12, "a",
                        // 3, "b"} gives procID 12 and paramList "a;3;b".
                        for (int i = 2; i < parameter.Length; i++)
                            paramList += ";" + parameter[i];
                    }

                    ModulProcIdentifyer command = new ModulProcIdentifyer(this.Name, procID, paramList);
                    Show(command);
                }
                catch (Exception e)
                {
                    if (TraceSwitches.General.TraceError)
                    {
                        Trace.WriteLine("Show Failed! " + this.Name + "Cause: " + e.Message, "Error");
                        Trace.WriteLine(e.StackTrace);
                    }
                }
                #endregion
            }
            else
            {
                // With an empty array no proc runs; the plug-in only asks to be shown, and only
                // when it is not headless and currently hidden.
                if(thisPlugInDisplay.DisplayMode != DispMode.HeadlessMode && !Visible)
                    RaiseShowRequest();
            }
        }

        //Ein Wrapper kann über den Aufruf von Show(CommandIdentifyer) ein ModulProc im Wrapper aufrufen
        //-> So werden die Fähigkeiten des alten LogEmu gegeben.
        //procID ModulprocID
        //paramList, muss String sein
        public virtual void Show(CommandIdentifyer command)
        {
            Int16 procID = (Int16) command.Key;

            // Only proc ids 10 to 999 ask the host to show the plug-in first. Example: 12 raises a
            // show request when the plug-in is hidden and not headless, while 1 (used for Accept)
            // does not. The command is invoked in every case.
            if (thisPlugInDisplay.DisplayMode != DispMode.HeadlessMode && !Visible && procID > 9 && procID < 1000)
                RaiseShowRequest();

            thisPlugIn.InvokeCommand(command);
        }

        //Std-Funktionen

        #region Accept()
        void IPlugInDisplay.Accept()
        {
            try
            {
                // Exceptions from OnAccept are traced and swallowed, so a failing OCX does not
                // propagate into the host's accept handling.
                OnAccept();
            } 
            catch (System.Exception e)
            {
                if (TraceSwitches.General.TraceError)
                    Trace.Fail("AxWrapperBase Accept failed for " + Name, e.Message);
            }
        }

        protected virtual void OnAccept()
        {
            if (this.GetOcx() != null)
            {
                // Proc 1 is what this class sends for Accept; OnCancel uses 0 and ShowHelp uses 2.
                _ModulProc(1, "");
            }
            else
            {
                // With no OCX yet, an accept drops a pending connection, so later control creation
                // will not run OnConnection for it.
                if(connectionPending)
                    connectionPending = false;
                else
                    if (TraceSwitches.General.TraceError)
                        Trace.WriteLine("OnAccept before creation: " + Name);
            }
        }
        #endregion

        #region Cancel()
        void IPlugInDisplay.Cancel()
        {
            try
            {
                OnCancel();
            }
            catch (System.Exception e)
            {
                if (TraceSwitches.General.TraceError)
                    Trace.Fail("AxWrapperBase Cancel failed for " + Name, e.Message);
            }
        }

        protected virtual void OnCancel()
        {
            if (this.GetOcx() != null)
            {
                // Proc 0 is sent for Cancel; without an OCX it drops a pending connection in the
                // same way as OnAccept.
                _ModulProc(0, "");
            }
            else
            {
                if(connectionPending)
                    connectionPending = false;
                else
                    if (TraceSwitches.General.TraceError)
                        Trace.WriteLine("OnCancel before creation: " + Name);
            }
        }
        #endregion

        #region Apply()
        void IPlugInDisplay.Apply()
        {
            try
            {
                OnApply();
            }
            catch (System.Exception e)
            {
                if (TraceSwitches.General.TraceError)
                    Trace.Fail("AxWrapperBase Apply failed for " + Name, e.Message);
            }
        }

        protected virtual void OnApply()
        {
        }
        #endregion

        #region CommandBarMode
        CmdBarMode IPlugInDisplay.CommandBarMode
        {
            get
            {
                return commandBarMode;
            }
        }

        /// <summary>
        /// Raises ChangeCommandBarMode only when the mode actually differs.
        /// </summary>
        protected void SetCommandBarMode(CmdBarMode newValue)
        {
            if (newValue != commandBarMode)
            {
                commandBarMode = newValue;
                RaiseChangeCommandBarMode();
            }
        }    
        #endregion

        #region MenuBar
        MenuBarIdentifyer IPlugInDisplay.MenuBar
        {
            get
            {
                return GetMenuBarIntern();
            }
        }

        protected virtual MenuBarIdentifyer GetMenuBarIntern()
        {
            return currentMenuBar;
        }

        private MenuBarIdentifyer currentMenuBar;

        protected virtual void SetMenuBar(MenuBarIdentifyer menuBar)
        {
            // A new bar is stored when none exists yet or when its module or name differs. The
            // host is told only while connected and visible; otherwise the bar is kept and
            // returned through the MenuBar property.
            if (currentMenuBar == null || menuBar.Module != currentMenuBar.Module || menuBar.Name != currentMenuBar.Name)
            {
                currentMenuBar = menuBar;

                if (krcModel != null && this.Visible)
                    krcModel.Commands.SetMenuBar(this, new MenuBarEventArgs(menuBar));
            }
        }

        protected virtual void SetMenuBar(string module, string name)
        {
            SetMenuBar(new MenuBarIdentifyer(module, name));
        }

        protected virtual void SetMenuBar(string Name)
        {
            // Menu bars given by name alone default to module "MENU".
            SetMenuBar("MENU", Name);
        }
        #endregion

        #region SoftKeyBar
        protected SoftKeyBar currentSoftKeyBar; //Gibt Zurück welches Menu aktuell ist
        SoftKeyBar IPlugInDisplay.SoftKeyBar
        {
            get
            {
                return currentSoftKeyBar;
            }
        }

        protected virtual void SetSoftKeyBar(string module, string name)
        {
            // Dynamic bars are always rebuilt, even with an equal module and name. The host is
            // notified only while connected and while focus is inside this control.
            if (currentSoftKeyBar == null || currentSoftKeyBar.IsDynamic || module != currentSoftKeyBar.Module || name != currentSoftKeyBar.Name)
            {
                currentSoftKeyBar = new SoftKeyBar(module, name);

                if (krcModel != null && this.ContainsFocus)
                    krcModel.Commands.SetSoftKeyBar(this, new SoftKeyBarEventArgs(currentSoftKeyBar));
            }
        }

        protected virtual void SetSoftKeyBar(string name)
        {
            SetSoftKeyBar(moduleName, name);
        }

        protected internal void RaiseSoftKeyBar(String strSFKB)
        {
            SetSoftKeyBar(strSFKB);
        }

        protected internal void RaiseSoftKeyBar(String strModul, String strSFKB)
        {
            SetSoftKeyBar(strModul, strSFKB);
        }

        //nXPos have to be >= 1 and <= 8, every SoftKeyBar-Button
        protected internal void RaiseSoftKeyBtn(Int16 nBtn, String strBtn, Int16 nProcID, String strParaList)
        {
            // When no bar exists, one with the plug-in's module and an empty name is created to
            // hold the button.
            if (currentSoftKeyBar == null)
                currentSoftKeyBar = new SoftKeyBar(moduleName, "");

            currentSoftKeyBar.SetButton(nBtn, strBtn, nProcID, strParaList, moduleName, 0);

            // Unlike SetSoftKeyBar, this notifies the host whenever the control is visible,
            // regardless of focus.
            if (krcModel != null && this.Visible)
                krcModel.Commands.SetSoftKeyBar(this, new SoftKeyBarEventArgs(currentSoftKeyBar));
        }
        #endregion

        protected internal void RaiseCheckModulProc(Int16 nProcID, bool bCheck)
        {
            // Without a model the check state is silently dropped, because there is no command
            // service to forward it to.
            if (krcModel == null)
                return;

            CheckModulProcEventArgs eaMP = new CheckModulProcEventArgs(this.Name, nProcID, bCheck);
            krcModel.Commands.CheckModulProc(this, eaMP);
        }

        protected internal void RaiseEnableModulProc(Int16 nProcID, bool bEnable)
        {
            // Same as RaiseCheckModulProc: the enable state is ignored while no model is
            // connected.
            if (krcModel == null)
                return;

            EnableModulProcEventArgs eaMP = new EnableModulProcEventArgs(this.Name, nProcID, bEnable);
            krcModel.Commands.EnableModulProc(this, eaMP);
        }

        #region ParamKeyBar
        protected ParamKeyBar currentParamKeyBar;

        ParamKeyBar IPlugInDisplay.ParamKeyBar
        {
            get
            {
                return currentParamKeyBar;
            }
        }

        internal void RaiseParaKeyText(Int16 index, string text)
        {
            // The external index is mapped through CalcRealIndex, so -1 addresses slot 4.
            currentParamKeyBar[CalcRealIndex(index)].Text = text;
        }

        internal void RaiseParaKeyEnable(Int16 index, bool enable)
        {
            currentParamKeyBar[CalcRealIndex(index)].Enabled = enable;
        }

        internal void RaiseParaKeyValue(Int16 index, string valueText)
        {
            currentParamKeyBar[CalcRealIndex(index)].Value = valueText;
        }

        private void OnIncParam(object sender,  IncrementEventArgs ea)
        {
            // Increments are ignored until both an OCX and a model exist.
            if (this.GetOcx() != null && krcModel != null)
            {
                ParamKeyButton pkb = (ParamKeyButton) sender;

                // The Tag set in the constructor gives the OCX index: 0 to 3, or -1 for slot 4.
                _IncParam((Int16)pkb.Tag, ea.Plus, ea.Step);
            }
        }

        //Recalc extern index (-1) to intern index 4
        private Int16 CalcRealIndex(Int16 externIndex)
        {
            // Only -1 is remapped. Example: -1 gives 4 and 2 stays 2, while any other value is
            // passed to the ParamKeyBar indexer unchanged.
            if (externIndex == -1)
                return 4;
            else
                return externIndex;
        }
        #endregion

        #region CommandMap
        CommandMap IPlugIn.Commands
        {
            get
            {
                return commands;
            }
        }

        /// <summary>
        /// Null until SetCommandMap runs; Connect and Disconnect skip registration while it is
        /// null.
        /// </summary>
        private CommandMap commands;

        protected virtual void SetCommandMap(CommandMap commands)
        {
            this.commands = commands;
        }

        protected virtual void SetCommandMap(params CommandItem [] commands)
        {
            this.commands = new CommandMap(commands);
        }
        #endregion

        #region CanBeDisplayed
        bool IPlugInDisplay.CanBeDisplayed
        {
            get
            {
                return CanBeDisplayed;
            }
        }

        protected virtual bool CanBeDisplayed
        {
            get
            {
                // Not displayable when headless or after a failed handle creation.
                return thisPlugInDisplay.DisplayMode != DispMode.HeadlessMode && !createHandleFailed;
            }
        }
        #endregion

        #region DisplayMode
        DispMode IPlugInDisplay.DisplayMode
        {
            get
            {
                return displayMode;
            }
            set
            {
                // DisplayMode and DisplayStyle raise their change events only on an actual change.
                if (displayMode != value)
                {
                    displayMode = value;
                    RaiseChangeDisplayMode();
                }
            }
        }
        #endregion

        #region DisplayStyle
        DisplayStyleFlags IPlugInDisplay.DisplayStyle
        {
            get
            {
                return displayStyle;
            }
            set
            {
                if (displayStyle != value)
                {
                    displayStyle = value;
                    RaiseChangeDisplayStyle();
                }
            }
        }
        #endregion
        #endregion


        //Achtung für das ändern der Breite muss auch Movable gesetzt sein!
        protected internal void RaiseNewWidth(Int16 newWidth)
        {
            // Keeps the stored height, which is 370 once OnConnection or the PreferedSize getter
            // has set the size.
            SetPreferedSize(new Size(newWidth, preferedSize.Height));
        }

        protected internal virtual void RaiseCloseRequest()
        {
            // A close request is raised only while the control has a parent to be closed from.
            if (closeRequestHandler != null &&  Parent != null)
                closeRequestHandler(this, EventArgs.Empty);
        }

        protected internal void RaiseShowRequest()
        {
            RaiseShowRequest(true);
        }

        protected internal void RaiseShowRequest(bool select)
        {
            // Show requests are ignored while no model is connected.
            if (krcModel == null)
                return;

            // A call made while a handler is still running is ignored. The finally block resets
            // the guard even if a handler throws.
            if (!showRequested)
            {
                showRequested = true;

                try
                {
                    if (showRequestHandler != null)
                        showRequestHandler(this, new ShowRequestEventArgs(select));
                }
                finally
                {
                    showRequested = false;
                }
            }
        }

        protected void RaiseSubmitFocus()
        {
            if (submitFocusHandler != null)
                submitFocusHandler(this, EventArgs.Empty);
        }


        protected internal void RaiseHelp(String Module, String Key)
        {
            if (helpHandler != null)
            {
                HelpEventArgs ea = new HelpEventArgs(Module, Key);
                helpHandler(this, ea);
            }
        }

        void IPlugIn.ShowHelp()
        {
            // Proc 2 is sent for help; without an OCX the request is dropped.
            if (this.GetOcx() != null)
                _ModulProc(2, "");
        }

        void IPlugIn.ShowConfiguration()
        {
            OnShowConfiguration();
        }

        protected virtual void OnShowConfiguration()
        {
        }

        protected void OnConfigChanged(Object sender, EventArgs ea)
        {
            // The check uses Visible, not IsPlugInVisible. When the change is deferred,
            // DoPendingChanges applies it on the next visibility transition or at connection.
            if (Visible && this.GetOcx() != null)
            {
                configChangePending = false;
                _NewConDB();
            }
            else
            {
                configChangePending = true;
            }
        }

        protected void OnLanguageChanged(Object sender, BelneVel.KRCModel.Language.LanguageChangedEventArgs ea)
        {
            if (Visible && this.GetOcx() != null)
            {
                languageChangePending = false;
                _NewLanguage();
            }
            else
            {
                languageChangePending = true;
            }
        }

        /// <summary>
        /// Language is applied before configuration, and then user mode and log level are synced
        /// only where they differ. Without an OCX it returns early and leaves the flags set.
        /// Callers must ensure krcModel is non-null.
        /// </summary>
        protected void DoPendingChanges()
        {
            if (this.GetOcx() == null)
                return;

            if (languageChangePending)
            {
                languageChangePending = false;
                _NewLanguage();
            }

            if (configChangePending)
            {
                configChangePending = false;
                _NewConDB();
            }

            if (this._UserMode != krcModel.UserMode)
                this._UserMode = krcModel.UserMode;

            if (_LogLevel != (Int16)logLevel)
                _LogLevel = (Int16)logLevel;
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);

            // The plug-in counts as visible only while Visible is true and it has a parent, so
            // losing the parent also counts as becoming hidden.
            if (Visible && Parent != null)
            {
                if (!isPlugInVisible)
                {
                    isPlugInVisible = true;

                    PlugInVisibleChanged();
                }
            }
            else
            {
                if (isPlugInVisible)
                {
                    isPlugInVisible = false;

                    PlugInVisibleChanged();
                }
            }
        }

        private void PlugInVisibleChanged()
        {
            // Pending changes are applied only on the transition to visible and only while a model
            // is connected. The subclass hook runs on both transitions.
            if (IsPlugInVisible)
                if (krcModel != null) DoPendingChanges();

            try
            {
                OnIsPlugInVisibleChanged();
            }
            catch (NullReferenceException e)
            {
                // A NullReferenceException from the hook is traced and followed by
                // SafeNativeMethods.DumpMemory; other exceptions propagate to the caller.
                Trace.Fail(e.ToString());
                SafeNativeMethods.DumpMemory();
            }
        }

        public bool IsPlugInVisible
        {
            get
            {
                return isPlugInVisible;
            }
        }

        protected virtual void OnIsPlugInVisibleChanged()
        {
        }

        protected override void OnParentChanged(EventArgs e)
        {
            base.OnParentChanged(e);

            // A headless plug-in has its handle created as soon as it gets a parent, and its
            // pending connection is finished here instead of in OnCreateControl.
            if (this.GetOcx() == null && Parent != null && thisPlugInDisplay.DisplayMode == DispMode.HeadlessMode)
            {
                CreateHandle();

                if(connectionPending)
                    OnConnection();
            }
            else
            {
                if (this.GetOcx() != null || ocxInitialized)
                {
                    if (TraceSwitches.General.TraceInfo)
                        Trace.WriteLine("OnParentChanged: " + Name);
                }
            }

            // Re-evaluates plug-in visibility, since it depends on Parent as well as Visible.
            OnVisibleChanged(e);
        }

        //Normaly this method cab only called, if Visible = True
        protected override void OnCreateControl()
        {
            base.OnCreateControl();

            // Completes a connection that Connect left pending because no OCX existed yet.
            if (connectionPending)
                OnConnection();
        }

        protected override void CreateHandle()
        {
            try
            {
                base.CreateHandle();
                createHandleFailed = false;
            }
            catch (Exception)
            {
                // The failure is recorded so CanBeDisplayed turns false. The control is removed
                // from its parent and the exception is rethrown to the caller.
                createHandleFailed = true;
                Parent.Controls.Remove(this);

                throw;
            }
        }

        public void ParentVisibilityChanging(EventArgs e)
        {
            // Gives outside callers access to the protected OnParentVisibleChanged handler.
            this.OnParentVisibleChanged(e);
        }
    }
}
