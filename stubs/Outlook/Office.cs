// Stand-in for Outlook (the Office command bars, namespace Microsoft.Office.Core): buttons keep
// their caption and raise Click when executed.
using System;
using System.Collections;
using System.Collections.Generic;

namespace Microsoft.Office.Core
{
	/// <summary>
	/// Imitates Office command bars in memory: the one CommandBars object is shared by every bar
	/// and control list. Each add, delete, caption change or bar visibility change raises its
	/// Changed event.
	/// </summary>
	public enum MsoControlType { msoControlButton = 1, msoControlPopup = 10 }
	public enum MsoBarPosition { msoBarLeft = 0, msoBarTop = 1, msoBarRight = 2, msoBarBottom = 3, msoBarFloating = 4 }
	public enum MsoButtonStyle { msoButtonAutomatic = 0, msoButtonIcon = 1, msoButtonCaption = 2, msoButtonIconAndCaption = 3 }

	public delegate void _CommandBarButtonEvents_ClickEventHandler(CommandBarButton Ctrl, ref bool CancelDefault);

	public class CommandBars : IEnumerable
	{
		internal List<CommandBar> bars = new List<CommandBar>();
		/// <summary>Raised whenever a bar or control is added or removed, so a window can redraw.</summary>
		public event EventHandler Changed;

		public CommandBars()
		{
			ActiveMenuBar = new CommandBar(this, "Menu Bar", true);
			bars.Add(ActiveMenuBar);
		}
		public CommandBar ActiveMenuBar { get; private set; }
		public int Count { get { return bars.Count; } }
		public CommandBar this[object index]
		{
			get
			{
				if (index is int)
					return bars[(int)index - 1];
				foreach (CommandBar b in bars)
					if (b.Name == index.ToString())
						return b;
				throw new ArgumentException("No command bar " + index);
			}
		}
		/// <summary>
		/// Position and Temporary are ignored here, so the new bar keeps the default Position,
		/// unlike Office, which places the bar by Position.
		/// </summary>
		public CommandBar Add(object Name, object Position, object MenuBar, object Temporary)
		{
			CommandBar bar = new CommandBar(this, Name == null || Name == Type.Missing ? "Toolbar" : Name.ToString(),
				MenuBar is bool && (bool)MenuBar);
			bars.Add(bar);
			OnChanged();
			return bar;
		}
		public IEnumerator GetEnumerator() { return bars.GetEnumerator(); }
		internal void OnChanged() { if (Changed != null) Changed(this, EventArgs.Empty); }
	}

	public class CommandBar
	{
		internal CommandBars owner;
		internal CommandBar(CommandBars owner, string name, bool menuBar)
		{
			this.owner = owner;
			Name = name;
			IsMenuBar = menuBar;
			Controls = new CommandBarControls(owner);
			Visible = true;
		}
		public string Name { get; set; }
		public bool IsMenuBar { get; private set; }
		public bool Visible { get { return visible; } set { visible = value; if (owner != null) owner.OnChanged(); } }
		private bool visible;
		public MsoBarPosition Position { get; set; }
		public CommandBarControls Controls { get; private set; }
		public void Delete()
		{
			owner.bars.Remove(this);
			owner.OnChanged();
		}
	}

	public class CommandBarControls : IEnumerable
	{
		private CommandBars owner;
		internal List<CommandBarControl> list = new List<CommandBarControl>();
		internal CommandBarControls(CommandBars owner) { this.owner = owner; }
		public int Count { get { return list.Count; } }
		public CommandBarControl this[object index]
		{
			get
			{
				if (index is int)
					return list[(int)index - 1];
				foreach (CommandBarControl c in list)
					if (c.Caption == index.ToString())
						return c;
				throw new ArgumentException("No control " + index);
			}
		}
		public CommandBarControl Add(object Type, object Id, object Parameter, object Before, object Temporary)
		{
			CommandBarControl c;
			if (Type is MsoControlType && (MsoControlType)Type == MsoControlType.msoControlPopup)
				c = new CommandBarPopup(owner);
			else
				c = new CommandBarButton();
			c.owner = owner;
			c.parent = this;
			if (Before is int && (int)Before >= 1 && (int)Before <= list.Count)
				list.Insert((int)Before - 1, c);
			else
				list.Add(c);
			owner.OnChanged();
			return c;
		}
		public IEnumerator GetEnumerator() { return list.GetEnumerator(); }
	}

	public class CommandBarControl
	{
		internal CommandBars owner;
		internal CommandBarControls parent;
		private string caption;
		public string Caption { get { return caption; } set { caption = value; if (owner != null) owner.OnChanged(); } }
		public string Tag { get; set; }
		public string TooltipText { get; set; }
		public bool Visible { get; set; } = true;
		public bool Enabled { get; set; } = true;
		public bool BeginGroup { get; set; }
		public void Delete(object Temporary = null)
		{
			parent.list.Remove(this);
			owner.OnChanged();
		}
		public virtual void Execute() {}
	}

	public class CommandBarButton : CommandBarControl
	{
		public event _CommandBarButtonEvents_ClickEventHandler Click;
		public MsoButtonStyle Style { get; set; }
		public int FaceId { get; set; }
		public object Picture { get; set; }
		public override void Execute()
		{
			bool cancel = false;
			if (Click != null)
				Click(this, ref cancel);
		}
	}

	public class CommandBarPopup : CommandBarControl
	{
		internal CommandBarPopup(CommandBars owner) { Controls = new CommandBarControls(owner); }
		public CommandBarControls Controls { get; private set; }
	}
}
