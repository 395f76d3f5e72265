/*
 * Stand-in for the host HMI's command side: the identifiers of commands and bars, the command maps
 * that plug-ins register, and the dispatcher that keeps the current menu, soft-key and
 * parameter-key bars and the check and enable state of each module's procedures.
 */
using System;
using System.Collections.Generic;

namespace BelneVel.KRCModel.Commands
{
	public class CommandIdentifyer
	{
		public CommandIdentifyer(string module, object key)
		{
			this.module = module;
			this.key = key;
		}

		private readonly string module;
		private readonly object key;
		public string Module { get { return module; } }
		public object Key { get { return key; } }
	}

	/// <summary>
	/// A procedure of a module; its Key is the boxed Int16 procedure ID.
	/// </summary>
	public class ModulProcIdentifyer : CommandIdentifyer
	{
		public ModulProcIdentifyer(string module, short procID, string paramList)
			: base(module, procID)
		{
			this.procID = procID;
			this.paramList = paramList;
		}

		private readonly short procID;
		private readonly string paramList;
		public short ProcID { get { return procID; } }
		public string ParamList { get { return paramList; } }
	}

	public delegate void CommandHandler(CommandIdentifyer command);

	public class CommandItem
	{
		public CommandItem(object key, CommandHandler handler)
		{
			this.key = key;
			this.handler = handler;
		}

		private readonly object key;
		private readonly CommandHandler handler;
		public object Key { get { return key; } }
		public CommandHandler Handler { get { return handler; } }
	}

	public class CommandMap
	{
		public CommandMap(params CommandItem[] items)
		{
			this.items = items;
		}

		private readonly CommandItem[] items;

		/// <summary>
		/// Runs the item whose key equals the command's key; false when there is none.
		/// </summary>
		public bool Invoke(CommandIdentifyer command)
		{
			foreach (CommandItem item in items)
			{
				if (Equals(item.Key, command.Key))
				{
					item.Handler(command);
					return true;
				}
			}
			return false;
		}
	}

	public class MenuBarIdentifyer
	{
		public MenuBarIdentifyer(string module, string name)
		{
			this.module = module;
			this.name = name;
		}

		private readonly string module;
		private readonly string name;
		public string Module { get { return module; } }
		public string Name { get { return name; } }
	}

	public class SoftKeyBar
	{
		public SoftKeyBar(string module, string name)
		{
			this.module = module;
			this.name = name;
		}

		private readonly string module;
		private readonly string name;
		private bool isDynamic;
		private readonly string[] texts = new string[8];
		private readonly ModulProcIdentifyer[] commands = new ModulProcIdentifyer[8];

		public string Module { get { return module; } }
		public string Name { get { return name; } }

		/// <summary>
		/// True once a button was set one at a time.
		/// </summary>
		public bool IsDynamic { get { return isDynamic; } }

		/// <summary>
		/// Sets button 1..8 to a text and the procedure it calls.
		/// </summary>
		public void SetButton(short position, string text, short procID, string paramList, string module, int options)
		{
			texts[position - 1] = text;
			commands[position - 1] = new ModulProcIdentifyer(module, procID, paramList);
			isDynamic = true;
		}

		/// <summary>
		/// Host side: the text of button 1..8 and the procedure it calls.
		/// </summary>
		public string GetButton(short position, out ModulProcIdentifyer command)
		{
			command = commands[position - 1];
			return texts[position - 1];
		}

		public override bool Equals(object obj)
		{
			SoftKeyBar other = obj as SoftKeyBar;
			return other != null && other.module == module && other.name == name;
		}

		public override int GetHashCode()
		{
			return (module + "/" + name).GetHashCode();
		}
	}

	public class ParamKeyBar
	{
		public ParamKeyBar(string module, string name)
		{
			this.module = module;
			this.name = name;
		}

		private readonly string module;
		private readonly string name;
		private readonly ParamKeyButton[] buttons = new ParamKeyButton[5];
		public string Module { get { return module; } }
		public string Name { get { return name; } }

		public ParamKeyButton this[int index]
		{
			get { return buttons[index]; }
			set { buttons[index] = value; }
		}
	}

	public delegate void IncrementEventHandler(object sender, IncrementEventArgs ea);

	public class IncrementEventArgs : EventArgs
	{
		public IncrementEventArgs(bool plus, short step)
		{
			this.plus = plus;
			this.step = step;
		}

		private readonly bool plus;
		private readonly short step;
		public bool Plus { get { return plus; } }
		public short Step { get { return step; } }
	}

	public class ParamKeyButton
	{
		private bool enabled;
		private string text;
		private string value;
		private object tag;

		public bool Enabled { get { return enabled; } set { enabled = value; } }
		public string Text { get { return text; } set { text = value; } }
		public string Value { get { return this.value; } set { this.value = value; } }
		public object Tag { get { return tag; } set { tag = value; } }

		public event IncrementEventHandler Increment;

		/// <summary>
		/// Host side: the user pressed the key's plus or minus side.
		/// </summary>
		public void PerformIncrement(bool plus, short step)
		{
			if (Increment != null)
				Increment(this, new IncrementEventArgs(plus, step));
		}
	}

	public class SoftKeyBarEventArgs : EventArgs
	{
		public SoftKeyBarEventArgs(SoftKeyBar softKeyBar) { this.softKeyBar = softKeyBar; }
		private readonly SoftKeyBar softKeyBar;
		public SoftKeyBar SoftKeyBar { get { return softKeyBar; } }
	}

	public class ParamKeyBarEventArgs : EventArgs
	{
		public ParamKeyBarEventArgs(ParamKeyBar paramKeyBar) { this.paramKeyBar = paramKeyBar; }
		private readonly ParamKeyBar paramKeyBar;
		public ParamKeyBar ParamKeyBar { get { return paramKeyBar; } }
	}

	public class MenuBarEventArgs : EventArgs
	{
		public MenuBarEventArgs(MenuBarIdentifyer menuBar) { this.menuBar = menuBar; }
		private readonly MenuBarIdentifyer menuBar;
		public MenuBarIdentifyer MenuBar { get { return menuBar; } }
	}

	/// <summary>
	/// A module's procedure and the state it is to take.
	/// </summary>
	public class ModulProcStateEventArgs : EventArgs
	{
		public ModulProcStateEventArgs(string module, short procID, bool state)
		{
			this.module = module;
			this.procID = procID;
			this.state = state;
		}

		private readonly string module;
		private readonly short procID;
		private readonly bool state;
		public string Module { get { return module; } }
		public short ProcID { get { return procID; } }
		public bool State { get { return state; } }
	}

	public class CheckModulProcEventArgs : ModulProcStateEventArgs
	{
		public CheckModulProcEventArgs(string module, short procID, bool check) : base(module, procID, check) { }
	}

	public class EnableModulProcEventArgs : ModulProcStateEventArgs
	{
		public EnableModulProcEventArgs(string module, short procID, bool enable) : base(module, procID, enable) { }
	}

	public class CommandDispatcher
	{
		private readonly Dictionary<string, CommandMap> maps = new Dictionary<string, CommandMap>();
		private readonly Dictionary<string, bool> checkedProcs = new Dictionary<string, bool>();
		private readonly Dictionary<string, bool> enabledProcs = new Dictionary<string, bool>();
		private SoftKeyBar softKeyBar;
		private ParamKeyBar paramKeyBar;
		private MenuBarIdentifyer menuBar;

		/// <summary>
		/// Host side: raised when a plug-in sets one of the bars.
		/// </summary>
		public event EventHandler BarsChanged;

		public SoftKeyBar SoftKeyBar { get { return softKeyBar; } }
		public ParamKeyBar ParamKeyBar { get { return paramKeyBar; } }
		public MenuBarIdentifyer MenuBar { get { return menuBar; } }

		public void AddCommandMap(string name, CommandMap map)
		{
			maps[name] = map;
		}

		public void RemoveCommandMap(string name)
		{
			maps.Remove(name);
		}

		/// <summary>
		/// Host side: runs a command through the map registered under the plug-in's name.
		/// </summary>
		public bool Invoke(string name, CommandIdentifyer command)
		{
			CommandMap map;
			return maps.TryGetValue(name, out map) && map.Invoke(command);
		}

		public void SetSoftKeyBar(object sender, SoftKeyBarEventArgs ea)
		{
			softKeyBar = ea.SoftKeyBar;
			RaiseBarsChanged(sender);
		}

		public void SetParamKeyBar(object sender, ParamKeyBarEventArgs ea)
		{
			paramKeyBar = ea.ParamKeyBar;
			RaiseBarsChanged(sender);
		}

		public void SetMenuBar(object sender, MenuBarEventArgs ea)
		{
			menuBar = ea.MenuBar;
			RaiseBarsChanged(sender);
		}

		private void RaiseBarsChanged(object sender)
		{
			if (BarsChanged != null)
				BarsChanged(sender, EventArgs.Empty);
		}

		public void CheckModulProc(object sender, CheckModulProcEventArgs ea)
		{
			checkedProcs[ProcKey(ea.Module, ea.ProcID)] = ea.State;
		}

		public void EnableModulProc(object sender, EnableModulProcEventArgs ea)
		{
			enabledProcs[ProcKey(ea.Module, ea.ProcID)] = ea.State;
		}

		private static string ProcKey(string module, short procID)
		{
			return module + "/" + procID;
		}

		/// <summary>
		/// Host side: whether the procedure is checked; false until a plug-in checks it.
		/// </summary>
		public bool IsChecked(string module, short procID)
		{
			bool state;
			return checkedProcs.TryGetValue(ProcKey(module, procID), out state) && state;
		}

		/// <summary>
		/// Host side: whether the procedure is enabled; true until a plug-in disables it.
		/// </summary>
		public bool IsEnabled(string module, short procID)
		{
			bool state;
			return !enabledProcs.TryGetValue(ProcKey(module, procID), out state) || state;
		}
	}
}
