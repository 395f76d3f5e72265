/*
 * Checks that PlugInService connects only once and runs its connection, language and configuration
 * hooks in that order. Commands go to the command map when one is set and otherwise to the
 * InvokeCommand override, and RaiseHelp is passed on as the Help event with its module and key.
 */
using System.Collections.Generic;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using Xunit;

namespace BelneVel.PlugIn.Tests
{
	public class PlugInServiceTests
	{
		private class Service : PlugInService
		{
			public readonly List<string> Log = new List<string>();

			protected override void OnConnection() { Log.Add("Connection"); }
			protected override void OnNewLanguage() { Log.Add("Language"); }
			protected override void OnNewConfigDB() { Log.Add("Config"); }
			/// <summary>
			/// In this test only the service without a map reaches this hook.
			/// </summary>
			protected override bool InvokeCommand(CommandIdentifyer command) { Log.Add("hook:" + command.Key); return true; }

			public void Map() { SetCommandMap(new CommandItem("go", delegate(CommandIdentifyer c) { Log.Add("map:go"); })); }
			public void Help(string module, string key) { RaiseHelp(module, key); }
		}

		[Fact]
		public void CommandsGoToTheMapWhenOneIsSetElseToTheHookAndHelpIsRaised()
		{
			KRCModelStandIn model = new KRCModelStandIn();
			Service mapped = new Service();
			IPlugIn plugIn = mapped;
			plugIn.Name = "mapped";
			mapped.Map();
			Assert.True(plugIn.Connect(model));
			Assert.False(plugIn.Connect(model));
			Assert.Equal(new[] { "Connection", "Language", "Config" }, mapped.Log);
			// Commands routed by the model under the name "mapped" and commands passed straight to
			// IPlugIn.InvokeCommand both reach the map, not the hook.
			Assert.True(model.Commands.Invoke("mapped", new CommandIdentifyer("Service", "go")));
			plugIn.InvokeCommand(new CommandIdentifyer("Service", "go"));
			// Entries 3 and 4 follow the three connection hooks.
			Assert.Equal(new[] { "map:go", "map:go" }, mapped.Log.GetRange(3, 2));

			Service plain = new Service();
			((IPlugIn)plain).Connect(model);
			((IPlugIn)plain).InvokeCommand(new CommandIdentifyer("Service", "go"));
			// Without a map, the same command reaches the override, logged right after the three
			// connection hooks.
			Assert.Equal("hook:go", plain.Log[3]);

			string help = null;
			plugIn.Help += delegate(object sender, HelpEventArgs e) { help = e.Module + "/" + e.Key; };
			mapped.Help("Service", "Topic");
			Assert.Equal("Service/Topic", help);
		}
	}
}
