/*
 * Shows a modal prompt that lists existing Outlook contacts which duplicate one being added, and
 * reports the user's choice back to the caller. The constructor takes an Outlook Items collection,
 * shows its parent folder's name, sorts the items by name and adds one line per contact with its
 * SMTP address and any stored WS identifiers. It also activates a shared activation context, which
 * the Closed handler deactivates with the same cookie. Callers set TotalIDsToBeProcessed before
 * showing the form, then read the button's DialogResult, UpdateSelected and SelectedCIIndex.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;

namespace PrineVio
{
	public class FormDupsDetected : System.Windows.Forms.Form
	{
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.TextBox dfFolderName;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.RadioButton rbAddNew;
		private System.Windows.Forms.RadioButton rbUpdate;
		private System.Windows.Forms.ListBox lbDupsList;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.Button pbCancel;
		private System.Windows.Forms.Button pbSkip;
		private System.Windows.Forms.Button pbYesToAll;
		private System.Windows.Forms.Button pbYes;
		private System.Windows.Forms.PictureBox pictureBox1;
		private System.Windows.Forms.Label Note;
		private Microsoft.Office.Interop.Outlook.Items iDupContacts;


		/// <summary>
		/// Static, so all instances share the context handle; it stays -1 until
		/// InitActivationContexts fills it, and the cookie returned on activation is the one passed
		/// to WSDeactivateActCtx when the form closes.
		/// </summary>
		static private int XPVisualThemesContext = -1;
		static private int XPVisualThemesCookie = 0;
		private System.ComponentModel.Container components = null;

		public FormDupsDetected(ref Object cidups)
		{
			InitializeComponent();

			try
			{
				WSOffice.WSProcWrapper.InitActivationContexts(ref XPVisualThemesContext);

				WSOffice.WSProcWrapper.WSActivateActCtx(XPVisualThemesContext, ref XPVisualThemesCookie);

				// A cidups that is not an Items collection throws here; the catch below logs it
				// and the form opens with an empty list.
				iDupContacts = (Microsoft.Office.Interop.Outlook.Items)cidups;
				// Determine the folder this gone in.  This works assuming the items are in a folder or a search object.
				// If they are in neither, this will have bad results but no crash
				object aParent = iDupContacts.Parent;
				if (aParent is MAPIFolder)
				{
					MAPIFolder folder = (MAPIFolder) aParent;
					dfFolderName.Text = folder.Name;
				}
				else
				{
					dfFolderName.Text = "Contacts (default)";
				}

				// Now sort the dups
				iDupContacts.Sort("[LastNameAndFirstName]", false);
				// Outlook Items indexes are 1-based, so the loop runs from 1 to Count inclusive.
				for (int i = 1; i <= iDupContacts.Count; i++)
				{
					System.Text.StringBuilder lbContactName = new System.Text.StringBuilder(512);
					ContactItem ci = (ContactItem)iDupContacts[i];
					// The email address is read through the Redemption wrapper rather than the
					// ContactItem itself.
					Redemption.SafeContactItem repsci = new Redemption.SafeContactItemClass();
					repsci.Item = ci;
					string primEmail = WSParse.GetSMTPEmailAddrOfResolvableString(repsci.Email1Address);
					if (primEmail == null || primEmail == string.Empty)
					{
						primEmail = "no email address";
					}
					// Each line reads, for example, "Smith, Jane (no email address)" when no SMTP
					// address resolves.
					lbContactName.AppendFormat("{0} ({1})", ci.LastNameAndFirstName, primEmail);
					string wsid = null;
					string wsdb = null;
					wsid = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSID);
					// WSDB is read only when a WSID exists, and the WS suffix is added only when
					// both values are non-empty.
					if (wsid != null && wsid != string.Empty)
					{
						wsdb = WSParse.GetStringFromObjectsMAPIProperties(ci, WSItemProps.WSDB);
					}
					if (wsid != null && wsid != string.Empty && wsdb != null && wsdb != string.Empty)
					{
						lbContactName.AppendFormat(" WS: {0}, {1}", wsid, wsdb);
					}
					lbDupsList.Items.Add(lbContactName.ToString());
					lbContactName = null;
					repsci = null;
					ci = null;
				}
				// Preselecting the first entry makes SelectedCIIndex return 0 rather than -1
				// unless the list is empty.
				if (lbDupsList.Items.Count > 0)
				{
					lbDupsList.SelectedIndex = 0;
				}
			}
			catch (System.Exception e)
			{
				// Any failure is logged and swallowed, so the dialog still shows with whatever
				// lines were added before the error.
				WSOffice.WSErrLog.ExceptionHandler(e);
			}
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(FormDupsDetected));
			this.label1 = new System.Windows.Forms.Label();
			this.dfFolderName = new System.Windows.Forms.TextBox();
			this.label2 = new System.Windows.Forms.Label();
			this.rbAddNew = new System.Windows.Forms.RadioButton();
			this.rbUpdate = new System.Windows.Forms.RadioButton();
			this.lbDupsList = new System.Windows.Forms.ListBox();
			this.label3 = new System.Windows.Forms.Label();
			this.pbCancel = new System.Windows.Forms.Button();
			this.pbSkip = new System.Windows.Forms.Button();
			this.pbYesToAll = new System.Windows.Forms.Button();
			this.pbYes = new System.Windows.Forms.Button();
			this.pictureBox1 = new System.Windows.Forms.PictureBox();
			this.Note = new System.Windows.Forms.Label();
			this.SuspendLayout();
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(70, 8);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(360, 16);
			this.label1.TabIndex = 0;
			this.label1.Text = "The name or e-mail address of this contact already exists in this folder:";
			// 
			// dfFolderName
			// 
			this.dfFolderName.BorderStyle = System.Windows.Forms.BorderStyle.None;
			this.dfFolderName.Location = new System.Drawing.Point(72, 26);
			this.dfFolderName.Name = "dfFolderName";
			this.dfFolderName.ReadOnly = true;
			this.dfFolderName.Size = new System.Drawing.Size(328, 13);
			this.dfFolderName.TabIndex = 1;
			this.dfFolderName.TabStop = false;
			this.dfFolderName.Text = "dfFolderName";
			this.dfFolderName.WordWrap = false;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(70, 48);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(100, 16);
			this.label2.TabIndex = 2;
			this.label2.Text = "Would you like to:";
			// 
			// rbAddNew
			// 
			this.rbAddNew.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.rbAddNew.Location = new System.Drawing.Point(74, 66);
			this.rbAddNew.Name = "rbAddNew";
			this.rbAddNew.Size = new System.Drawing.Size(288, 20);
			this.rbAddNew.TabIndex = 3;
			this.rbAddNew.Text = "Add this as a new contact anyway";
			// 
			// rbUpdate
			// 
			this.rbUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.rbUpdate.Location = new System.Drawing.Point(74, 88);
			this.rbUpdate.Name = "rbUpdate";
			this.rbUpdate.Size = new System.Drawing.Size(328, 16);
			this.rbUpdate.TabIndex = 4;
			this.rbUpdate.Text = "Replace this contact with the WinSearch version:";
			// 
			// lbDupsList
			// 
			this.lbDupsList.Location = new System.Drawing.Point(98, 108);
			this.lbDupsList.Name = "lbDupsList";
			this.lbDupsList.Size = new System.Drawing.Size(320, 69);
			this.lbDupsList.TabIndex = 5;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(120, 180);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(298, 28);
			this.label3.TabIndex = 6;
			this.label3.Text = "The current copy of the Outlook contact will be moved to the WinSearch WSConflict" +
				"s Contact folder.";
			// 
			// pbCancel
			// 
			this.pbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.pbCancel.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.pbCancel.Location = new System.Drawing.Point(336, 218);
			this.pbCancel.Name = "pbCancel";
			this.pbCancel.Size = new System.Drawing.Size(72, 23);
			this.pbCancel.TabIndex = 7;
			this.pbCancel.Text = "Cancel";
			// 
			// pbSkip
			// 
			this.pbSkip.DialogResult = System.Windows.Forms.DialogResult.No;
			this.pbSkip.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.pbSkip.Location = new System.Drawing.Point(256, 218);
			this.pbSkip.Name = "pbSkip";
			this.pbSkip.Size = new System.Drawing.Size(72, 23);
			this.pbSkip.TabIndex = 8;
			this.pbSkip.Text = "Skip";
			// 
			// pbYesToAll
			// 
			this.pbYesToAll.DialogResult = System.Windows.Forms.DialogResult.Ignore;
			this.pbYesToAll.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.pbYesToAll.Location = new System.Drawing.Point(176, 218);
			this.pbYesToAll.Name = "pbYesToAll";
			this.pbYesToAll.Size = new System.Drawing.Size(72, 23);
			this.pbYesToAll.TabIndex = 9;
			this.pbYesToAll.Text = "Yes to All";
			// 
			// pbYes
			// 
			this.pbYes.DialogResult = System.Windows.Forms.DialogResult.Yes;
			this.pbYes.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.pbYes.Location = new System.Drawing.Point(96, 218);
			this.pbYes.Name = "pbYes";
			this.pbYes.Size = new System.Drawing.Size(72, 23);
			this.pbYes.TabIndex = 10;
			this.pbYes.Text = "Yes";
			// 
			// pictureBox1
			// 
			this.pictureBox1.Image = ((System.Drawing.Image)(resources.GetObject("pictureBox1.Image")));
			this.pictureBox1.Location = new System.Drawing.Point(12, 12);
			this.pictureBox1.Name = "pictureBox1";
			this.pictureBox1.Size = new System.Drawing.Size(48, 48);
			this.pictureBox1.TabIndex = 11;
			this.pictureBox1.TabStop = false;
			// 
			// Note
			// 
			this.Note.Location = new System.Drawing.Point(80, 180);
			this.Note.Name = "Note";
			this.Note.Size = new System.Drawing.Size(38, 12);
			this.Note.TabIndex = 12;
			this.Note.Text = "Note:";
			this.Note.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// FormDupsDetected
			// 
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(432, 254);
			this.Controls.Add(this.Note);
			this.Controls.Add(this.pictureBox1);
			this.Controls.Add(this.pbYes);
			this.Controls.Add(this.pbYesToAll);
			this.Controls.Add(this.pbSkip);
			this.Controls.Add(this.pbCancel);
			this.Controls.Add(this.label3);
			this.Controls.Add(this.lbDupsList);
			this.Controls.Add(this.rbUpdate);
			this.Controls.Add(this.rbAddNew);
			this.Controls.Add(this.label2);
			this.Controls.Add(this.dfFolderName);
			this.Controls.Add(this.label1);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormDupsDetected";
			this.ShowInTaskbar = false;
			this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "Duplicate Contact Detected";
			this.Closed += new System.EventHandler(FormDupsDetected_Closed);
			this.ResumeLayout(false);

		}
		#endregion

		private void FormDupsDetected_Closed(object sender, System.EventArgs e)
		{
			try
			{
				WSOffice.WSProcWrapper.WSDeactivateActCtx(XPVisualThemesContext, XPVisualThemesCookie);
			}
			catch (System.Exception ex)
			{
				WSOffice.WSErrLog.ExceptionHandler(ex);
			}
		}

		#region Public Accessors

		/// <summary>
		/// Neither radio button is checked by the designer, so the getter returns false until the
		/// user or this setter picks one.
		/// </summary>
		public bool UpdateSelected
		{
			get {return rbUpdate.Checked;}
			set
			{
				if (value == true)
				{
					rbAddNew.Checked = false;
					rbUpdate.Checked = true;
				}
				else
				{
					rbAddNew.Checked = true;
					rbUpdate.Checked = false;
				}
			}
		}

		/// <summary>
		/// Write-only; more than one item to process enables Skip and Yes to All, e.g. 3 enables
		/// both, while 1 or 0 disables them.
		/// </summary>
		public int TotalIDsToBeProcessed
		{
			set 
 			{
				if (value > 1)
				{
					pbSkip.Enabled = true;
					pbYesToAll.Enabled = true;
				}
				else
				{
					pbSkip.Enabled = false;
					pbYesToAll.Enabled = false;
				}
			}
		}

		/// <summary>
		/// Because lines are added in sorted order, this index plus one is the matching 1-based
		/// position in the sorted Items collection.
		/// </summary>
		public int SelectedCIIndex
		{
			get
			{
				return lbDupsList.SelectedIndex;
			}
		}

		#endregion Public Accessors
	}
}
