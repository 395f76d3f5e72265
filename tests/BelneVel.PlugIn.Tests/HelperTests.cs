/*
 * Checks the plug-in helpers against a fresh KRCModelStandIn that holds English texts for module
 * Mod: MessageHelper's messages, dialogs and log entries, LanguageResources' lookups, and
 * UserConfigSerializer's settings files. The helpers find the model only once a plug-in has
 * connected, so the tests connect a Probe plug-in before using them. The serializer tests point
 * the settings folder at a new temporary directory and delete it afterwards.
 */
using System;
using System.IO;
using System.Reflection;
using BelneVel.KRCModel;
using BelneVel.KRCModel.LogBook;
using BelneVel.KRCModel.Messages;
using Xunit;

namespace BelneVel.PlugIn.Tests
{
	/// <summary>
	/// The test expects 7 as the info message's Id and the member name Hello as its key.
	/// </summary>
	public enum HelperMessages { Hello = 7 }

	public enum HelperLogs : uint { Written = 3 }

	public class Settings
	{
		public int Value;
	}

	public class Named
	{
		public string Name { get; set; }
	}

	public class HelperTests
	{
		private readonly KRCModelStandIn model = new KRCModelStandIn();

		public HelperTests()
		{
			model.Language.SetText("en", "Mod", "Hello", "Hello {0}");
			model.Language.SetText("en", "Mod", "Written", "Written {0}");
			model.Language.SetText("en", "Mod", "Robot", "robot");
		}

		private void ConnectAPlugIn()
		{
			((IPlugIn)new Probe()).Connect(model);
		}

		/// <summary>
		/// The overridden UserConfigDirectorySetting sends the serializer's files to a folder that
		/// each test chooses.
		/// </summary>
		private class Serializer : UserConfigSerializer
		{
			private readonly string directory;
			public Serializer(string directory) { this.directory = directory; }
			protected override string UserConfigDirectorySetting { get { return directory; } }
		}

		[Fact]
		public void MessagesDialogsAndLogEntriesReachTheModelWithTheLanguagesText()
		{
			ConnectAPlugIn();
			MessageHelper helper = new MessageHelper("Source", "Mod");

			helper.SendInfo(HelperMessages.Hello, "one");
			MessageData state = helper.SendState(HelperMessages.Hello, "two");
			DialogData dialog = helper.ShowDialog(HelperMessages.Hello, "Yes", "No");
			helper.WriteLog(HelperLogs.Written, "three");
			// SendError adds the exception's MessageData itself, so this very object must be the
			// fourth item.
			MessageData error = new MessageData(MessageData.MessageTypes.Quit, "Source", 1, "Mod", "Failed", "failed");
			helper.SendError(new KRCException(error));

			MessageData info = model.Messages.Items[0];
			Assert.Equal(new object[] { MessageData.MessageTypes.Info, "Source", 7, "Mod", "Hello", "Hello one" },
				new object[] { info.Type, info.Source, info.Id, info.Module, info.Key, info.Text });
			Assert.Equal(MessageData.MessageTypes.State, state.Type);
			Assert.Equal("Hello two", state.Text);
			Assert.Equal(new[] { "Yes", "No" }, dialog.Answers);
			Assert.Equal(new object[] { info, state, dialog, error }, model.Messages.Items);
			LogData log = Assert.Single(model.LogBook.Items);
			Assert.Equal(new object[] { LogData.LogClasses.Normal, 3u, "Mod", "Written", "Written three" },
				new object[] { log.Class, log.Id, log.Module, log.Key, log.Text });
		}

		[Fact]
		public void LanguageResourcesGiveTheKeyBeforeAPlugInConnectsAndTheTextAfter()
		{
			// Clearing the static krcModel field undoes a connection made by an earlier test, so
			// the first lookup has no model and returns the key.
			typeof(LanguageResources).GetField("krcModel", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
			LanguageResources texts = new LanguageResources("Mod");
			Assert.Equal("Hello", texts.GetString("Hello"));

			ConnectAPlugIn();
			Assert.Equal("robot", texts.GetString("Robot"));
			Assert.Equal("Hello you", texts.GetString("Hello", "you"));
			// With true, the parameter Robot is taken as a key of Mod and replaced by its text;
			// with false, it stays as written.
			Assert.Equal("Hello robot", texts.GetString("Hello", new[] { "Robot" }, new[] { true }));
			Assert.Equal("Hello Robot", texts.GetString("Hello", new[] { "Robot" }, new[] { false }));
		}

		[Fact]
		public void UserSettingsAreReadBackUnderTheSendersNameAndAMissingFileGivesANewInstance()
		{
			string directory = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			Serializer serializer = new Serializer(directory);
			try
			{
				serializer.Serialize(new Named { Name = "one" }, new Settings { Value = 5 });

				Assert.Single(Directory.GetFiles(directory, "*.one.Settings.cfg"));
				// The padded Name " one " finds the file written for one, so names are trimmed; an
				// unknown name yields a new Settings with Value 0.
				Assert.Equal(5, ((Settings)serializer.Deserialize(new Named { Name = " one " }, typeof(Settings))).Value);
				Assert.Equal(0, ((Settings)serializer.Deserialize(new Named { Name = "two" }, typeof(Settings))).Value);
			}
			finally
			{
				Directory.Delete(directory, true);
			}
		}

		[Fact]
		public void EmptyNamesBadSendersAndARelativeFolderAreRejected()
		{
			Assert.Throws<ArgumentException>(() => new MessageHelper("", "Mod"));
			Assert.Throws<ArgumentException>(() => new MessageHelper("Source", ""));
			Assert.Throws<ArgumentException>(() => new LanguageResources(""));

			Serializer serializer = new Serializer(Path.GetTempPath());
			// A sender with no Name property, or with a blank one, throws ArgumentException, while
			// a relative folder throws InvalidOperationException.
			Assert.Throws<ArgumentException>(() => serializer.Serialize(new object(), new Settings()));
			Assert.Throws<ArgumentException>(() => serializer.Serialize(new Named { Name = "  " }, new Settings()));
			Assert.Throws<InvalidOperationException>(() => new Serializer("relative").Serialize(new Named { Name = "one" }, new Settings()));
		}
	}
}
