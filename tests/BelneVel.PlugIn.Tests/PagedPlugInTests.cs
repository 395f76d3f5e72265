/*
 * Checks that a paged plug-in shows one page at a time. Switching pages starts the new page before
 * it stops the old one, hides the old page and sends the new page's soft key bar under the owner's
 * name. A language change reaches every page, and cancelling the owner stops only the active page.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using BelneVel.KRCModel;
using BelneVel.KRCModel.Commands;
using Xunit;

namespace BelneVel.PlugIn.Tests
{
	public class PagedPlugInTests
	{
		/// <summary>
		/// Each page writes its hooks as name:event into a log it shares with its owner, so the
		/// test can assert the order of hooks across pages.
		/// </summary>
		private class Page : PlugInPage
		{
			private readonly List<string> log;

			public Page(PagedPlugInBase owner, string softKeyBar, List<string> log)
				: base(owner)
			{
				this.log = log;
				SetSoftKeyBar(softKeyBar);
			}

			protected override void OnStartEvents() { log.Add(Name + ":Start"); }
			protected override void OnStopEvents() { log.Add(Name + ":Stop"); }
			protected override void OnNewLanguage() { log.Add(Name + ":Language"); }
		}

		private class Paged : PagedPlugInBase
		{
			public readonly List<string> Log = new List<string>();
			public readonly Page A, B;

			public Paged()
			{
				// The pages are stored under the keys "a" and "b", which Go passes to SetPage.
				pages["a"] = A = new Page(this, "skA", Log);
				pages["b"] = B = new Page(this, "skB", Log);
				A.Name = "a";
				B.Name = "b";
			}

			public PlugInPage Go(object key) { return SetPage(key); }
		}

		[Fact]
		public void SetPageSwitchesPagesAndTheirSoftKeyBarsAndTheOwnerPassesOnLanguageAndCancel()
		{
			KRCModelStandIn model = new KRCModelStandIn();
			Paged paged = new Paged();
			using (Form form = new Form())
			{
				form.Controls.Add(paged);
				form.Show();
				((IPlugIn)paged).Connect(model);

				Assert.Same(paged.A, paged.Go("a"));
				Assert.True(paged.A.Visible);
				Assert.Equal(new SoftKeyBar("Paged", "skA"), model.Commands.SoftKeyBar);
				paged.Log.Clear();

				Assert.Same(paged.B, paged.Go("b"));
				Assert.True(paged.B.IsActivePage);
				Assert.False(paged.A.Visible);
				// Page b starts before page a stops.
				Assert.Equal(new[] { "b:Start", "a:Stop" }, paged.Log);
				Assert.Equal(new SoftKeyBar("Paged", "skB"), model.Commands.SoftKeyBar);
				paged.Log.Clear();

				model.Language.CurrentLanguage = "de";
				// The log is sorted, so the test does not depend on the order in which the pages
				// get the language change.
				Assert.Equal(new[] { "a:Language", "b:Language" }, Sorted(paged.Log));
				paged.Log.Clear();

				((IPlugInDisplay)paged).Cancel();
				// Cancel stops only the active page b; page a was already stopped when b was
				// shown.
				Assert.Equal(new[] { "b:Stop" }, paged.Log);
			}
		}

		private static List<string> Sorted(List<string> list)
		{
			List<string> sorted = new List<string>(list);
			sorted.Sort();
			return sorted;
		}
	}
}
