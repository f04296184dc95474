/*
 * Defines an options dialog for choosing which messages to process and which processing actions to
 * take. Its radio buttons offer all messages, all unprocessed messages, selected messages or a
 * date range, and its checkboxes select flag checking and activity creation. The date pickers
 * start disabled. Process closes with DialogResult.OK and Cancel with DialogResult.Cancel, and no
 * properties expose the selections to callers.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

namespace PrineVio.Forms
{
	public class FormCheckFlagOptions : System.Windows.Forms.Form
	{
		private System.Windows.Forms.RadioButton rbAll;
		private System.Windows.Forms.RadioButton rbSelected;
		private System.Windows.Forms.RadioButton rbDateRange;
		private System.Windows.Forms.RadioButton rbAllUnprocessed;
		private System.Windows.Forms.Button pbCancel;
		private System.Windows.Forms.Button pbOk;
		private System.Windows.Forms.DateTimePicker dtFromDate;
		private System.Windows.Forms.Label lbFrom;
		private System.Windows.Forms.Label lbTo;
		private System.Windows.Forms.DateTimePicker dtTo;
		private System.Windows.Forms.CheckBox cbFlagCheck;
		private System.Windows.Forms.CheckBox cbCreateActivity;
		private System.Windows.Forms.GroupBox gbSelection;
		private System.Windows.Forms.GroupBox gbActions;
		private System.Windows.Forms.Button pbFlagOptions;
		private System.Windows.Forms.Label label1;
		private System.ComponentModel.Container components = null;

		public FormCheckFlagOptions()
		{
			InitializeComponent();
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.rbAll = new System.Windows.Forms.RadioButton();
			this.rbSelected = new System.Windows.Forms.RadioButton();
			this.rbDateRange = new System.Windows.Forms.RadioButton();
			this.rbAllUnprocessed = new System.Windows.Forms.RadioButton();
			this.pbCancel = new System.Windows.Forms.Button();
			this.pbOk = new System.Windows.Forms.Button();
			this.dtFromDate = new System.Windows.Forms.DateTimePicker();
			this.lbFrom = new System.Windows.Forms.Label();
			this.lbTo = new System.Windows.Forms.Label();
			this.dtTo = new System.Windows.Forms.DateTimePicker();
			this.cbFlagCheck = new System.Windows.Forms.CheckBox();
			this.cbCreateActivity = new System.Windows.Forms.CheckBox();
			this.gbSelection = new System.Windows.Forms.GroupBox();
			this.gbActions = new System.Windows.Forms.GroupBox();
			this.pbFlagOptions = new System.Windows.Forms.Button();
			this.label1 = new System.Windows.Forms.Label();
			this.gbActions.SuspendLayout();
			this.SuspendLayout();
			// 
			// rbAll
			// 
			this.rbAll.Location = new System.Drawing.Point(32, 34);
			this.rbAll.Name = "rbAll";
			this.rbAll.Size = new System.Drawing.Size(168, 24);
			this.rbAll.TabIndex = 0;
			this.rbAll.Text = "All Messages in Folder";
			// 
			// rbSelected
			// 
			this.rbSelected.Location = new System.Drawing.Point(32, 78);
			this.rbSelected.Name = "rbSelected";
			this.rbSelected.Size = new System.Drawing.Size(194, 24);
			this.rbSelected.TabIndex = 1;
			this.rbSelected.Text = "Currently Selected Messages";
			// 
			// rbDateRange
			// 
			this.rbDateRange.Location = new System.Drawing.Point(32, 102);
			this.rbDateRange.Name = "rbDateRange";
			this.rbDateRange.Size = new System.Drawing.Size(244, 24);
			this.rbDateRange.TabIndex = 2;
			this.rbDateRange.Text = "Messages Received Between These Date:";
			// 
			// rbAllUnprocessed
			// 
			this.rbAllUnprocessed.Location = new System.Drawing.Point(32, 56);
			this.rbAllUnprocessed.Name = "rbAllUnprocessed";
			this.rbAllUnprocessed.Size = new System.Drawing.Size(176, 24);
			this.rbAllUnprocessed.TabIndex = 3;
			this.rbAllUnprocessed.Text = "All Unprocessed Messages";
			// 
			// pbCancel
			// 
			this.pbCancel.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.pbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.pbCancel.Location = new System.Drawing.Point(224, 340);
			this.pbCancel.Name = "pbCancel";
			this.pbCancel.TabIndex = 4;
			this.pbCancel.Text = "&Cancel";
			// 
			// pbOk
			// 
			this.pbOk.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
			this.pbOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.pbOk.Location = new System.Drawing.Point(140, 340);
			this.pbOk.Name = "pbOk";
			this.pbOk.TabIndex = 5;
			this.pbOk.Text = "&Process";
			// 
			// dtFromDate
			// 
			this.dtFromDate.AllowDrop = true;
			this.dtFromDate.CustomFormat = "";
			this.dtFromDate.Enabled = false;
			this.dtFromDate.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtFromDate.Location = new System.Drawing.Point(80, 130);
			this.dtFromDate.Name = "dtFromDate";
			this.dtFromDate.Size = new System.Drawing.Size(86, 20);
			this.dtFromDate.TabIndex = 6;
			this.dtFromDate.ValueChanged += new System.EventHandler(this.dateTimePicker1_ValueChanged);
			// 
			// lbFrom
			// 
			this.lbFrom.Location = new System.Drawing.Point(40, 132);
			this.lbFrom.Name = "lbFrom";
			this.lbFrom.Size = new System.Drawing.Size(38, 16);
			this.lbFrom.TabIndex = 7;
			this.lbFrom.Text = "From:";
			this.lbFrom.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// lbTo
			// 
			this.lbTo.Location = new System.Drawing.Point(166, 132);
			this.lbTo.Name = "lbTo";
			this.lbTo.Size = new System.Drawing.Size(22, 16);
			this.lbTo.TabIndex = 8;
			this.lbTo.Text = "To:";
			this.lbTo.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.lbTo.Click += new System.EventHandler(this.lbTo_Click);
			// 
			// dtTo
			// 
			this.dtTo.Enabled = false;
			this.dtTo.Format = System.Windows.Forms.DateTimePickerFormat.Short;
			this.dtTo.Location = new System.Drawing.Point(190, 130);
			this.dtTo.Name = "dtTo";
			this.dtTo.Size = new System.Drawing.Size(88, 20);
			this.dtTo.TabIndex = 9;
			// 
			// cbFlagCheck
			// 
			this.cbFlagCheck.Location = new System.Drawing.Point(32, 190);
			this.cbFlagCheck.Name = "cbFlagCheck";
			this.cbFlagCheck.Size = new System.Drawing.Size(204, 24);
			this.cbFlagCheck.TabIndex = 10;
			this.cbFlagCheck.Text = "Check && Flag Against Database";
			// 
			// cbCreateActivity
			// 
			this.cbCreateActivity.Location = new System.Drawing.Point(32, 218);
			this.cbCreateActivity.Name = "cbCreateActivity";
			this.cbCreateActivity.Size = new System.Drawing.Size(192, 24);
			this.cbCreateActivity.TabIndex = 11;
			this.cbCreateActivity.Text = "Create Email Received Activity";
			// 
			// gbSelection
			// 
			this.gbSelection.Location = new System.Drawing.Point(20, 14);
			this.gbSelection.Name = "gbSelection";
			this.gbSelection.Size = new System.Drawing.Size(286, 148);
			this.gbSelection.TabIndex = 12;
			this.gbSelection.TabStop = false;
			this.gbSelection.Text = "Messages to Process";
			// 
			// gbActions
			// 
			this.gbActions.Controls.Add(this.label1);
			this.gbActions.Location = new System.Drawing.Point(20, 168);
			this.gbActions.Name = "gbActions";
			this.gbActions.Size = new System.Drawing.Size(286, 144);
			this.gbActions.TabIndex = 13;
			this.gbActions.TabStop = false;
			this.gbActions.Text = "Processing Options";
			// 
			// pbFlagOptions
			// 
			this.pbFlagOptions.Location = new System.Drawing.Point(214, 192);
			this.pbFlagOptions.Name = "pbFlagOptions";
			this.pbFlagOptions.Size = new System.Drawing.Size(75, 20);
			this.pbFlagOptions.TabIndex = 14;
			this.pbFlagOptions.Text = "Options";
			// 
			// label1
			// 
			this.label1.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((System.Byte)(0)));
			this.label1.Location = new System.Drawing.Point(10, 76);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(250, 54);
			this.label1.TabIndex = 0;
			this.label1.Text = "THIS FORM HAS BEEN DRAWN BUT NOT CODED.  IT IS HERE FOR REFERENCE ONLY IF WE DECID" +
				"E TO USE IT LATER, OR IT MAY BE DELETED.";
			// 
			// FormCheckFlagOptions
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(320, 376);
			this.Controls.Add(this.pbFlagOptions);
			this.Controls.Add(this.cbCreateActivity);
			this.Controls.Add(this.cbFlagCheck);
			this.Controls.Add(this.dtTo);
			this.Controls.Add(this.lbTo);
			this.Controls.Add(this.lbFrom);
			this.Controls.Add(this.dtFromDate);
			this.Controls.Add(this.pbOk);
			this.Controls.Add(this.pbCancel);
			this.Controls.Add(this.rbAllUnprocessed);
			this.Controls.Add(this.rbDateRange);
			this.Controls.Add(this.rbSelected);
			this.Controls.Add(this.rbAll);
			this.Controls.Add(this.gbSelection);
			this.Controls.Add(this.gbActions);
			this.Name = "FormCheckFlagOptions";
			this.Text = "FormCheckFlagOptions";
			this.gbActions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// Attached to dtFromDate.ValueChanged; its body takes no action.
		/// </summary>
		private void dateTimePicker1_ValueChanged(object sender, System.EventArgs e)
		{
		
		}

		/// <summary>
		/// Attached to the lbTo label's Click event; its body takes no action.
		/// </summary>
		private void lbTo_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
