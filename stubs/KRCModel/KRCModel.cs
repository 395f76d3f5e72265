/*
 * Stand-in for the host HMI's object model. KRCModelStandIn creates the dispatchers that the HMI
 * hands to each plug-in through IPlugIn.Connect and wires messages and log entries to its
 * language texts.
 */
using System;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Language;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;

namespace BelneVel.KRCModel
{
	public interface IKRCModel
	{
		LanguageDispatcher Language { get; }
		UserTextDispatcher UserText { get; }
		CommandDispatcher Commands { get; }
		MessageDispatcher Messages { get; }
		LogBookDispatcher LogBook { get; }
		short UserMode { get; }
		event EventHandler UserModeChanged;
	}

	public class KRCException : Exception
	{
		public KRCException(MessageData messageData)
			: base(messageData.Text)
		{
			this.messageData = messageData;
		}

		private readonly MessageData messageData;
		public MessageData MessageData { get { return messageData; } }
	}

	public class KRCModelStandIn : IKRCModel
	{
		public KRCModelStandIn()
		{
			language = new LanguageDispatcher();
			messages = new MessageDispatcher(language);
			logBook = new LogBookDispatcher(language);
		}

		private readonly LanguageDispatcher language;
		private readonly UserTextDispatcher userText = new UserTextDispatcher();
		private readonly CommandDispatcher commands = new CommandDispatcher();
		private readonly MessageDispatcher messages;
		private readonly LogBookDispatcher logBook;
		private short userMode;

		public LanguageDispatcher Language { get { return language; } }
		public UserTextDispatcher UserText { get { return userText; } }
		public CommandDispatcher Commands { get { return commands; } }
		public MessageDispatcher Messages { get { return messages; } }
		public LogBookDispatcher LogBook { get { return logBook; } }

		public event EventHandler UserModeChanged;

		/// <summary>
		/// Host side: a new user mode is announced with the model as sender.
		/// </summary>
		public short UserMode
		{
			get { return userMode; }
			set
			{
				if (userMode == value)
					return;
				userMode = value;
				if (UserModeChanged != null)
					UserModeChanged(this, EventArgs.Empty);
			}
		}
	}
}
