/*
 * Stand-in for the host HMI's message window: messages and dialogs take their text from the
 * language dispatcher, and the messages added are kept in a list that the host reads.
 */
using System;
using System.Collections.Generic;
using BelneVel.KRCModel.Language;

namespace BelneVel.KRCModel.Messages
{
	public class MessageData
	{
		public enum MessageTypes { Info, State, Quit }

		public MessageData(MessageTypes type, string source, int id, string module, string key, string text)
		{
			this.type = type;
			this.source = source;
			this.id = id;
			this.module = module;
			this.key = key;
			this.text = text;
		}

		private readonly MessageTypes type;
		private readonly string source;
		private readonly int id;
		private readonly string module;
		private readonly string key;
		private readonly string text;
		public MessageTypes Type { get { return type; } }
		public string Source { get { return source; } }
		public int Id { get { return id; } }
		public string Module { get { return module; } }
		public string Key { get { return key; } }
		public string Text { get { return text; } }
	}

	/// <summary>
	/// A message that waits for one of its answers, so it is acknowledged like a Quit message.
	/// </summary>
	public class DialogData : MessageData
	{
		public DialogData(string source, int id, string module, string key, string text, string[] answers)
			: base(MessageTypes.Quit, source, id, module, key, text)
		{
			this.answers = answers;
		}

		private readonly string[] answers;
		public string[] Answers { get { return answers; } }
	}

	public class MessageDispatcher
	{
		public MessageDispatcher(LanguageDispatcher language)
		{
			this.language = language;
		}

		private readonly LanguageDispatcher language;
		private readonly List<MessageData> items = new List<MessageData>();

		/// <summary>
		/// Host side: the messages added so far, oldest first.
		/// </summary>
		public IList<MessageData> Items { get { return items.AsReadOnly(); } }

		/// <summary>
		/// Host side: raised by Add, with the message as sender.
		/// </summary>
		public event EventHandler MessageAdded;

		public MessageData CreateMessage(MessageData.MessageTypes type, string source, int id, string module, string key, string[] parameter)
		{
			return new MessageData(type, source, id, module, key, language.GetLanguageString(module, key, parameter));
		}

		public DialogData CreateDialog(string source, int id, string module, string key, string[] answers)
		{
			return new DialogData(source, id, module, key, language.GetLanguageString(module, key), answers);
		}

		public MessageData Add(MessageData message)
		{
			items.Add(message);
			if (MessageAdded != null)
				MessageAdded(message, EventArgs.Empty);
			return message;
		}
	}
}
