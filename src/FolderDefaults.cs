/*
 * Edits one FolderDataDefaults object in place. The constructor lays out six labelled combo boxes
 * and a check box, fills their choices from fixed labels and, when the database opens, from lookup
 * tables. It then shows the object's current values. OK copies every control back into that
 * object; Cancel closes without touching it.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// Edits the data defaults of a monitored folder, or with no folder the standard defaults:
	/// Status, Type, Class, Staff Rep, Source, Category and Auto Process. OK stores them back.
	/// </summary>
	public class FolderDefaults : System.Windows.Forms.Form
	{
		private FolderDataDefaults dataDefaults;
		private ComboBox cmbStatus = new ComboBox();
		private ComboBox cmbType = new ComboBox();
		private ComboBox cmbClass = new ComboBox();
		private ComboBox cmbStaffRep = new ComboBox();
		private ComboBox cmbSource = new ComboBox();
		private ComboBox cmbCategory = new ComboBox();
		private CheckBox cbAutoProcess = new CheckBox();

		public FolderDefaults(FolderDataDefaults dataDefaults, Outlook.MAPIFolder folder)
		{
			this.dataDefaults = dataDefaults;
			this.Text = folder == null ? "Standard Data Defaults" : "Data Defaults for " + folder.Name;
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.StartPosition = FormStartPosition.CenterParent;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.ClientSize = new Size(380, 285);

			string[] labels = { "Status:", "Type:", "Class:", "Staff Rep:", "Source:", "Category:" };
			ComboBox[] combos = { cmbStatus, cmbType, cmbClass, cmbStaffRep, cmbSource, cmbCategory };
			// Rows are 32 pixels apart: row 2 (Class) puts its label at top 80 and its box at 76,
			// the label 4 pixels lower to line up with the box text.
			for (int i = 0; i < combos.Length; i++)
			{
				this.Controls.Add(new Label { Text = labels[i], Left = 12, Top = 16 + i * 32, Width = 80 });
				combos[i].SetBounds(100, 12 + i * 32, 265, 22);
				this.Controls.Add(combos[i]);
			}
			// Only Category is a drop-down list, so only its listed entries can be chosen; the
			// other boxes also take typed text.
			cmbCategory.DropDownStyle = ComboBoxStyle.DropDownList;

			try
			{
				cmbStatus.Items.Add(WSLabels.UseWSDefault);
				cmbType.Items.Add(WSLabels.UseNone);
				cmbClass.Items.Add(WSLabels.UseNone);
				cmbStaffRep.Items.Add(WSLabels.UseCurrentLogin);
				cmbSource.Items.AddRange(new object[] { WSLabels.UseNone, WSLabels.UseUserName, WSLabels.UseEmailFolder, WSLabels.UseUserNameEmailFolder });
				cmbCategory.Items.Add(WSLabels.UseWSDefault);
				// Categories 1 to 6 follow the default entry, each under the name WSCategories
				// gives it.
				for (int i = 1; i <= 6; ++i)
					cmbCategory.Items.Add(WSCategories.ToString(i));
				// Status and Staff Rep get database values only if it opens, otherwise just their
				// default label; Close runs in finally whether Open failed or a fill threw.
				if (WSParse.Open(false))
				{
					SqlData.PopLOVComboBox(cmbStatus, "APPSTAT", "VAL");
					SqlData.PopLOVComboBox(cmbStaffRep, "USERS", "VAL");
				}
			}
			catch (Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
			finally
			{
				WSParse.Close();
			}

			cmbStatus.Text = dataDefaults.Status;
			cmbType.Text = dataDefaults.Type;
			cmbClass.Text = dataDefaults.Class;
			cmbStaffRep.Text = dataDefaults.Staff_Rep;
			cmbSource.Text = dataDefaults.Source;
			// A missing category string falls back to the default label.
			cmbCategory.Text = dataDefaults.CategoryString ?? WSLabels.UseWSDefault;

			cbAutoProcess.Text = "Automatically process new emails in this folder";
			cbAutoProcess.SetBounds(12, 204, 350, 22);
			// The stored flag shows even when the box is disabled below, and OK then writes it
			// back unchanged.
			cbAutoProcess.Checked = dataDefaults.AutoProcess;
			// Only a mail folder can be processed automatically.
			cbAutoProcess.Enabled = folder != null && folder.DefaultItemType == Outlook.OlItemType.olMailItem;
			this.Controls.Add(cbAutoProcess);

			Button ok = new Button { Text = "OK", Left = 210, Top = 245, Width = 75, DialogResult = DialogResult.OK };
			Button cancel = new Button { Text = "Cancel", Left = 290, Top = 245, Width = 75, DialogResult = DialogResult.Cancel };
			ok.Click += new EventHandler(ok_Click);
			this.Controls.Add(ok);
			this.Controls.Add(cancel);
			this.AcceptButton = ok;
			this.CancelButton = cancel;
		}

		private void ok_Click(object sender, EventArgs e)
		{
			try
			{
				// Every control is copied, changed or not; a setter that throws is logged and
				// leaves the later values as they were.
				dataDefaults.Status = cmbStatus.Text;
				dataDefaults.Type = cmbType.Text;
				dataDefaults.Class = cmbClass.Text;
				dataDefaults.Staff_Rep = cmbStaffRep.Text;
				dataDefaults.Source = cmbSource.Text;
				dataDefaults.CategoryString = cmbCategory.Text;
				dataDefaults.AutoProcess = cbAutoProcess.Checked;
			}
			catch (Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}
	}
}
