/*
 * Hosts a set of child pages in one fill-docked panel and shows one page at a time. Pages are
 * stored by key in a table. SetPage adds the chosen page to the panel once, brings it to the
 * front, starts its events and passes its soft-key bar to the plug-in, then stops and hides the
 * page it replaces. The page at the front of the panel is the current one. Visibility, cancel,
 * show and language changes from the base plug-in are passed on to that page or to all stored
 * pages.
 */
using System;
using System.Collections;
using System.Windows.Forms;
using System.Diagnostics;

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Summary description for PagedPlugInBase.
	/// </summary>
	public class PagedPlugInBase : BelneVel.PlugIn.PlugInBase
	{
		protected System.Windows.Forms.Panel childPanel;
		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;
		/// <summary>
		/// Keys may be any object, but every value must be a PlugInPage, because the loops below
		/// cast each one.
		/// </summary>
		protected Hashtable pages = new Hashtable();

		public PagedPlugInBase() : this(DispMode.None, CmdBarMode.DynamicStandard) { }
		public PagedPlugInBase(DispMode DispMode, CmdBarMode CommandBarMode)
			: base(DispMode, CommandBarMode)
		{
			// This call is required by the Windows.Forms Designer.
			this.InitializeComponent();

			// Brings the fill-docked panel to the front so that it takes the space left over by
			// any other docked controls on the plug-in.
			childPanel.BringToFront();
		}
		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Required designer method. Not to be modified.

		private void InitializeComponent()
		{
			this.childPanel = new System.Windows.Forms.Panel();
			this.SuspendLayout();
			// 
			// childPanel
			// 
			this.childPanel.Dock = System.Windows.Forms.DockStyle.Fill;
			this.childPanel.Location = new System.Drawing.Point(0, 16);
			this.childPanel.Name = "childPanel";
			this.childPanel.Size = new System.Drawing.Size(432, 296);
			this.childPanel.TabIndex = 0;
			this.childPanel.TabStop = true;
			// 
			// PagedPlugInBase
			// 
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.childPanel});
			this.Name = "PagedPlugInBase";
			this.Size = new System.Drawing.Size(432, 312);
			this.ResumeLayout(false);
		}
		#endregion

		#region specific implementations

		protected override void OnConnection()
		{
			base.OnConnection();
			// The page model reference is static, so every page of every paged plug-in sees the
			// model of the last plug-in that connected.
			PlugInPage.krcModel = krcModel;
		}

		/// <summary>
		/// The current page is the control at index 0 of the panel, which is where BringToFront in
		/// SetPage puts the chosen page. Earlier pages stay in the panel but hidden. Returns null
		/// until a page has been set.
		/// </summary>
		protected internal PlugInPage CurrentPage
		{
			get
			{
				PlugInPage currentPage = null;
				if (childPanel.Controls.Count > 0)
				{
					currentPage = childPanel.Controls[0] as PlugInPage;
				}
				return currentPage;
			}
		}
		/// <summary>
		/// If the key is not stored, page is null. With no current page nothing happens; otherwise
		/// the first use of page throws, the catch only traces it, and the old page stays current.
		/// </summary>
		protected internal PlugInPage SetPage(object key)
		{
			PlugInPage page = pages[key] as PlugInPage;
			PlugInPage currentPage = CurrentPage;
			if (page != currentPage)
			{
				this.SuspendLayout();
				try
				{
					page.Dock = DockStyle.Fill;

					if (!childPanel.Controls.Contains(page))
					{
						childPanel.Controls.Add(page);
					}
					page.Visible = true;
					page.BringToFront();

					childPanel.Select();
					page.Select();
					page.SelectNextControl(page, true, true, true, true);

					// The new page starts and hands over its soft-key bar before the old page is
					// stopped and hidden.
					page.StartEvents();
					SetSoftKeyBarDynamic(page.SoftKeyBar);


					if (currentPage != null)
					{
						currentPage.StopEvents();
						currentPage.Visible = false;
					}
				}
				catch (Exception ex)
				{
					Trace.WriteLine(ex.Message + "\n" + ex.StackTrace);
				}
				finally
				{
					this.ResumeLayout(true);
				}
			}
			// Runs even when the page did not change, moving focus to the current page if the
			// plug-in holds focus but the page does not.
			if (ContainsFocus && CurrentPage != null && !CurrentPage.ContainsFocus)
			{
				Trace.WriteLine("PagePlugInBase set focus!");
				CurrentPage.Focus();
			}
			// Returns whichever page is in front after the switch, which is the previous page if
			// the switch failed.
			return CurrentPage;
		}

		#endregion

		#region confusing implementations

		protected override void OnCancel()
		{
			base.OnCancel();
			// Stops every stored page, not only the current one.
			foreach (object key in pages.Keys)
			{
				((PlugInPage)pages[key]).StopEvents();
			}
		}

		internal void SetSoftKeyBarName(string name) { SetSoftKeyBar(name); }
		internal void SetSoftKeyBarDynamic(BelneVel.KRCModel.Commands.SoftKeyBar skb)
		{ SetSoftKeyBar(skb); }

		protected override void OnNewLanguage()
		{
			base.OnNewLanguage();
			// Every stored page gets the new texts, including hidden ones, so a later switch
			// already shows the right language.
			foreach (object key in pages.Keys)
			{
				((PlugInPage)pages[key]).NewLanguage();
			}
		}
		protected override void OnIsPlugInVisibleChanged()
		{
			base.OnIsPlugInVisibleChanged();
			if (IsPlugInVisible)
			{
				if (CurrentPage != null)
				{
					CurrentPage.StartEvents();
				}
			}
			else
			{
				if (CurrentPage != null)
				{
					CurrentPage.StopEvents();
				}
			}
		}
		public override void Show(Object[] parameter)
		{
			base.Show(parameter);
			if (CurrentPage != null)
			{
				CurrentPage.StartEvents();
			}
		}
		#endregion

	}
}
