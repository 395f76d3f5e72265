using System;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Messages;
using BelneVel.KRCModel.LogBook;

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Erstellt und sendet Meldungen, Dialoge und Logbuch-Einträge eines Moduls.
	/// </summary>
	public class MessageHelper
	{
		#region Constructors and Destructor.

		/// <summary>
		/// Initialisiert die Klasse.
		/// </summary>
		/// <param name="source">Quelle der Message;</param>
		/// <param name="plugin" > Reference auf das PlugIns</param>
		public MessageHelper(string source, IPlugIn plugin)
			: this(source, plugin.ModuleName)
		{
		}

		/// <summary>
		/// Initialisiert die Klasse.
		/// </summary>
		/// <param name="source">Quelle der Message;</param>
		/// <param name="moduleName" >Name des Modules</param>
		public MessageHelper(string source, string moduleName)
		{
			// check moduleName and source.
			if ((moduleName == null)||(moduleName.Length == 0))
				throw new ArgumentException("Module name can't be null or empty!", "moduleName");
			// Both names are checked before either is stored, so a failed construction never
			// leaves a half-initialised helper; an empty string is rejected like null.
			if ((source == null)||(source.Length == 0))
				throw new ArgumentException("Source name can't be null or empty!", "source");
			this.source = source;
			this.moduleName = moduleName;
		}
		#endregion

		#region Impelmentations

		/// <summary>
		/// Erstellt eine Message. 
		/// Der Messagevierter wird von der Reference übernommen, der Messagetyp lautet
		/// "Info" und der Messageschlüssel setzt sich aus dem ModulNamen und der ID.ToString zusammen.
		/// 
		/// </summary>
		/// <param name="id">Message ID;</param>
		/// <param name="parameter" >Liste mit Strings, deine String-Liste (keine Zuweisung)</param>
		public MessageData CreateInfo(System.Enum id, params string[] parameter)
		{
			// Casting through object unboxes the enum to int, which throws InvalidCastException
			// unless the enum's underlying type is int. The enum member name becomes the message
			// key, so renaming a member changes the key.
			return krcModel.Messages.CreateMessage(MessageData.MessageTypes.Info, source, (int)(object)id, moduleName, id.ToString(), parameter);
		}

		/// <summary>
		/// Erstellt eine Message. 
		/// Der Messagevierter wird von der Reference übernommen, der Messagetyp lautet
		/// "Status" und der Messageschlüssel setzt sich aus dem ModulNamen und der ID.ToString zusammen.
		/// 
		/// </summary>
		/// <param name="id">Message ID;</param>
		/// <param name="parameter" >Liste mit Strings, deine String-Liste (keine Zuweisung)</param>
		public MessageData CreateState(System.Enum id, params string[] parameter)
		{
			// Same conversion as CreateInfo: the enum must be int-based, and its member name is
			// the key.
			return krcModel.Messages.CreateMessage(MessageData.MessageTypes.State, source, (int)(object)id, moduleName, id.ToString(), parameter);
		}

		/// <summary>
		/// Erstellt eine Message. 
		/// Der Messagevierter wird von der Reference übernommen, der Messagetyp lautet
		/// "Quittierung" und der Messageschlüssel setzt sich aus dem ModulNamen und der ID.ToString zusammen.
		/// 
		/// </summary>
		/// <param name="id">Message ID;</param>
		/// <param name="parameter" >Liste mit Strings, deine String-Liste (keine Zuweisung)</param>
		public MessageData CreateQuitt(System.Enum id, params string[] parameter)
		{
			// Same conversion as CreateInfo; only the message type differs.
			return krcModel.Messages.CreateMessage(MessageData.MessageTypes.Quit, source, (int)(object)id, moduleName, id.ToString(), parameter);
		}


		/// <summary>
		/// Erstellt einen Dialog. 
		/// Der Dialog-Key setzt sich aus dem ModulNamen und der ID.ToString zusammen.
		/// 
		/// </summary>
		/// <param name="id">Message ID;</param>
		/// <param name="answers" >Liste mit Strings,  Dialog-Antworten</param>
		protected DialogData CreateDialog(System.Enum id, params string[] answers)
		{
			// The enum must be int-based here as well, because the cast unboxes straight to int.
			return krcModel.Messages.CreateDialog(source, (int)(object)id, moduleName, id.ToString(), answers);
		}


		/// <summary>
		/// Erstellt eine Logbuch-Eintrag. 
		/// Die Log-Klasse wird auf Normal gesetzt und der Messageschlüssel setzt sich aus 
		/// dem ModulNamen und der ID.ToString zusammen.
		/// 
		/// </summary>
		/// <param name="id">Log ID;</param>
		/// <param name="parameter" >Liste mit Strings, hier muß im Momnet eine Liste vorhanden sein</param>
		protected LogData CreateLog(System.Enum id, params string[] parameter)
		{
			// Unlike the message methods, this unboxes to uint, so the log enum must have a uint
			// underlying type; an int-based enum throws InvalidCastException here.
			return krcModel.LogBook.CreateLog(LogData.LogClasses.Normal, LogData.LogTypes.Cell, source, (uint)(object) id, moduleName, id.ToString(), parameter);
		}

		/// <summary>
		/// Zeigt einen Nachrichtendialog. 
		/// </summary>
		/// <param name="id">Dialog-ID;</param>
		/// <param name="answers" >Liste mit Strings,  Dialog-Antworten</param>
		public DialogData ShowDialog(System.Enum id, params string[] answers)
		{
			// krcModel is static and is only set when a PlugInBase connects, so every call on this
			// class throws NullReferenceException until some plug-in has connected.
			return (DialogData) krcModel.Messages.Add( CreateDialog( id, answers));
		}
		#endregion

		#region Convienient Implementation

		/// <summary>
		/// Sendet eine Info-Message.
		/// </summary>
		/// <param name="id"> Message ID</param>
		/// <param name="parameter">Parameter</param>
		public void SendInfo(System.Enum id,params string[] parameter)
		{
			krcModel.Messages.Add(this.CreateInfo(id,parameter));
		}

		/// <summary>
		/// Sendet eine Status-Message.
		/// </summary>
		/// <param name="id"> Message ID</param>
		/// <param name="parameter">Parameter</param>
		public MessageData SendState(System.Enum id,params string[] parameter)
		{
			return krcModel.Messages.Add(this.CreateState(id,parameter));
		}

		/// <summary>
		/// Schreibt in das LogBuch des KRC.
		/// </summary>
		/// <param name="id">id der Message</param>
		/// <param name="parameter">parameter der Message</param>
		public void WriteLog(System.Enum id,params string[] parameter)
		{
			krcModel.LogBook.Add( this.CreateLog( id, parameter));
		}

		/// <summary>
		/// Sendet die Message einer Exception.
		/// </summary>
		/// <param name="ex">Exception, deren Message gesendet wird</param>
		public void SendError(KRCException ex)
		{
			// A null ex throws NullReferenceException here, before Add is reached.
			krcModel.Messages.Add(ex.MessageData);
		}

		#endregion

		#region Data
		/// <summary>
		/// Name der Modul-Quelle der Message.
		/// </summary>
		protected string source;

		/// <summary>
		/// Name des Moduls.
		/// </summary>
		protected string moduleName;

		/// <summary>
		/// KRC Object Model.
		/// </summary>
		static internal KRCModel.IKRCModel krcModel;

		#endregion
	}
}
