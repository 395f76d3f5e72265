/*
 * Stand-in for the host HMI's log book: entries take their text from the language dispatcher and
 * are kept in a list that the host reads.
 */
using System;
using System.Collections.Generic;
using BelneVel.KRCModel.Language;

namespace BelneVel.KRCModel.LogBook
{
	public class LogData
	{
		public enum LogLevels { Error, Information }
		public enum LogClasses { Normal }
		public enum LogTypes { Cell }

		public LogData(LogClasses logClass, LogTypes type, string source, uint id, string module, string key, string text)
		{
			this.logClass = logClass;
			this.type = type;
			this.source = source;
			this.id = id;
			this.module = module;
			this.key = key;
			this.text = text;
		}

		private readonly LogClasses logClass;
		private readonly LogTypes type;
		private readonly string source;
		private readonly uint id;
		private readonly string module;
		private readonly string key;
		private readonly string text;
		public LogClasses Class { get { return logClass; } }
		public LogTypes Type { get { return type; } }
		public string Source { get { return source; } }
		public uint Id { get { return id; } }
		public string Module { get { return module; } }
		public string Key { get { return key; } }
		public string Text { get { return text; } }
	}

	public class LogBookDispatcher
	{
		public LogBookDispatcher(LanguageDispatcher language)
		{
			this.language = language;
		}

		private readonly LanguageDispatcher language;
		private readonly List<LogData> items = new List<LogData>();

		/// <summary>
		/// Host side: the entries written so far, oldest first.
		/// </summary>
		public IList<LogData> Items { get { return items.AsReadOnly(); } }

		public LogData CreateLog(LogData.LogClasses logClass, LogData.LogTypes type, string source, uint id, string module, string key, string[] parameter)
		{
			return new LogData(logClass, type, source, id, module, key, language.GetLanguageString(module, key, parameter));
		}

		public void Add(LogData entry)
		{
			items.Add(entry);
		}
	}
}
