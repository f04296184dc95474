// Stand-in for Outlook: its windows, kept plain. The explorer (folder tree, item list, the add-ins'
// command bars as menu and toolbar, New, Send/Receive), the inspector (the item's fields in an
// editable grid, Save, Send) and the folder dialog of PickFolder.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Office.Core;

namespace Microsoft.Office.Interop.Outlook
{
	internal class ExplorerWindow : Form
	{
		private Application app;
		private Explorer explorer;
		private MenuStrip menu = new MenuStrip();
		private ToolStrip toolbar = new ToolStrip();
		private TreeView tree = new TreeView();
		private ListView list = new ListView();
		private Timer timer = new Timer();
		private bool barsChanged = true;

		internal ExplorerWindow(Application app, Explorer explorer)
		{
			this.app = app;
			this.explorer = explorer;
			Text = "Outlook (stand-in)";
			Size = new Size(900, 600);
			list.View = View.Details;
			list.FullRowSelect = true;
			list.MultiSelect = true;
			list.Columns.Add("Subject / Name", 420);
			list.Columns.Add("Date", 160);
			list.Columns.Add("Flag", 100);
			list.Dock = DockStyle.Fill;
			list.SelectedIndexChanged += delegate
			{
				explorer.ClearSelection();
				foreach (ListViewItem li in list.SelectedItems)
					explorer.AddToSelection(li.Tag);
			};
			list.DoubleClick += delegate
			{
				if (list.SelectedItems.Count > 0)
					((OutlookItem)list.SelectedItems[0].Tag).Display(false);
			};
			tree.Dock = DockStyle.Left;
			tree.Width = 220;
			tree.HideSelection = false;
			tree.AfterSelect += delegate { if (tree.SelectedNode.Tag != explorer.CurrentFolder) explorer.CurrentFolder = (MAPIFolder)tree.SelectedNode.Tag; };
			Controls.Add(list);
			Controls.Add(new Splitter { Dock = DockStyle.Left });
			Controls.Add(tree);
			Controls.Add(toolbar);
			Controls.Add(menu);
			MainMenuStrip = menu;
			explorer.CommandBars.Changed += delegate { barsChanged = true; };
			timer.Interval = 500;
			timer.Tick += delegate
			{
				if (barsChanged)
					BuildBars();
				app.Reminders.CheckDue();
			};
			timer.Start();
			Activated += delegate { ShowFolder(); };
			FormClosed += delegate { timer.Stop(); explorer.window = null; explorer.Close(); };
			ShowTree();
			ShowFolder();
			BuildBars();
		}

		internal void ShowTree()
		{
			tree.Nodes.Clear();
			tree.Nodes.Add(Node(app.Store.Root));
			tree.ExpandAll();
		}

		private TreeNode Node(MAPIFolder f)
		{
			TreeNode n = new TreeNode(f.Name) { Tag = f };
			foreach (MAPIFolder c in f.Folders)
				n.Nodes.Add(Node(c));
			if (f == explorer.CurrentFolder)
				tree.SelectedNode = n;
			return n;
		}

		internal void ShowFolder()
		{
			list.BeginUpdate();
			list.Items.Clear();
			foreach (OutlookItem i in explorer.CurrentFolder.Items)
			{
				MailItem m = i as MailItem;
				ListViewItem li = new ListViewItem(new string[] { i.Caption, i.ListDate.ToString("g"),
					m != null && m.FlagIcon != OlFlagIcon.olNoFlagIcon ? m.FlagIcon.ToString().Replace("FlagIcon", "").Substring(2) : "" });
				li.Tag = i;
				if (m != null && m.FlagIcon != OlFlagIcon.olNoFlagIcon)
					li.ForeColor = FlagColor(m.FlagIcon);
				li.Selected = explorer.selection.Contains(i);
				list.Items.Add(li);
			}
			list.EndUpdate();
		}

		private static Color FlagColor(OlFlagIcon f)
		{
			switch (f)
			{
				case OlFlagIcon.olPurpleFlagIcon: return Color.Purple;
				case OlFlagIcon.olOrangeFlagIcon: return Color.DarkOrange;
				case OlFlagIcon.olGreenFlagIcon: return Color.Green;
				case OlFlagIcon.olYellowFlagIcon: return Color.Goldenrod;
				case OlFlagIcon.olBlueFlagIcon: return Color.Blue;
				default: return Color.Red;
			}
		}

		/// <summary>The stand-in's own File menu, then each command bar: the menu bar's popups as menus, the others as toolbars.</summary>
		private void BuildBars()
		{
			barsChanged = false;
			menu.Items.Clear();
			toolbar.Items.Clear();
			ToolStripMenuItem file = new ToolStripMenuItem("File");
			file.DropDownItems.Add("New", null, delegate { NewItem(); });
			file.DropDownItems.Add("Send/Receive", null, delegate { app.Session.SendAndReceive(false); ShowFolder(); });
			file.DropDownItems.Add("New Folder...", null, delegate { NewFolder(); });
			// Exit here closes only this explorer window, by way of its FormClosed handler, unlike
			// Outlook, whose Exit quits the whole application.
			file.DropDownItems.Add("Exit", null, delegate { Close(); });
			menu.Items.Add(file);
			toolbar.Items.Add("New", null, delegate { NewItem(); });
			toolbar.Items.Add("Send/Receive", null, delegate { app.Session.SendAndReceive(false); ShowFolder(); });
			foreach (CommandBar bar in explorer.CommandBars)
			{
				if (!bar.Visible)
					continue;
				if (bar.IsMenuBar)
					foreach (CommandBarControl c in bar.Controls)
						menu.Items.Add(MenuItem(c));
				else
				{
					toolbar.Items.Add(new ToolStripSeparator());
					foreach (CommandBarControl c in bar.Controls)
					{
						if (!c.Visible)
							continue;
						CommandBarPopup p = c as CommandBarPopup;
						if (p != null)
							toolbar.Items.Add(new ToolStripDropDownButton(c.Caption, null, MenuItem(c).DropDownItems.Cast()));
						else
							toolbar.Items.Add(new ToolStripButton(c.Caption, null, delegate { Run(c); }) { Enabled = c.Enabled });
					}
				}
			}
		}

		private ToolStripMenuItem MenuItem(CommandBarControl c)
		{
			ToolStripMenuItem mi = new ToolStripMenuItem(c.Caption) { Enabled = c.Enabled, Visible = c.Visible };
			CommandBarPopup p = c as CommandBarPopup;
			if (p != null)
			{
				foreach (CommandBarControl child in p.Controls)
				{
					if (child.BeginGroup && mi.DropDownItems.Count > 0)
						mi.DropDownItems.Add(new ToolStripSeparator());
					mi.DropDownItems.Add(MenuItem(child));
				}
			}
			else
				mi.Click += delegate { Run(c); };
			return mi;
		}

		private void Run(CommandBarControl c)
		{
			c.Execute();
			ShowTree();
			ShowFolder();
		}

		private void NewItem()
		{
			OutlookItem i = (OutlookItem)explorer.CurrentFolder.Items.Add();
			i.Display(true);
			if (!i.Saved)
				explorer.CurrentFolder.list.Remove(i);
			ShowFolder();
		}

		private void NewFolder()
		{
			string name = Prompt.Ask("New folder in " + explorer.CurrentFolder.Name, "Name:");
			if (!string.IsNullOrEmpty(name))
			{
				explorer.CurrentFolder.Folders.Add(name);
				ShowTree();
			}
		}
	}

	internal static class ToolStripExtensions
	{
		internal static ToolStripItem[] Cast(this ToolStripItemCollection items)
		{
			ToolStripItem[] a = new ToolStripItem[items.Count];
			items.CopyTo(a, 0);
			return a;
		}
	}

	/// <summary>The item's fields in a grid: each text, number, date and yes/no field can be edited.</summary>
	internal class InspectorWindow : Form
	{
		private Inspector inspector;
		private OutlookItem item;
		private DataGridView grid = new DataGridView();
		private TextBox body = new TextBox();

		internal InspectorWindow(Inspector inspector, OutlookItem item)
		{
			this.inspector = inspector;
			this.item = item;
			Text = item.Caption.Length > 0 ? item.Caption : "Untitled";
			Size = new Size(640, 600);
			grid.Dock = DockStyle.Fill;
			grid.AllowUserToAddRows = false;
			grid.RowHeadersVisible = false;
			grid.Columns.Add("Field", "Field");
			grid.Columns.Add("Value", "Value");
			grid.Columns[0].ReadOnly = true;
			grid.Columns[0].Width = 220;
			grid.Columns[1].AutoSizeMode = DataGridViewAutoSizeColumnMode.Fill;
			foreach (PropertyInfo p in Editable(item))
			{
				int r = grid.Rows.Add(p.Name, Convert.ToString(p.GetValue(item, null)));
				grid.Rows[r].Tag = grid.Rows[r].Cells[1].Value;
			}
			body.Multiline = true;
			body.ScrollBars = ScrollBars.Vertical;
			body.Dock = DockStyle.Bottom;
			body.Height = 160;
			body.Text = item.Body;
			body.HideSelection = false;
			FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 34 };
			Button save = new Button { Text = "Save" };
			save.Click += delegate { Apply(); item.Save(); Close(); };
			buttons.Controls.Add(save);
			if (item is MailItem)
			{
				Button send = new Button { Text = "Send" };
				send.Click += delegate { Apply(); Close(); ((MailItem)item).Send(); };
				buttons.Controls.Add(send);
			}
			Controls.Add(grid);
			Controls.Add(body);
			Controls.Add(buttons);
			// Closing this window always discards the item's unsaved edits without asking; Outlook
			// asks whether to save changes to an item that was modified.
			FormClosed += delegate { inspector.window = null; inspector.Close(OlInspectorClose.olDiscard); };
		}

		internal string SelectedBodyText { get { return body.SelectedText; } }

		private static List<PropertyInfo> Editable(OutlookItem item)
		{
			List<PropertyInfo> l = new List<PropertyInfo>();
			foreach (PropertyInfo p in item.GetType().GetProperties())
				if (p.CanWrite && p.GetSetMethod() != null && p.Name != "Body" && p.Name != "HTMLBody"
					&& (p.PropertyType == typeof(string) || p.PropertyType == typeof(DateTime) || p.PropertyType == typeof(int)
						|| p.PropertyType == typeof(bool) || p.PropertyType.IsEnum))
					l.Add(p);
			return l;
		}

		private void Apply()
		{
			grid.EndEdit();
			foreach (DataGridViewRow r in grid.Rows)
			{
				PropertyInfo p = item.GetType().GetProperty((string)r.Cells[0].Value);
				string text = Convert.ToString(r.Cells[1].Value);
				if (text == (string)r.Tag)
					continue;
				object v = p.PropertyType == typeof(string) ? text
					: p.PropertyType.IsEnum ? Enum.Parse(p.PropertyType, text)
					: Convert.ChangeType(text, p.PropertyType);
				p.SetValue(item, v, null);
			}
			item.Body = body.Text;
		}
	}

	internal static class FolderPicker
	{
		internal static MAPIFolder Pick(Store store)
		{
			using (Form f = new Form { Text = "Select Folder", Size = new Size(360, 420), StartPosition = FormStartPosition.CenterScreen })
			{
				TreeView tree = new TreeView { Dock = DockStyle.Fill, HideSelection = false };
				tree.Nodes.Add(Node(store.Root));
				tree.ExpandAll();
				FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 34, FlowDirection = FlowDirection.RightToLeft };
				Button cancel = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };
				Button ok = new Button { Text = "OK", DialogResult = DialogResult.OK };
				buttons.Controls.Add(cancel);
				buttons.Controls.Add(ok);
				f.Controls.Add(tree);
				f.Controls.Add(buttons);
				f.AcceptButton = ok;
				f.CancelButton = cancel;
				MAPIFolder picked = null;
				tree.AfterSelect += delegate { picked = (MAPIFolder)tree.SelectedNode.Tag; };
				return f.ShowDialog() == DialogResult.OK ? picked : null;
			}
		}

		private static TreeNode Node(MAPIFolder f)
		{
			TreeNode n = new TreeNode(f.Name) { Tag = f };
			foreach (MAPIFolder c in f.Folders)
				n.Nodes.Add(Node(c));
			return n;
		}
	}

	internal static class Prompt
	{
		internal static string Ask(string title, string label)
		{
			using (Form f = new Form { Text = title, Size = new Size(360, 130), StartPosition = FormStartPosition.CenterScreen })
			{
				TextBox box = new TextBox { Left = 10, Top = 30, Width = 320 };
				Button ok = new Button { Text = "OK", Left = 250, Top = 58, DialogResult = DialogResult.OK };
				f.Controls.Add(new Label { Text = label, Left = 10, Top = 8, Width = 320 });
				f.Controls.Add(box);
				f.Controls.Add(ok);
				f.AcceptButton = ok;
				return f.ShowDialog() == DialogResult.OK ? box.Text : null;
			}
		}
	}
}
