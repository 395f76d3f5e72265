/*
 * Implements the plug-in contract as a plain class, not a control, and routes its calls to
 * protected virtual hooks. Connect takes the model once, subscribes to language and configuration
 * changes, and registers any command map under the plug-in's name. It then runs the connection,
 * language and configuration hooks in that order. Commands go to the command map when one is set
 * and to the InvokeCommand hook otherwise.
 */
using System;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Commands;

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Summary description for PlugInService.
	/// </summary>
	public class PlugInService: IPlugIn
	{
		protected IPlugIn thisPlugIn { get { return this; } }

		protected IKRCModel krcModel;
		protected string name;
		private string moduleName;
		#region constructor and destructor
		public PlugInService()
		{
			// The module name is the runtime type's short name, so each subclass gets its own
			// name.
			moduleName = this.GetType().Name;
		}
		#endregion

		#region IPlugIn Implementation
		string IPlugIn.Name
		{
			get { return this.name; }
			set { this.name = value; }
		}
		string IPlugIn.ModuleName { get { return this.moduleName; } }
		/// <summary>
		/// A second call returns false and changes nothing, because the model is already set.
		/// </summary>
		bool IPlugIn.Connect(IKRCModel model)
		{
			if (krcModel != null) return false;
			krcModel = model;
			krcModel.Language.LanguageChanged += new BelneVel.KRCModel.Language.LanguageChangedEventHandler(OnLanguageChanged);
			krcModel.UserText.ConfigChanged += new BelneVel.KRCModel.Language.ConfigChangedEventHandler(OnConfigChanged);
			if (commands != null)
			{
				// Only a map set before Connect is registered. Calling SetCommandMap after Connect
				// only changes the map that InvokeCommand uses.
				krcModel.Commands.AddCommandMap(name, commands);
			}
			OnConnection();
			OnNewLanguage();
			OnNewConfigDB();
			return true;
		}
		protected virtual void OnConnection() { }

		void IPlugIn.Disconnect()
		{
			OnDisconnection();
			if (krcModel == null) return;
			krcModel.Language.LanguageChanged -= new BelneVel.KRCModel.Language.LanguageChangedEventHandler(OnLanguageChanged);
			krcModel.UserText.ConfigChanged -= new BelneVel.KRCModel.Language.ConfigChangedEventHandler(OnConfigChanged);
			if (commands != null)
				krcModel.Commands.RemoveCommandMap(name);
			krcModel = null;
		}

		protected virtual void OnDisconnection() { }

		void IPlugIn.Initialized()
		{
			OnInitialized();
		}
		protected virtual void OnInitialized() { }

		#region help
		private event HelpEventHandler helpEvent;
		event HelpEventHandler IPlugIn.Help { add { helpEvent += value; } remove { helpEvent -= value; } }
		/// <summary>
		/// Does nothing when no handler is attached.
		/// </summary>
		protected void RaiseHelp(string Module, string Key)
		{
			if (helpEvent != null)
			{
				HelpEventArgs e = new HelpEventArgs(Module, Key);
				helpEvent(this, e);
			}
		}
		protected virtual void OnShowHelp()
		{

		}

		void IPlugIn.ShowHelp()
		{
			OnShowHelp();
		}
		#endregion
		void IPlugIn.ShowConfiguration()
		{
			OnShowConfiguration();
		}
		private void OnShowConfiguration()
		{

		}

		LogData.LogLevels IPlugIn.LogLevel
		{
			get
			{
				return logLevel;
			}
			set
			{
				logLevel = value;
			}
		}
		void IPlugIn.InvokeCommand(CommandIdentifyer command)
		{
			if (commands != null)
			{
				commands.Invoke(command);
			}
			else
			{
				// Without a command map the virtual hook decides, and its bool result is not
				// passed back.
				InvokeCommand(command);
			}
		}
		protected virtual bool InvokeCommand(CommandIdentifyer command) { return false; }
		private CommandMap commands;
		CommandMap IPlugIn.Commands { get { return commands; } }
		protected virtual void SetCommandMap(CommandMap commands)
		{
			this.commands = commands;
		}
		protected virtual void SetCommandMap(params CommandItem[] commands)
		{
			this.commands = new CommandMap(commands);
		}
		#endregion

		#region Line Events

		/// <summary>
		/// Both model events only forward to the virtual hooks, which Connect also calls once
		/// directly.
		/// </summary>
		protected void OnConfigChanged(object sender, EventArgs e)
		{
			OnNewConfigDB();
		}
		protected virtual void OnNewConfigDB() { }

		protected virtual void OnNewLanguage() { }
		protected void OnLanguageChanged(object sender, BelneVel.KRCModel.Language.LanguageChangedEventArgs ea)
		{
			OnNewLanguage();
		}
		#endregion

		#region deprecated stuff
		private KRCModel.LogBook.LogData.LogLevels logLevel = LogData.LogLevels.Error;
		#endregion

		
	}
}
