/*
 * The contract between the host HMI and a plug-in. The host sets the plug-in's name, connects it
 * to its object model, and calls the plug-in's commands, help and configuration through it.
 */
using System;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.LogBook;

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Schnittstelle, über die der KRC ein PlugIn anspricht.
	/// </summary>
	public interface IPlugIn
	{
		string Name { get; set; }
		string ModuleName { get; }
		bool Connect(IKRCModel model);
		void Disconnect();
		void Initialized();
		event HelpEventHandler Help;
		void ShowHelp();
		void ShowConfiguration();
		LogData.LogLevels LogLevel { get; set; }
		void InvokeCommand(CommandIdentifyer command);
		CommandMap Commands { get; }
	}
}
