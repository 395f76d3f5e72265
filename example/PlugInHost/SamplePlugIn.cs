/*
 * A sample paged plug-in with two pages. The host switches pages through the plug-in's command
 * map; the second page saves a small settings object and reports it with an info message.
 */
using System;
using System.IO;
using System.Windows.Forms;
using BelneVel.KRCModel.Commands;
using BelneVel.PlugIn;

namespace PlugInHost
{
	public class SamplePlugIn : PagedPlugInBase
	{
		public SamplePlugIn()
		{
			pages["First"] = new TextPage(this, "FirstText", "skFirst");
			pages["Second"] = new SavePage(this);
			SetCommandMap(new CommandItem("First", ShowPage), new CommandItem("Second", ShowPage));
		}

		private void ShowPage(CommandIdentifyer command)
		{
			SetPage(command.Key);
		}

		protected override void OnConnection()
		{
			base.OnConnection();
			SetPage("First");
		}
	}

	/// <summary>
	/// A page with its own soft-key bar and a label in the current language.
	/// </summary>
	public class TextPage : PlugInPage
	{
		private readonly Label label = new Label();
		private readonly LanguageResources texts;
		private readonly string textKey;

		public TextPage(PagedPlugInBase owner, string textKey, string softKeyBar)
			: base(owner)
		{
			this.textKey = textKey;
			texts = new LanguageResources((IPlugIn)owner);
			label.Dock = DockStyle.Top;
			Controls.Add(label);
			SetSoftKeyBar(softKeyBar);
		}

		protected override void OnNewLanguage()
		{
			label.Text = texts.GetString(textKey);
		}
	}

	public enum SampleMessages { SettingsSaved = 1 }

	public class SampleSettings
	{
		public int Saves;
	}

	public class SavePage : TextPage
	{
		private readonly MessageHelper messages;

		public SavePage(PagedPlugInBase owner)
			: base(owner, "SecondText", "skSecond")
		{
			messages = new MessageHelper("SavePage", (IPlugIn)owner);
			Button save = new Button();
			save.Text = "Save";
			save.Dock = DockStyle.Bottom;
			save.Click += new EventHandler(OnSave);
			Controls.Add(save);
		}

		private void OnSave(object sender, EventArgs e)
		{
			UserConfigSerializer serializer = new UserConfigSerializer();
			SampleSettings settings = (SampleSettings)serializer.Deserialize(pagedPlugIn, typeof(SampleSettings));
			settings.Saves++;
			serializer.Serialize(pagedPlugIn, settings);
			// The serializer names the file after the sender's assembly, its Name and the data type.
			string fileName = Path.GetFileName(pagedPlugIn.GetType().Assembly.Location) + "." + pagedPlugIn.Name + ".SampleSettings.cfg";
			messages.SendInfo(SampleMessages.SettingsSaved, fileName);
		}
	}
}
