/*
 * Stand-in for the host HMI's language and user-text dispatchers: texts kept per language, module
 * and key, the current language, and the change notices that plug-ins subscribe to.
 */
using System;
using System.Collections.Generic;

namespace BelneVel.KRCModel.Language
{
	public delegate void LanguageChangedEventHandler(object sender, LanguageChangedEventArgs ea);

	public class LanguageChangedEventArgs : EventArgs
	{
	}

	public delegate void ConfigChangedEventHandler(object sender, EventArgs ea);

	public class LanguageDispatcher
	{
		private readonly Dictionary<string, string> texts = new Dictionary<string, string>();
		private string currentLanguage = "en";

		public event LanguageChangedEventHandler LanguageChanged;

		/// <summary>
		/// Host side: the language whose texts are given; a new one is announced to the plug-ins.
		/// </summary>
		public string CurrentLanguage
		{
			get { return currentLanguage; }
			set
			{
				if (currentLanguage == value)
					return;
				currentLanguage = value;
				if (LanguageChanged != null)
					LanguageChanged(this, new LanguageChangedEventArgs());
			}
		}

		/// <summary>
		/// Host side: stores the text of a module's key in one language.
		/// </summary>
		public void SetText(string language, string module, string key, string text)
		{
			texts[language + "/" + module + "/" + key] = text;
		}

		/// <summary>
		/// The text of the key in the current language, or the key itself when there is none.
		/// </summary>
		public string GetLanguageString(string module, string key)
		{
			string text;
			if (texts.TryGetValue(currentLanguage + "/" + module + "/" + key, out text))
				return text;
			return key;
		}

		/// <summary>
		/// Fills the text's {0}, {1}.. with the parameters.
		/// </summary>
		public string GetLanguageString(string module, string key, params string[] parameter)
		{
			string text = GetLanguageString(module, key);
			if (parameter == null || parameter.Length == 0)
				return text;
			return String.Format(text, parameter);
		}

		/// <summary>
		/// Like the above, but a parameter flagged in arePrameterDB is itself a key of the module
		/// and is replaced by its text first.
		/// </summary>
		public string GetLanguageString(bool split, string module, string key, string[] parameter, bool[] arePrameterDB)
		{
			string[] values = (string[])parameter.Clone();
			for (int i = 0; i < values.Length; i++)
			{
				if (arePrameterDB[i])
					values[i] = GetLanguageString(module, values[i]);
			}
			return GetLanguageString(module, key, values);
		}
	}

	public class UserTextDispatcher
	{
		public event ConfigChangedEventHandler ConfigChanged;

		/// <summary>
		/// Host side: announces a changed configuration to the plug-ins.
		/// </summary>
		public void RaiseConfigChanged()
		{
			if (ConfigChanged != null)
				ConfigChanged(this, EventArgs.Empty);
		}
	}
}
