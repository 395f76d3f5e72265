using System;
using System.Windows.Forms;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;

using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.Language;
using BelneVel.KRCModel.Robot;
using BelneVel.KRCModel.Robot.Kcp;


namespace BelneVel.PlugIn
{
	/// <summary>
	/// Basisklasse für alle PlugIns
	/// </summary>
	public class PlugInBase : System.Windows.Forms.UserControl, IPlugIn, IPlugInDisplay
	{

		#region Constructors and Destructor.

		/// <summary>
		/// Initialisiert die Klasse mit DispMode.Normal and CmdBarMode.HideCustom
		/// </summary>
		public PlugInBase()
			: this(DispMode.Normal, CmdBarMode.HideCustom)
		{
		}
		#endregion

		#region IPlugIn Implementations

		/// <summary>
		/// Name dieses PlugIns
		/// </summary>
		string IPlugIn.Name
		{
			get { return this.Name; }
			set { this.Name = value; }
		}

		/// <summary>
		/// Benutzerez Name dieses PlugIns
		/// </summary>
		string IPlugIn.ModuleName
		{
			get { return moduleName; }
		}

		/// <summary>
		/// Registriert dieses PlugIn im KRC.
		/// </summary>
		/// <param name="model">KRC Dispatcher</param>
		bool IPlugIn.Connect(KRCModel.IKRCModel model)
		{
			// A second Connect is refused and returns false, keeping the first model and its event
			// subscriptions.
			if (krcModel != null)
				return false;
			this.krcModel = model;
			// Vorsicht!
			LanguageResources.krcModel = model;
			PlugIn.MessageHelper.krcModel = model;

			// Disconnect detaches these handlers again.
			krcModel.Language.LanguageChanged += new KRCModel.Language.LanguageChangedEventHandler(this.OnLanguageChanged);
			krcModel.UserText.ConfigChanged += new KRCModel.Language.ConfigChangedEventHandler(OnConfigChanged);

			// call application
			OnConnection();

			// Connect runs after the constructor, which already set these bars, so the defaults
			// only take effect again if OnConnection set them to null.
			if (currentSoftKeyBar == null)
				SetSoftKeyBar("skMAIN");

			if (thisPlugInDisplay.ParamKeyBar == null)
				SetParamKeyBar("MAIN");

			// register the commands of this plugin
			if (thisPlugIn.Commands != null)
				krcModel.Commands.AddCommandMap(Name, thisPlugIn.Commands);

			// finally..
			OnNewLanguage();
			OnNewConfigDB();
			return true;
		}

		/// <summary>
		/// Hier wird das Modul initialisiert.
		/// </summary>
		protected virtual void OnConnection()
		{
		}

		/// <summary>
		/// Entfernt es aus dem Setup.
		/// </summary>
		void IPlugIn.Disconnect()
		{
			OnDisconnection();
			if (krcModel == null)
				return;
			krcModel.Language.LanguageChanged -= new KRCModel.Language.LanguageChangedEventHandler(this.OnLanguageChanged);
			krcModel.UserText.ConfigChanged -= new KRCModel.Language.ConfigChangedEventHandler(OnConfigChanged);
			if (thisPlugIn.Commands != null)
				krcModel.Commands.RemoveCommandMap(Name);
			krcModel = null;
		}

		/// <summary>
		/// Hier wird jetzt das Modul wieder deinitialisiert.
		/// </summary>
		protected virtual void OnDisconnection()
		{
		}

		/// <summary>
		///   Wird von Track benutzt, um vor dem Setup manager aufruf auf das neue Setup hinzuweisen
		/// </summary>
		void IPlugIn.Initialized()
		{
			OnInitialized();
		}

		protected virtual void OnInitialized()
		{ }


		private event HelpEventHandler helpEvent;
		/// <summary>
		/// Event, das angesprungen wird, wenn jemand auf RaiseHelp hört. Leitet das
		/// helpEvent weiter...
		/// </summary>
		event HelpEventHandler IPlugIn.Help
		{
			add
			{
				helpEvent += value;
			}
			remove
			{
				helpEvent -= value;
			}
		}

		/// <summary>
		/// Kapselt die aufruf des HelpEvents und reicht sie weiter.
		/// </summary>
		/// <param name="Module"></param>
		/// <param name="Key"></param>
		protected void RaiseHelp(string Module, string Key)
		{
			if (helpEvent != null)
			{
				HelpEventArgs ea = new HelpEventArgs(Module, Key);
				helpEvent(this, ea);
			}
		}

		/// <summary>
		/// Wird vom UI im UserText dispatcher (for instance on HELP-Key) aufgerufen.
		/// </summary>
		void IPlugIn.ShowHelp()
		{
			OnShowHelp();
		}

		protected virtual void OnShowHelp()
		{
		}

		void IPlugIn.ShowConfiguration()
		{
			this.OnShowConfiguration();
		}

		private void OnShowConfiguration()
		{
		}

		/// <summary>
		/// Hier wird in der Implementierung der Loglevel der Applikaiton eingestellt. Hier ist dann 
		/// für jedes PlugIn die ensprechende Implementierung zu leisten. Wenn das PlugIn 
		/// Visual verändert wird, hier das LogLevel nachziehen!
		/// </summary>
		LogData.LogLevels IPlugIn.LogLevel
		{
			get { return logLevel; }
			set { logLevel = value; }
		}

		private LogData.LogLevels logLevel = LogData.LogLevels.Error;
		#endregion

		#region Command Implementations

		/// <summary>
		/// Führt ein Kommando aus.
		/// </summary>
		/// <param name="command">Das auszuführende Kommando</param>
		void IPlugIn.InvokeCommand(CommandIdentifyer command)
		{
			// When a command map exists, this virtual overload is never reached, so both paths do
			// not run.
			if (thisPlugIn.Commands != null)
				thisPlugIn.Commands.Invoke(command);
			else
				this.InvokeCommand(command);
		}


		/// <summary>
		/// Diese Methode implementiert in jedem Realiserungsplugin die Aufrufe der Kommandos.
		/// Die Kommandos, die nicht bearbeitet werden können, werden weitergeleitet.
		/// </summary>
		/// <param name="command">Das auszuführende Kommando</param>
		/// <returns>true wenn das Kommando bearbeitet worden ist.</returns>
		virtual protected bool InvokeCommand(CommandIdentifyer command)
		{
			return false;
		}

		/// <summary>
		/// Liste der unterstützen Kommandos.
		/// </summary>
		CommandMap IPlugIn.Commands
		{
			get { return commands; }
		}

		private CommandMap commands;

		/// <summary>
		/// Setzt die Liste der unterstützten Kommandos.
		/// </summary>
		/// <param name="commands">Die Liste der unterstützten Kommandos</param>
		virtual protected void SetCommandMap(CommandMap commands)
		{
			this.commands = commands;
		}

		/// <summary>
		/// Setzt die Liste der unterstützten Kommandos. 
		/// </summary>
		/// <param name="commands">Die Kommandos, die erkannt werden sollen</param>
		virtual protected void SetCommandMap(params CommandItem[] commands)
		{
			this.commands = new CommandMap(commands);
		}
		#endregion

		#region IPlugInDisplay Implementations

		void IPlugInDisplay.Accept()
		{
			OnAccept();
		}

		/// <summary>
		/// Markiert das PlugIn als akzeptierbar. Inpelmentierung der Basisklasse: 
		/// Es wird ein OnApply() ausgeführt und anschließend das Schließen angefordert.
		/// </summary>
		virtual protected void OnAccept()
		{
			// Apply runs before the close request, so the values are stored before the panel is
			// closed.
			OnApply();
			RaiseCloseRequest();
		}

		void IPlugInDisplay.Cancel()
		{
			OnCancel();
		}

		/// <summary>
		/// Markiert das PlugIn als canceled. Implementierung der Basisklasse: Schließen anfordern.
		/// </summary>
		virtual protected void OnCancel()
		{
			RaiseCloseRequest();
		}

		void IPlugInDisplay.Apply()
		{
			OnApply();
		}

		/// <summary>
		/// Informiert das PlugIn, daß die Werte, die gesetzt worden sind, 
		/// wirksam werden sollen. Da diese Applikation keine applizierbaren Parameter hat,
		/// wird hier nichts ausgeführt.
		/// </summary>
		virtual protected void OnApply()
		{
		}

		private event EventHandler changePreferedSizeEvent;
		event EventHandler IPlugInDisplay.ChangePreferedSize
		{
			add
			{
				changePreferedSizeEvent += value;
			}
			remove
			{
				changePreferedSizeEvent -= value;
			}
		}

		/// <summary>
		/// Löst den Aufruf für den Event ChangePreferedSize aus
		/// </summary>
		private void RaiseChangePreferedSize()
		{
			if (changePreferedSizeEvent != null)
				changePreferedSizeEvent(this, EventArgs.Empty);
		}

		/// <summary>
		/// Größe des Displays.
		/// </summary>
		System.Drawing.Size IPlugInDisplay.PreferedSize
		{
			get
			{
				// The empty size is replaced by DefaultSize on first read and kept, so a later
				// SetPreferedSize is needed to change it.
				if (preferedSize.IsEmpty)
					preferedSize = this.DefaultSize;
				return preferedSize;
			}
		}

		/// <summary>
		/// Setzt die Displaygröße.
		/// </summary>
		/// <param name="size">Die bevorzugte Größe</param>
		/// <param name="force"></param>
		protected void SetPreferedSize(Size size, bool force)
		{
			// force raises the event even when the size is unchanged, for listeners that have to
			// re-layout anyway.
			if ((preferedSize != size) || force)
			{
				preferedSize = size;
				RaiseChangePreferedSize();
			}
		}

		private System.Drawing.Size preferedSize = Size.Empty;

		/// <summary>
		/// Zeigt, ob es Sinn macht, das UserControl anzuzeigen, wenn der KRC es von sich aus
		/// entscheiden will.
		/// Im ContainerMode eher nicht!
		/// </summary>
		bool IPlugInDisplay.CanBeDisplayed
		{
			get { return CanBeDisplayed; }
		}

		/// <summary>
		/// Zeigt, ob es Sinn macht, das UserControl anzuzeigen, wenn der KRC es von sich aus.
		/// entscheiden will. Zum Einbinden in andere Abhängigkeiten.
		/// </summary>
		protected virtual bool CanBeDisplayed
		{
			// Overrides should keep the container rule: a container panel is never offered for
			// display on its own.
			get { return thisPlugInDisplay.DisplayMode != DispMode.Container; }
		}

		private event ChangeDisplayModeEventHandler changeDisplayModeEvent;
		event ChangeDisplayModeEventHandler IPlugInDisplay.ChangeDisplayMode
		{
			add
			{
				changeDisplayModeEvent += value;
			}
			remove
			{
				changeDisplayModeEvent -= value;
			}
		}

		private void RaiseChangeDisplayMode()
		{
			if (changeDisplayModeEvent != null)
			{
				ChangeDisplayModeEventArgs ea = new ChangeDisplayModeEventArgs(displayMode);
				changeDisplayModeEvent(this, ea);
			}
		}

		/// <summary>
		/// Abfragen und Zuweisen des DisplayMode.
		/// </summary>
		DispMode IPlugInDisplay.DisplayMode
		{
			get { return displayMode; }
			set
			{
				if (displayMode != value)
				{
					displayMode = value;
					// Only the setter raises the event, and only on a real change; the
					// constructor's initial mode raises nothing.
					OnChangeDisplayMode();
				}
			}
		}

		/// <summary>
		/// Hiermit wird der interne Displaymode verändert. Wird diese Methode 
		/// überschrieben, muß sie noch per 'base'-Aufruf den Event auslösen.
		/// </summary>
		virtual protected void OnChangeDisplayMode()
		{
			RaiseChangeDisplayMode();
		}

		private event ChangeCommandBarModeEventHandler changeCommandBarModeEvent;
		event ChangeCommandBarModeEventHandler IPlugInDisplay.ChangeCommandBarMode
		{
			add
			{
				changeCommandBarModeEvent += value;
			}
			remove
			{
				changeCommandBarModeEvent -= value;
			}
		}

		private void RaiseChangeCommandBarMode()
		{
			if (changeCommandBarModeEvent != null)
			{
				ChangeCommandBarModeEventArgs ea = new ChangeCommandBarModeEventArgs(commandBarMode);
				changeCommandBarModeEvent(this, ea);
			}
		}

		/// <summary>
		/// Darstellungsmodus der Kommandoleiste.
		/// </summary>
		CmdBarMode IPlugInDisplay.CommandBarMode
		{
			get { return commandBarMode; }
		}

		/// <summary>
		/// Zuweisung des Darstellungsmodus der Kommandoleiste.
		/// </summary>
		/// <param name="newValue">Der neue Wert</param>
		protected void SetCommandBarMode(CmdBarMode newValue)
		{
			if (newValue != commandBarMode)
			{
				commandBarMode = newValue;
				RaiseChangeCommandBarMode();
			}
		}

		private event ChangeDisplayStyleEventHandler changeDisplayStyleEvent;
		event ChangeDisplayStyleEventHandler IPlugInDisplay.ChangeDisplayStyle
		{
			add
			{
				changeDisplayStyleEvent += value;
			}
			remove
			{
				changeDisplayStyleEvent -= value;
			}
		}

		private void RaiseChangeDisplayStyle()
		{
			if (changeDisplayStyleEvent != null)
			{
				ChangeDisplayStyleEventArgs ea = new ChangeDisplayStyleEventArgs(displayStyle);
				changeDisplayStyleEvent(this, ea);
			}
		}

		/// <summary>
		/// Benutzer Style des Displaybereiches.
		/// </summary>
		DisplayStyleFlags IPlugInDisplay.DisplayStyle
		{
			get { return displayStyle; }
			set
			{
				if (displayStyle != value)
				{
					displayStyle = value;
					OnChangeDisplayStyle();
				}
			}
		}

		/// <summary>
		/// Verändert den internen Wert des DisplayStlyle.
		/// </summary>
		virtual protected void OnChangeDisplayStyle()
		{
			RaiseChangeDisplayStyle();
		}

		private DisplayStyleFlags displayStyle;

		private event EventHandler closeRequestEvent;
		event EventHandler IPlugInDisplay.CloseRequest
		{
			add
			{
				closeRequestEvent += value;
			}
			remove
			{
				closeRequestEvent -= value;
			}
		}


		/// <summary>
		/// Fordert das Schließen des UserControls an.
		/// </summary>
		protected void RaiseCloseRequest()
		{
			if (closeRequestEvent != null)
				closeRequestEvent(this, EventArgs.Empty);
		}


		private event EventHandler submitFocusEvent;
		event EventHandler IPlugInDisplay.SubmitFocus
		{
			add
			{
				submitFocusEvent += value;
			}
			remove
			{
				submitFocusEvent -= value;
			}
		}

		/// <summary>
		///   Löst ein RaiseSubmitFocus, welches das Frontend anweist, den Focus zu setzen
		/// </summary>
		protected void RaiseSubmitFocus()
		{
			if (submitFocusEvent != null)
				submitFocusEvent(this, EventArgs.Empty);
		}

		private event ShowRequestEventHandler showRequestEvent;
		event ShowRequestEventHandler IPlugInDisplay.ShowRequest
		{
			add
			{
				showRequestEvent += value;
			}
			remove
			{
				showRequestEvent -= value;
			}
		}

		/// <summary>
		/// Löst einen ShowRequest mit Auswahl aus.
		/// </summary>
		protected void RaiseShowRequest()
		{
			RaiseShowRequest(true);
		}

		/// <summary>
		/// Löst einen ShowRequest aus.
		/// </summary>
		protected void RaiseShowRequest(bool select)
		{
			if (showRequestEvent != null)
				showRequestEvent(this, new ShowRequestEventArgs(select));
		}

		/// <summary>
		/// Hiermit wird via Event eine Show-Anforderung gestartet.
		/// Wenn das UserControl nicht im Container-Modus und nicht sichtbar ist,
		/// wird die Anzeige angefordert.
		/// </summary>
		virtual public void Show(object[] parameter)
		{
			// The parameters are stored even for a panel that is already visible or in container
			// mode, so a derived class can read them on its next show.
			showParameters = parameter;
			if ((displayMode != DispMode.Container) && !this.Visible)
				RaiseShowRequest();
		}

		virtual public void Show(CommandIdentifyer command)
		{
			// show first - if possible
			if ((displayMode != DispMode.Container) && !this.Visible)
				RaiseShowRequest();

			// now invoke the command	
			this.thisPlugIn.InvokeCommand(command);
		}

		/// <summary>
		/// Die aktuelle MenuBar-Id, wenn in manus.apl die MenuBar gesetzt ist.
		/// </summary>
		MenuBarIdentifyer IPlugInDisplay.MenuBar
		{
			get { return currentMenuBar; }
		}

		/// <summary>
		/// Setzt die MenuBar auf den angegebenen Wert.
		/// </summary>
		/// <param name="menuBar">Die ID der aktuellen MenuBar</param>
		virtual protected void SetMenuBar(MenuBarIdentifyer menuBar)
		{
			// Comparison is by Module and Name, not by reference; a new identifier with the same
			// values sends nothing.
			if ((currentMenuBar == null)
				|| (menuBar.Module != currentMenuBar.Module)
				|| (menuBar.Name != currentMenuBar.Name))
			{
				currentMenuBar = menuBar;
				// A bar set before Connect is only stored; it is not pushed to the model.
				if (krcModel != null)
					krcModel.Commands.SetMenuBar(this, new MenuBarEventArgs(currentMenuBar));
			}
		}

		/// <summary>
		/// Setzt die aktuelle MenuBar auf den Wert, der durch Name und Modulname angegeben wird.
		/// </summary>
		/// <param name="moduleName">Der Name des Moduls, in dem die MenuBar enthalten ist</param>
		/// <param name="name">Der Name der MenuBar</param>
		virtual protected void SetMenuBar(string moduleName, string name)
		{
			SetMenuBar(new MenuBarIdentifyer(moduleName, name));
		}
		/// <summary>
		/// Setzt die aktuelle MenuBar aus dem Modul "MENU".
		/// </summary>
		/// <param name="name">Der Name der MenuBar</param>
		virtual protected void SetMenuBar(string name)
		{
			SetMenuBar("MENU", name);
		}

		/// <summary>
		/// Die aktuelle SoftKeyBar-Id, wenn in manus.apl die SoftKeyBar gesetzt ist.
		/// </summary>
		SoftKeyBar IPlugInDisplay.SoftKeyBar
		{
			get { return currentSoftKeyBar; }
		}

		/// <summary>
		/// Setzt die SoftKeyBar auf den angegebenen Wert.
		/// </summary>
		/// <param name="skb">Die ID der aktuellen SoftKeyBar</param>
		virtual protected void SetSoftKeyBar(SoftKeyBar skb)
		{
			// Equals is called on the current bar, so a null skb replaces a non-null bar without
			// throwing.
			if ((currentSoftKeyBar == null) || !currentSoftKeyBar.Equals(skb))
			{
				currentSoftKeyBar = skb;
				if (krcModel != null)
					krcModel.Commands.SetSoftKeyBar(this, new SoftKeyBarEventArgs(currentSoftKeyBar));
			}
		}

		/// <summary>
		/// Setzt die aktuelle SoftKeyBar auf den Wert, der durch Name angegeben wird.
		/// Der Modulname aus moduleName wird benutzt.
		/// </summary>
		/// <param name="name">Der Name der SoftKeyBar</param>
		virtual protected void SetSoftKeyBar(string name)
		{
			SetSoftKeyBar(moduleName, name);
		}

		/// <summary>
		/// Setzt die aktuelle SoftKeyBar auf den Wert, der durch Name und Modulname angegeben wird.
		/// </summary>
		/// <param name="moduleName">Der Name des Moduls, in dem die SoftKeyBar enthalten ist</param>
		/// <param name="name">Der Name der SoftKeyBar</param>
		virtual protected void SetSoftKeyBar(string moduleName, string name)
		{
			SetSoftKeyBar(new SoftKeyBar(moduleName, name));
		}

		ParamKeyBar IPlugInDisplay.ParamKeyBar
		{
			get { return currentParamKeyBar; }
		}

		/// <summary>
		/// Setzt die aktuelle ParamKeyBar
		/// </summary>
		/// <param name="moduleName">Der Name des Modules</param>
		/// <param name="name">des ParamKeyBar</param>
		virtual protected void SetParamKeyBar(string moduleName, string name)
		{
			SetParamKeyBar(new ParamKeyBar(moduleName, name));
		}

		/// <summary>
		/// Setzt die aktuelle ParamKeyBar ohne Modulname
		/// </summary>
		/// <param name="name">paramBar</param>
		virtual protected void SetParamKeyBar(string name)
		{
			SetParamKeyBar(new ParamKeyBar(moduleName, name));
		}

		/// <summary>
		/// Setzt die aktuelle ParamKeyBar
		/// </summary>
		/// <param name="pkb">Neue ParamKeyBar</param>
 		virtual protected void SetParamKeyBar(ParamKeyBar pkb)
		{
			// Unlike the other bars, this is always assigned and only pushed while visible;
			// nothing in this class pushes it again once the panel becomes visible.
			currentParamKeyBar = pkb;
			if ((krcModel != null)
				&& this.Visible)
				krcModel.Commands.SetParamKeyBar(this, new ParamKeyBarEventArgs(currentParamKeyBar));
		}
		#endregion

		#region Paint and Processing Routines.

		/// <summary>
		/// Wird von unten aus dem Kernel aufgerufen, wenn in der Config im Userbereich Parameter verändert worden sind.
		/// Dann kann das gesamte Panel neu gezeichnet werden.
		/// </summary>
		protected void OnConfigChanged(object sender, EventArgs e)
		{
			// While hidden, the change is only recorded and is replayed in
			// OnIsPlugInVisibleChanged; this avoids redrawing a panel nobody sees.
			if (!Visible)
			{
				configChangePending = true;
				return;
			}

			configChangePending = false;
			OnNewConfigDB();
		}

		/// <summary>
		/// Die Datenbank wurde geändert oder das PlugIn neu geladen.
		/// </summary>
		virtual protected void OnNewConfigDB()
		{
			// Overrides must call base, or a pending flag set before a forced reload stays true
			// and triggers a second reload.
			configChangePending = false;
		}

		/// <summary>
		/// Informiert die abgeleitete Klasse, daß die Sprache geändert wurde und
		/// noch einmal alle Displaytexte vom neuen Sprach-Object geholt werden müssen.
		/// </summary>
		virtual protected void OnNewLanguage()
		{
			// Overrides must call base for the same reason as in OnNewConfigDB.
			languageChangePending = false;
		}

		/// <summary>
		/// Wird aufgerufen, wenn die Sprache gewechselt wird.
		/// </summary>
		protected void OnLanguageChanged(object sender, LanguageChangedEventArgs ea)
		{
			if (!Visible)
			{
				languageChangePending = true;
				return;
			}
			languageChangePending = false;
			OnNewLanguage();
		}

		protected override void OnVisibleChanged(EventArgs e)
		{
			base.OnVisibleChanged(e);
			// The panel only counts as shown when it is visible and has a parent; the flag avoids
			// repeated notifications for the same state.
			if (this.Visible && (Parent != null))
			{
				if (!this.isPlugInVisible)
				{
					isPlugInVisible = true;
					OnIsPlugInVisibleChanged();
				}
			}
			else
			{
				if (isPlugInVisible)
				{
					isPlugInVisible = false;
					OnIsPlugInVisibleChanged();
				}
			}
		}

		protected override void OnParentChanged(EventArgs e)
		{
			base.OnParentChanged(e);
			// A new or removed parent changes effective visibility without a VisibleChanged, so
			// the check is repeated here.
			OnVisibleChanged(e);
		}

		public bool IsPlugInVisible
		{
			get
			{
				return isPlugInVisible;
			}
		}

		/// <summary>
		/// Holt anstehende Sprach- und Konfigurationsänderungen nach, sobald das UserControl sichtbar wird.
		/// </summary>
		protected virtual void OnIsPlugInVisibleChanged()
		{
			// Pending language work is replayed before configuration work, so configuration code
			// sees the new texts.
			if (IsPlugInVisible && (krcModel != null))
			{
				if (languageChangePending)
				{
					languageChangePending = false;
					OnNewLanguage();
				}
				if (configChangePending)
				{
					configChangePending = false;
					OnNewConfigDB();
				}
			}
		}
		#endregion

		#region Process keyboard events.

		private const int WM_KEYDOWN = 0x100;
		private const int WM_KEYUP = 0x101;
		private const int WM_SYSKEYDOWN = 0x104;
		private const int WM_SYSKEYUP = 0x105;

		/// <summary>
		/// Verarbeitet Return (Accept) und Escape (Cancel).
		/// </summary>
		protected override bool ProcessDialogKey(Keys keyData)
		{
			try
			{
				// Only plain Return and Escape are taken; with a modifier the key goes to the base
				// class.
				switch(keyData)
				{
					case Keys.Return:
						OnAccept();
						break;
					case Keys.Escape:
						OnCancel();
						break;
					default:
						return base.ProcessDialogKey(keyData);
				}
			}
			catch (Exception e)
			{
				// Exceptions from accept or cancel are swallowed, and the key still counts as
				// handled so it does not reach other controls.
				if (TraceSwitches.General.TraceError)
					Trace.Fail("PlugInBase ProcessDialogKey failed in: " + this.Name, e.Message);
			}
			return true;
		}


		/// <summary>
		/// Wechselt zum nächsten Control, wenn die Basisklasse die Tab-Taste nicht verarbeitet hat.
		/// </summary>
		protected override bool ProcessTabKey(bool forward)
		{
			bool isHandled = base.ProcessTabKey(forward);
			if (!isHandled)
				isHandled = this.SelectNextControl(this.ActiveControl, forward, /* tabStopOnly */ true, /* nested */ true, /* wrap */ true);
			return isHandled;
		}

		/// <summary>
		/// Verarbeitet KCP-Tastenmeldungen, bevor die Message weitergeleitet wird.
		/// </summary>
		/// <param name="msg">Window Message</param>
		/// <returns>true wenn die Message bearbeitet worden ist.</returns>
		public override bool PreProcessMessage(ref Message msg)
		{
			// Check for key messages
			// Messages that call methods of PlugInBase should be added here
			if (ProcessKcpKeyMsg(ref msg))
				// Message is answered
				return true;
			// Forwarding message
			return base.PreProcessMessage(ref msg);
		}

		/// <summary>
		/// Verwendet den Zugriff auf ProcessKeyPreview, um KeyDown
		/// und KeyUp Meldungen zu empfangen.
		/// </summary>
		/// <param name="msg">Window Message</param>
		/// <returns>true wenn diese Methode die Message bearbeitet hat. Ansonsten das Ergebnis der Basisklasse.</returns>
		protected override bool ProcessKeyPreview(ref Message msg)
		{
			// Scan for keeping track of key messages.
			// Messages that call methods of PlugInBase should be added here
			if (ProcessKcpKeyMsg(ref msg))
				// Message is answered
				return true;
			// Forwarding message
			return base.ProcessKeyPreview(ref msg);
		}

		/// <summary>
		/// Verwendet WM_KEYDOWN, WM_KEYUP, WM_SYSKEYDOWN und WM_SYSKEYUP Messages, um 
		/// sie in KeyDown, KeyUp Ereignisargumente zu verwandeln.
		/// </summary>
		/// <param name="msg">Window Message</param>
		/// <returns>true wenn die Message von dieser Methode bearbeitet worden ist, ansonsten false.</returns>
		protected bool ProcessKcpKeyMsg(ref Message msg)
		{
			if ((msg.Msg == WM_KEYDOWN) ||
				(msg.Msg == WM_KEYUP) ||
				(msg.Msg == WM_SYSKEYDOWN) ||
				(msg.Msg == WM_SYSKEYUP))
				
			{
				// Only the low 16 bits of WParam are checked against the defined KcpKeys; other
				// keys fall through to normal processing.
				if (Enum.IsDefined(typeof(KcpKeys), (KcpKeys)(msg.WParam.ToInt32() & 0xffff)))
				{
					KcpKeyEventArgs e = new KcpKeyEventArgs(msg.WParam.ToInt32());
					if ((msg.Msg == WM_KEYDOWN) || (msg.Msg == WM_SYSKEYDOWN))
						this.OnKcpKeyDown(e);
					else
						this.OnKcpKeyUp(e);
					// A message counts as consumed only when the handler sets Handled; otherwise
					// it keeps being routed.
					if (e.Handled)
						return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Von der abgeleiteten Klasse überschrieben, um eine KcpKey-Botschaft zu bearbeiten.
		/// </summary>
		/// <param name="e">Argument, das beschreibt, welche Taste gedrückt worden ist.</param>
		virtual protected void OnKcpKeyDown(KcpKeyEventArgs e)
		{
		}

		/// <summary>
		/// Von der abgeleiteten Klasse überschrieben, um eine KcpKey-Botschaft zu bearbeiten.
		/// </summary>
		/// <param name="e">Argument, das beschreibt, welche Taste gedrückt worden ist.</param>
		virtual protected void OnKcpKeyUp(KcpKeyEventArgs e)
		{
		}
		#endregion

		#region Member Variables
		/// <summary>
		/// KRC Object Model.
		/// </summary>
		protected KRCModel.IKRCModel krcModel;

		/// <summary>
		/// Zeigt, ob es noch ein nicht veranlasstes Sprachupdate gibt.
		/// </summary>
		private bool languageChangePending = true;

		/// <summary>
		/// Zeigt, ob die Configuration geändert worden ist und noch nicht veranlasst ist.
		/// </summary>
		private bool configChangePending = true;

		/// <summary>
		/// Aktueller Darstellungsmodus.
		/// </summary>
		private DispMode displayMode;

		/// <summary>
		/// Aktueller Darstellungsmodus der Kommandoleiste.
		/// </summary>
		private CmdBarMode commandBarMode;

		/// <summary>
		/// Die aktuelle MenuBar id, wenn in manus.apl die MenuBar gesetzt ist.
		/// </summary>
		private KRCModel.Commands.MenuBarIdentifyer currentMenuBar;

		/// <summary>
		/// Die aktuelle SoftKey-Bar, wenn in manus.apl die SoftKeyBar gesetzt ist.
		/// </summary>
		private KRCModel.Commands.SoftKeyBar currentSoftKeyBar;

		/// <summary>
		/// Die aktuelle ParamKeyBar.
		/// </summary>
		private KRCModel.Commands.ParamKeyBar currentParamKeyBar;

		/// <summary>
		/// Zeigt, ob das UserControl sichtbar ist und ein Parent hat.
		/// </summary>
		private bool isPlugInVisible;

		/// <summary>
		/// Kurzform der Referenz auf das IPlugIn-Interface.
		/// </summary>
		protected IPlugIn thisPlugIn
		{
			get { return this; }
		}

		/// <summary>
		/// Kurzform der Referenz auf das IPlugInDisplay-Interface.
		/// </summary>
		protected IPlugInDisplay thisPlugInDisplay
		{
			get { return this; }
		}
		/// <summary>
		/// Parameter des letzten Show-Aufrufs.
		/// </summary>
		protected object[] showParameters = new object[0];
		#endregion

		/// <summary>
		/// Initialisiert die Plugin-Basisklasse.
		/// </summary>
		/// <param name="displayMode">Anfängliche Darstellungsmodus</param>
		/// <param name="commandBarMode">Anfängliche Darstellungsmodus der Command-Bar</param>
		public PlugInBase(DispMode displayMode, CmdBarMode commandBarMode)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();

			// get the basic properties
			moduleName = this.GetType().Name;
			// The type name serves as the control name, the header text and the module name, so
			// renaming the class changes the bar and message keys.
			this.Name = moduleName;
			this.Text = moduleName;
			this.displayMode = displayMode;
			this.commandBarMode = commandBarMode;


			// set the bars
			SetParamKeyBar("MAIN");
			SetSoftKeyBar("skMAIN");

			// We react on the header
			labelHeader.Click += new EventHandler(OnHeaderClicked);

			// The panel does not take a tab stop itself; focus goes to its child controls.
			this.TabStop = false;
		}

		/// <summary>
		/// Ein- und Ausschalten des Überschriften.
		/// </summary>
		public bool Header
		{
			get { return labelHeader.Visible; }
			set { labelHeader.Visible = value; }
		}

		/// <summary>
		/// Für die grafische Anzeige des Headers.
		/// </summary>
		private System.Windows.Forms.Label labelHeader;

		private void InitializeComponent()
		{
			this.labelHeader = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// labelHeader
			// 
			this.labelHeader.BackColor = System.Drawing.SystemColors.InactiveCaption;
			this.labelHeader.Dock = System.Windows.Forms.DockStyle.Top;
			this.labelHeader.ForeColor = System.Drawing.SystemColors.InactiveCaptionText;
			this.labelHeader.Name = "labelHeader";
			this.labelHeader.Size = new System.Drawing.Size(224, 16);
			this.labelHeader.TabIndex = 0;
			this.labelHeader.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
			// 
			// PlugInBase
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.labelHeader});
			this.Size = new System.Drawing.Size(224, 312);
			this.ResumeLayout(false);

		}

		#region Changed OnTextChanged in case of changing text

		/// <summary>
		/// Reicht OnTextChanged an die Basisklasse weiter
		/// </summary>
		/// <param name="e"></param>
		protected override void OnTextChanged(EventArgs e)
		{
			base.OnTextChanged (e);
			// Keeps the header label in line with Text, including the type name set in the
			// constructor.
			labelHeader.Text = this.Text;
		}
		#endregion

		#region Change header state (active/noactive) in case of (lostfocus/focus)

		/// <summary>
		/// Setzt beim Klick auf die Überschrift den Focus auf dieses Control.
		/// </summary>
		/// <param name="sender"></param>
		private void OnHeaderClicked(object sender, EventArgs ea)
		{
			if (!this.ContainsFocus)
				this.Focus();
		}

		/// <summary>
		/// Informiert, wenn der Focus auf dieses Control gesetzt wird. Die abgeleitete Klasse muß diese Methode
		/// überschreiben, um zusätzliche Aktionen durchzuführen.
		/// </summary>
		/// <param name="ea"></param>
		protected override void OnEnter(EventArgs ea)
		{
			// The header colours mark which panel holds focus; OnLeave switches them back.
			labelHeader.BackColor = SystemColors.ActiveCaption;
			labelHeader.ForeColor = SystemColors.ActiveCaptionText;
			base.OnEnter (ea);
		}

		/// <summary>
		/// Informiert, wenn der Focus das Control verläßt. Die abgeleitete Klasse muß diese Methode
		/// überschreiben, um zusätzliche Aktionen durchzuführen.
		/// </summary>
		/// <param name="ea"></param>
		protected override void OnLeave(EventArgs ea)
		{
			labelHeader.BackColor = SystemColors.InactiveCaption;
			labelHeader.ForeColor = SystemColors.InactiveCaptionText;
			base.OnLeave (ea);
		}
		#endregion

		protected override void OnGotFocus(EventArgs e)
		{
			base.OnGotFocus(e);
		}

		public void ParentVisibilityChanging(EventArgs e)
		{
			this.OnParentVisibleChanged(e);
		}
		#region fields

		/// <summary>
		/// User-visible name of this request.
		/// Default is the type name of this application.
		/// </summary>
		protected string moduleName;
		#endregion
	}
}
