/*
 * Does the host HMI's part for the sample: creates the object model, connects the plug-in, and
 * gives it a window with a menu of commands and a status line.
 */
using System;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using BelneVel.KRCModel.Messages;
using BelneVel.PlugIn;

namespace PlugInHost
{
	public static class Program
	{
		[STAThread]
		public static void Main()
		{
			KRCModelStandIn model = new KRCModelStandIn();
			model.Language.SetText("en", "SamplePlugIn", "FirstText", "This is the first page.");
			model.Language.SetText("en", "SamplePlugIn", "SecondText", "Save the settings of this page.");
			model.Language.SetText("en", "SamplePlugIn", "SettingsSaved", "Settings saved as {0}");
			model.Language.SetText("de", "SamplePlugIn", "FirstText", "Das ist die erste Seite.");
			model.Language.SetText("de", "SamplePlugIn", "SecondText", "Die Einstellungen dieser Seite speichern.");
			model.Language.SetText("de", "SamplePlugIn", "SettingsSaved", "Einstellungen gespeichert als {0}");

			Form form = new Form();
			form.Text = "PlugInHost";
			form.ClientSize = new System.Drawing.Size(760, 360);
			ToolStripStatusLabel status = new ToolStripStatusLabel();
			string message = "";
			EventHandler showStatus = delegate
			{
				SoftKeyBar softKeys = model.Commands.SoftKeyBar;
				status.Text = "Soft keys: " + (softKeys == null ? "" : softKeys.Name) + "   Message: " + message;
			};
			model.Commands.BarsChanged += showStatus;
			model.Messages.MessageAdded += delegate(object sender, EventArgs e)
			{
				message = ((MessageData)sender).Text;
				showStatus(sender, e);
			};

			SamplePlugIn plugIn = new SamplePlugIn();
			IPlugIn thisPlugIn = plugIn;
			// The HMI names each plug-in before it connects it; commands and settings go by that name.
			thisPlugIn.Name = "SamplePlugIn";
			thisPlugIn.Connect(model);
			((IPlugInDisplay)plugIn).CloseRequest += delegate { form.Close(); };
			plugIn.Dock = DockStyle.Fill;

			// Like the HMI's menu, the tool strip runs commands without taking the focus.
			ToolStrip menu = new ToolStrip();
			menu.Dock = DockStyle.Bottom;
			menu.Items.Add("First", null, delegate { model.Commands.Invoke(thisPlugIn.Name, new CommandIdentifyer(thisPlugIn.ModuleName, "First")); });
			menu.Items.Add("Second", null, delegate { model.Commands.Invoke(thisPlugIn.Name, new CommandIdentifyer(thisPlugIn.ModuleName, "Second")); });
			menu.Items.Add("Language", null, delegate { model.Language.CurrentLanguage = model.Language.CurrentLanguage == "en" ? "de" : "en"; });
			StatusStrip statusLine = new StatusStrip();
			statusLine.Items.Add(status);

			form.Controls.Add(plugIn);
			form.Controls.Add(menu);
			form.Controls.Add(statusLine);
			form.ActiveControl = plugIn;
			Application.Run(form);
		}
	}
}
