/*
 * Tests PlugInBase through Probe, which logs its hooks and gives the tests access to its protected
 * setters. The tests cover connecting once and reconnecting after Disconnect. They check that
 * language and configuration changes are held back while the plug-in is hidden and replayed once
 * when it is shown. They also check Accept and Cancel, the Return and Escape keys, show requests,
 * bars sent to the model's command dispatcher, panel keys, and display settings that raise their
 * events only on a change. Tests in this assembly do not run in parallel.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Robot.Kcp;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BelneVel.PlugIn.Tests
{
	/// <summary>
	/// A plug-in that records its hooks and opens its protected members to the tests.
	/// </summary>
	public class Probe : PlugInBase
	{
		public readonly List<string> Calls = new List<string>();
		/// <summary>
		/// When this is true, both key hooks mark the event as handled, which makes
		/// PreProcessMessage report the key as consumed.
		/// </summary>
		public bool HandleKeys;
		public KcpKeyEventArgs LastKeyDown, LastKeyUp;

		protected override void OnConnection() { Calls.Add("Connection"); }
		protected override void OnNewLanguage() { base.OnNewLanguage(); Calls.Add("Language"); }
		protected override void OnNewConfigDB() { base.OnNewConfigDB(); Calls.Add("Config"); }
		protected override void OnApply() { Calls.Add("Apply"); }
		protected override void OnKcpKeyDown(KcpKeyEventArgs e) { LastKeyDown = e; e.Handled = HandleKeys; }
		protected override void OnKcpKeyUp(KcpKeyEventArgs e) { LastKeyUp = e; e.Handled = HandleKeys; }

		/// <summary>
		/// These wrappers pass their arguments to the protected setters so the tests can call them
		/// from outside.
		/// </summary>
		public void Map(params CommandItem[] items) { SetCommandMap(items); }
		public void Menu(string name) { SetMenuBar(name); }
		public void SoftKeys(string name) { SetSoftKeyBar(name); }
		public void ParamKeys(string name) { SetParamKeyBar(name); }
		public void CommandBarMode(CmdBarMode mode) { SetCommandBarMode(mode); }
		public bool DisplayableAlone { get { return CanBeDisplayed; } }
	}

	public class PlugInBaseTests
	{
		/// <summary>
		/// xUnit creates a new instance of the class for each test, so each test starts with its
		/// own model and probe.
		/// </summary>
		private readonly KRCModelStandIn model = new KRCModelStandIn();
		private readonly Probe probe = new Probe();
		private IPlugIn PlugIn { get { return probe; } }
		private IPlugInDisplay Display { get { return probe; } }

		/// <summary>
		/// The caller must dispose the returned form, as the tests do with using blocks.
		/// </summary>
		private Form ShowInForm()
		{
			Form form = new Form();
			form.Controls.Add(probe);
			form.Show();
			return form;
		}

		/// <summary>
		/// Passes msg with the key code as wParam to PreProcessMessage, with a zero handle and
		/// lParam, and returns whether the control consumed it.
		/// </summary>
		private static bool Key(Control control, int msg, int key)
		{
			Message m = Message.Create(IntPtr.Zero, msg, (IntPtr)key, IntPtr.Zero);
			return control.PreProcessMessage(ref m);
		}

		[Fact]
		public void ConnectRunsTheHooksAndRegistersTheCommandMapOnce()
		{
			probe.Map(new CommandItem("go", delegate(CommandIdentifyer c) { probe.Calls.Add("go"); }));

			Assert.True(PlugIn.Connect(model));
			// Connect runs the connection hook first, then the language hook, then the
			// configuration hook.
			Assert.Equal(new[] { "Connection", "Language", "Config" }, probe.Calls);
			// The command map is registered under the plug-in's name, so the model can route "go"
			// to the probe.
			Assert.True(model.Commands.Invoke(probe.Name, new CommandIdentifyer(probe.Name, "go")));
			Assert.Equal("go", probe.Calls[3]);
			// A second Connect fails while the probe is connected, even when it is given a
			// different model.
			Assert.False(PlugIn.Connect(new KRCModelStandIn()));

			PlugIn.Disconnect();
			model.Language.CurrentLanguage = "de";
			// After Disconnect the language change no longer reaches the probe, so the count stays
			// at the three hooks plus "go".
			Assert.Equal(4, probe.Calls.Count);
			Assert.False(model.Commands.Invoke(probe.Name, new CommandIdentifyer(probe.Name, "go")));
			// After Disconnect, Connect succeeds again.
			Assert.True(PlugIn.Connect(new KRCModelStandIn()));
		}

		[Fact]
		public void ChangesReachAVisiblePlugInAtOnceAndAreReplayedOnceWhenShown()
		{
			using (ShowInForm())
			{
				PlugIn.Connect(model);
				probe.Calls.Clear();
				model.Language.CurrentLanguage = "de";
				model.UserText.RaiseConfigChanged();
				// While the probe is visible, each change reaches it at once.
				Assert.Equal(new[] { "Language", "Config" }, probe.Calls);

				probe.Visible = false;
				model.Language.CurrentLanguage = "en";
				model.UserText.RaiseConfigChanged();
				model.UserText.RaiseConfigChanged();
				// While the probe is hidden, nothing is delivered, so the log still holds only the
				// first two entries.
				Assert.Equal(2, probe.Calls.Count);

				probe.Visible = true;
				// When the probe is shown again, one language call and one configuration call are
				// replayed, even though the configuration changed twice.
				Assert.Equal(new[] { "Language", "Config", "Language", "Config" }, probe.Calls);
			}
		}

		[Fact]
		public void AcceptAppliesBeforeTheCloseRequestAndCancelOnlyCloses()
		{
			Display.CloseRequest += delegate { probe.Calls.Add("Close"); };

			Display.Accept();
			Assert.Equal(new[] { "Apply", "Close" }, probe.Calls);
			probe.Calls.Clear();
			Display.Cancel();
			Assert.Equal(new[] { "Close" }, probe.Calls);
			probe.Calls.Clear();

			using (ShowInForm())
			{
				// Both keys are consumed: Return applies and closes like Accept, and Escape only
				// closes like Cancel.
				Assert.True(Key(probe, 0x100, (int)Keys.Return));
				Assert.True(Key(probe, 0x100, (int)Keys.Escape));
			}
			Assert.Equal(new[] { "Apply", "Close", "Close" }, probe.Calls);
		}

		[Fact]
		public void ShowRequestsDisplayOfAHiddenPlugInOutsideContainerModeAndRunsTheCommand()
		{
			int requests = 0;
			Display.ShowRequest += delegate { requests++; };
			probe.Map(new CommandItem("go", delegate(CommandIdentifyer c) { probe.Calls.Add("go"); }));
			PlugIn.Connect(model);
			probe.Visible = false;

			// With the probe hidden and the display mode untouched, Show raises ShowRequest once.
			probe.Show(new object[] { 1 });
			Assert.Equal(1, requests);

			Display.DisplayMode = DispMode.Container;
			probe.Show(new object[0]);
			// In container mode Show raises no request, but a command identifier passed to Show is
			// still run through the command map.
			probe.Show(new CommandIdentifyer(probe.Name, "go"));
			Assert.Equal(1, requests);
			Assert.Contains("go", probe.Calls);
		}

		[Fact]
		public void BarsReachTheDispatcherOnceConnectedAndAnEqualBarIsNotSentAgain()
		{
			int changes = 0;
			model.Commands.BarsChanged += delegate { changes++; };
			probe.Menu("mEarly");
			using (ShowInForm())
			{
				PlugIn.Connect(model);
				// The menu bar set before connecting is not sent on Connect, so MenuBar is still
				// null.
				Assert.Null(model.Commands.MenuBar);
				changes = 0;

				probe.Menu("mOne");
				probe.Menu("mOne");
				probe.SoftKeys("skOther");
				probe.SoftKeys("skOther");
				probe.ParamKeys("pOne");
			}
			// There are three changes, because repeating an equal menu bar or soft key bar sends
			// nothing.
			Assert.Equal(3, changes);
			// The menu bar is reported under the module MENU, and the soft key bar under the name
			// Probe.
			Assert.Equal("MENU", model.Commands.MenuBar.Module);
			Assert.Equal("mOne", model.Commands.MenuBar.Name);
			Assert.Equal(new SoftKeyBar("Probe", "skOther"), model.Commands.SoftKeyBar);
			Assert.Equal("pOne", model.Commands.ParamKeyBar.Name);
		}

		[Fact]
		public void APanelKeyReachesTheKeyHooksAndIsConsumedOnlyWhenHandled()
		{
			// The modifier flag and the key share one code, and the event args split them into
			// KeyCode and Control.
			int controlStart = (int)(KcpKeys.StartForward | KcpKeys.Control);

			probe.HandleKeys = true;
			Assert.True(Key(probe, 0x100, controlStart));
			Assert.Equal(KcpKeys.StartForward, probe.LastKeyDown.KeyCode);
			Assert.True(probe.LastKeyDown.Control);
			Assert.False(probe.LastKeyDown.Shift);
			// Message 0x101 reaches the key-up hook, as 0x100 reached the key-down hook.
			Assert.True(Key(probe, 0x101, (int)KcpKeys.Stop));
			Assert.Equal(KcpKeys.Stop, probe.LastKeyUp.KeyCode);

			probe.LastKeyDown = null;
			// Keys.A is not treated as a panel key: no hook runs and the message is not consumed.
			Assert.False(Key(probe, 0x100, (int)Keys.A));
			Assert.Null(probe.LastKeyDown);
			probe.HandleKeys = false;
			// When the key is not handled, the hook still runs but the key is not consumed.
			Assert.False(Key(probe, 0x100, controlStart));
			Assert.NotNull(probe.LastKeyDown);
		}

		[Fact]
		public void ADisplaySettingRaisesItsEventOnlyWhenItChanges()
		{
			List<object> events = new List<object>();
			Display.ChangeDisplayMode += delegate(object s, ChangeDisplayModeEventArgs e) { events.Add(e.DisplayMode); };
			Display.ChangeDisplayStyle += delegate(object s, ChangeDisplayStyleEventArgs e) { events.Add(e.DisplayStyle); };
			Display.ChangeCommandBarMode += delegate(object s, ChangeCommandBarModeEventArgs e) { events.Add(e.CommandBarMode); };

			Display.DisplayMode = DispMode.Normal;
			Display.DisplayStyle = DisplayStyleFlags.None;
			probe.CommandBarMode(CmdBarMode.HideCustom);
			// No events are raised, because these values match the current settings.
			Assert.Empty(events);
			Assert.True(Display.CanBeDisplayed);

			Display.DisplayMode = DispMode.Container;
			Display.DisplayStyle = DisplayStyleFlags.Movable;
			probe.CommandBarMode(CmdBarMode.DynamicStandard);
			Assert.Equal(new object[] { DispMode.Container, DisplayStyleFlags.Movable, CmdBarMode.DynamicStandard }, events);
			// In container mode the plug-in reports that it cannot be displayed on its own.
			Assert.False(Display.CanBeDisplayed);
		}
	}
}
