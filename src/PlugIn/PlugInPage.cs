/*
 * A page shown inside a paged plug-in, with hooks that run when the owner starts, stops or
 * relabels it. A flag guards the start and stop calls, so repeated calls from the owner run each
 * hook once per change, and starting also signals an active-page change. Each page keeps its own
 * soft-key bar. The owner reads that bar when it switches to the page, and the page pushes changes
 * to the owner only while it sits in the owner's panel.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using BelneVel.KRCModel.Commands;
using System.Security;

namespace BelneVel.PlugIn
{
	/// <summary>
	/// Summary description for PlugInPage.
	/// </summary>
	public class PlugInPage : System.Windows.Forms.UserControl
	{
		#region protected / internal
		/// <summary>
		/// Set by the owning plug-in on connection and shared by all pages.
		/// </summary>
		internal static KRCModel.IKRCModel krcModel;
		protected static BelneVel.KRCModel.IKRCModel KRCModel { get { return PlugInPage.krcModel; } }

		/// <summary>
		/// Null for pages built with the parameterless constructor. SetPage needs the other
		/// constructor, and soft-key forwarding is skipped without it.
		/// </summary>
		protected readonly PagedPlugInBase pagedPlugIn;

		private bool eventsStarted = false;
		private SoftKeyBar currentSoftKeyBar = null;
		#endregion

		#region public
		public PlugInPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}
		protected internal PlugInPage(PagedPlugInBase parent)
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
			this.pagedPlugIn = parent;
			// Stays hidden until the owner's SetPage shows it.
			this.Visible = false;
		}
		#endregion

		#region events Page/Plugin

		public bool IsActivePage
		{
			get
			{
				if (pagedPlugIn != null)
				{
					// True only when this page is the owner's front page, the owner is visible,
					// and the owner is placed in a parent control.
					return ReferenceEquals(pagedPlugIn.CurrentPage, this) && pagedPlugIn.Visible && pagedPlugIn.Parent != null;
				}
				return false;
			}
		}
		protected virtual void OnActivePageChanged() { }

		internal void StartEvents()
		{
			if (!eventsStarted)
			{
				eventsStarted = true;
				this.OnActivePageChanged();
				this.OnStartEvents();
			}
		}

		internal void StopEvents()
		{
			if (eventsStarted)
			{
				eventsStarted = false;
				this.OnStopEvents();
			}
		}

		#region newLanguage event
		internal void NewLanguage()
		{
			this.OnNewLanguage();
		}
		#endregion
		#endregion

		#region virtual Methods to override by specific implementations

		protected virtual void OnStartEvents() { }

		protected virtual void OnStopEvents() { }

		protected virtual void OnNewLanguage() { }
		#endregion

		protected PlugInPage SetPage(string name)
		{
			return pagedPlugIn.SetPage(name);
		}

		#region Required designer method. Not to be modified.

		private void InitializeComponent()
		{
			this.AutoScroll=true;
			this.Name = "ChildView";
			this.Size = new Size(392, 240);
		}
		#endregion

		#region SoftKeyBar

		internal string SoftKeyBarName
		{
			get
			{
				if (currentSoftKeyBar != null)
				{
					return currentSoftKeyBar.Name;
				}
				return String.Empty;
			}
		}

		protected internal SoftKeyBar SoftKeyBar { get { return currentSoftKeyBar; } }

		/// <summary>
		/// Sets the SoftKeyBar that belongs to the Plugin of this page.
		/// </summary>
		protected virtual void SetSoftKeyBar(string name)
		{
			SetSoftKeyBar(new SoftKeyBar(((IPlugIn)pagedPlugIn).ModuleName, name));
		}

		protected virtual void SetSoftKeyBar(SoftKeyBar skb)
		{
			// An equal bar is ignored, so no repeat update reaches the owner. Parent is set only
			// once SetPage has added the page to the panel; before that the bar is just stored,
			// and SetPage picks it up through SoftKeyBar.
			if (this.currentSoftKeyBar == null || !this.currentSoftKeyBar.Equals(skb))
			{
				this.currentSoftKeyBar = skb;
				if (pagedPlugIn != null && Parent != null)
				{
					this.pagedPlugIn.SetSoftKeyBarDynamic(this.currentSoftKeyBar);
				}
			}
		}
		#endregion

	}
}
