/*
 * Shows a modal picker that collects person record IDs from the SQL Server database into a list
 * owned by the caller. Two tabs offer two ways in: a name lookup with staff rep, status and
 * category filters, and a saved-list lookup whose chosen list is expanded into its linked person
 * IDs. Each lookup button builds a parameterised query, fills a ListView, and closes its reader
 * and connection in a finally block. The OK button sends the selected tab's selection to a check
 * method, and only a DialogResult.OK from that check closes the dialog. The constructor restores
 * filter choices from RegData and the Closed handler writes them back.
 */
using System;
using System.Text;
using System.Collections;
using System.Data;
using System.Data.SqlTypes;
using System.Data.SqlClient;
using System.Drawing;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;

using Outlook = Microsoft.Office.Interop.Outlook;
using Redemption;

using WSOffice;

namespace PrineVio
{
	public class FormSelectDBMainEnt : System.Windows.Forms.Form
	{
      /// <summary>
      /// Shared by every instance: the constructor stores the activation cookie here and the Closed
      /// handler passes it back to deactivate.
      /// </summary>
      static int XPVisualThemesCookie = 0;
      static int XPVisualThemesContext = -1;

      private System.Windows.Forms.ListView lvResults;
      private System.Windows.Forms.ColumnHeader colID;
      private System.Windows.Forms.ColumnHeader colAddr1;
      private System.Windows.Forms.ColumnHeader colAddr2;
      private System.Windows.Forms.ColumnHeader colCity;
      private System.Windows.Forms.ColumnHeader colState;
      private System.Windows.Forms.ColumnHeader colZip;
      private System.Windows.Forms.TextBox dfCriteria;
      private System.Windows.Forms.Button pbClose;
      private System.Windows.Forms.Button pbLookup;
      private System.Windows.Forms.ColumnHeader colFullName;
      private System.Windows.Forms.Button pbOk;
      private System.Windows.Forms.Label labFull;
      private System.Windows.Forms.Label labH;
      private System.Windows.Forms.Label labF;
      private System.Windows.Forms.Label labM;
      private System.Windows.Forms.Label labL;
      private System.Windows.Forms.TextBox dfH;
      private System.Windows.Forms.TextBox dfF;
      private System.Windows.Forms.TextBox dfM;
      private System.Windows.Forms.TextBox dfL;
      private System.Windows.Forms.TextBox dfFull;
      private System.Windows.Forms.ColumnHeader colHonorific;
      private System.Windows.Forms.ColumnHeader colFirstName;
      private System.Windows.Forms.ColumnHeader colMiddleName;
      private System.Windows.Forms.ColumnHeader colLastName;
      private System.Windows.Forms.TabPage ImportByName;
      private System.Windows.Forms.TabPage ImportSavedList;
      private System.Windows.Forms.TabControl tabControl;
      private System.Windows.Forms.Button pbLookupSL;
      private System.Windows.Forms.TextBox dfCriteriaSL;
      private System.Windows.Forms.ListView lvLists;
      private System.Windows.Forms.ColumnHeader ListName;
      private System.Windows.Forms.ColumnHeader ListDesc;
      private System.Windows.Forms.ColumnHeader ListID;
      private System.Windows.Forms.CheckBox cbIncludePublic;
      private System.Windows.Forms.CheckBox cbIncludeAll;
      private System.Windows.Forms.ColumnHeader ListOwner;
      private System.Windows.Forms.ColumnHeader ListCount;
		private System.ComponentModel.Container components = null;

      /// <summary>
      /// The caller's list. This form only appends to it: strings of person IDs from the name tab
      /// and Int32 IDs from the saved-list tab.
      /// </summary>
      private ArrayList alID;								
      private System.Windows.Forms.ComboBox cmbCategory;
      private System.Windows.Forms.ComboBox cmbStatus;
      private System.Windows.Forms.ComboBox cmbUsers;
      private System.Windows.Forms.ColumnHeader colCategory;
      private System.Windows.Forms.ColumnHeader colStaffRep;
      private System.Windows.Forms.ColumnHeader colStatus;
      private System.Windows.Forms.ColumnHeader colCompany;

      /// <summary>
      /// Set once a saved-list lookup has passed WSParse.Open, so switching to that tab runs the
      /// automatic lookup only once.
      /// </summary>
      private bool bSavedListTabPopulated = false;
      private bool bFirstActivateEvent    = true;
      /// <summary>
      /// Stays false while the constructor restores checkbox values, so the CheckedChanged handlers
      /// do not run queries during construction.
      /// </summary>
      private bool bStartupComplete       = false;


		public FormSelectDBMainEnt(ref ArrayList palID)
		{
			InitializeComponent();
         try
         {
            // A failure here is only logged, so the form is still built and shown without the
            // activation context.
            WSProcWrapper.InitActivationContexts(ref FormSelectDBMainEnt.XPVisualThemesContext);
            WSProcWrapper.WSActivateActCtx(FormSelectDBMainEnt.XPVisualThemesContext, ref FormSelectDBMainEnt.XPVisualThemesCookie);
         }
         catch(System.Exception e)
         {
            WSErrLog.ExceptionHandler(e);
         }

         this.alID = palID;

         // Only the SYSADM login sees the Include All box. The saved-list query also checks the
         // user name, so a value restored below has no effect for other users.
         if (SqlData.WSParseLoginInfo.UserName == "SYSADM")
         {
            this.cbIncludeAll.Checked = true;
         }
         else
         {
            this.cbIncludeAll.Visible = false;
            this.cbIncludeAll.Checked = false;
         }

         this.cbIncludePublic.Checked = true;

         // Adds the six category labels for constants 1 through 6. The combos are Sorted, so the
         // Any entries added below take their alphabetical place and do not end up last.
         for (int i = 1; i <= 6; ++i)
         {
            cmbCategory.Items.Add(WSCategories.ToString(i));
         }

         SqlData.PopLOVComboBox(this.cmbStatus, "APPSTAT",  "VAL");
         SqlData.PopLOVComboBox(this.cmbUsers,  "USERS",    "VAL_DESC");

         cmbCategory.Items.Add(WSLabels.AnyCategory);
         cmbUsers.Items.Add   (WSLabels.AnyStaffRep);
         cmbStatus.Items.Add  (WSLabels.AnyStatus);

         this.cmbCategory.Text = RegData.ImportLookupCategory;
         this.cmbUsers.Text    = RegData.ImportLookupStaffRep;
         this.cmbStatus.Text   = RegData.ImportLookupStatus;

         // Setting Checked here raises CheckedChanged, but the handlers skip the lookup because
         // bStartupComplete is still false.
         this.cbIncludeAll.Checked    = RegData.ImportSavedListsAllLists;
         this.cbIncludePublic.Checked = RegData.ImportSavedListsAllPublic;

         this.bStartupComplete = true;
		}

		/// <summary>
		/// Standard designer disposal of the components container before the base form releases its
		/// controls.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Designer layout. The lvResults columns must stay in the same order as the SELECT list in
		/// pbLookup_Click, because rows are filled by column position. The zero-width columns (Hon,
		/// First, Middle, LastName, saved-list ID) hold data without showing it. The hidden
		/// name-part text boxes along the bottom are refreshed by each name lookup.
		/// </summary>
		private void InitializeComponent()
		{
         this.lvResults = new System.Windows.Forms.ListView();
         this.colID = new System.Windows.Forms.ColumnHeader();
         this.colFullName = new System.Windows.Forms.ColumnHeader();
         this.colHonorific = new System.Windows.Forms.ColumnHeader();
         this.colFirstName = new System.Windows.Forms.ColumnHeader();
         this.colMiddleName = new System.Windows.Forms.ColumnHeader();
         this.colLastName = new System.Windows.Forms.ColumnHeader();
         this.colCompany = new System.Windows.Forms.ColumnHeader();
         this.colStaffRep = new System.Windows.Forms.ColumnHeader();
         this.colCategory = new System.Windows.Forms.ColumnHeader();
         this.colStatus = new System.Windows.Forms.ColumnHeader();
         this.colAddr1 = new System.Windows.Forms.ColumnHeader();
         this.colAddr2 = new System.Windows.Forms.ColumnHeader();
         this.colCity = new System.Windows.Forms.ColumnHeader();
         this.colState = new System.Windows.Forms.ColumnHeader();
         this.colZip = new System.Windows.Forms.ColumnHeader();
         this.dfCriteria = new System.Windows.Forms.TextBox();
         this.pbClose = new System.Windows.Forms.Button();
         this.pbLookup = new System.Windows.Forms.Button();
         this.pbOk = new System.Windows.Forms.Button();
         this.labFull = new System.Windows.Forms.Label();
         this.labH = new System.Windows.Forms.Label();
         this.labF = new System.Windows.Forms.Label();
         this.labM = new System.Windows.Forms.Label();
         this.labL = new System.Windows.Forms.Label();
         this.dfH = new System.Windows.Forms.TextBox();
         this.dfF = new System.Windows.Forms.TextBox();
         this.dfM = new System.Windows.Forms.TextBox();
         this.dfL = new System.Windows.Forms.TextBox();
         this.dfFull = new System.Windows.Forms.TextBox();
         this.tabControl = new System.Windows.Forms.TabControl();
         this.ImportByName = new System.Windows.Forms.TabPage();
         this.cmbStatus = new System.Windows.Forms.ComboBox();
         this.cmbUsers = new System.Windows.Forms.ComboBox();
         this.cmbCategory = new System.Windows.Forms.ComboBox();
         this.ImportSavedList = new System.Windows.Forms.TabPage();
         this.cbIncludeAll = new System.Windows.Forms.CheckBox();
         this.cbIncludePublic = new System.Windows.Forms.CheckBox();
         this.lvLists = new System.Windows.Forms.ListView();
         this.ListID = new System.Windows.Forms.ColumnHeader();
         this.ListName = new System.Windows.Forms.ColumnHeader();
         this.ListDesc = new System.Windows.Forms.ColumnHeader();
         this.ListOwner = new System.Windows.Forms.ColumnHeader();
         this.ListCount = new System.Windows.Forms.ColumnHeader();
         this.dfCriteriaSL = new System.Windows.Forms.TextBox();
         this.pbLookupSL = new System.Windows.Forms.Button();
         this.tabControl.SuspendLayout();
         this.ImportByName.SuspendLayout();
         this.ImportSavedList.SuspendLayout();
         this.SuspendLayout();
         // 
         // lvResults
         // 
         this.lvResults.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right));
         this.lvResults.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.colID,
            this.colFullName,
            this.colHonorific,
            this.colFirstName,
            this.colMiddleName,
            this.colLastName,
            this.colCompany,
            this.colStaffRep,
            this.colCategory,
            this.colStatus,
            this.colAddr1,
            this.colAddr2,
            this.colCity,
            this.colState,
            this.colZip});
         this.lvResults.FullRowSelect = true;
         this.lvResults.GridLines = true;
         this.lvResults.HideSelection = false;
         this.lvResults.Location = new System.Drawing.Point(12, 46);
         this.lvResults.Name = "lvResults";
         this.lvResults.Size = new System.Drawing.Size(648, 318);
         this.lvResults.TabIndex = 5;
         this.lvResults.View = System.Windows.Forms.View.Details;
         this.lvResults.DoubleClick += new System.EventHandler(this.lvResults_DoubleClick);
         // 
         // colID
         // 
         this.colID.Text = "ID";
         this.colID.Width = 50;
         // 
         // colFullName
         // 
         this.colFullName.Text = "Full Name";
         this.colFullName.Width = 140;
         // 
         // colHonorific
         // 
         this.colHonorific.Text = "Hon";
         this.colHonorific.Width = 0;
         // 
         // colFirstName
         // 
         this.colFirstName.Text = "First Name";
         this.colFirstName.Width = 0;
         // 
         // colMiddleName
         // 
         this.colMiddleName.Text = "Middle";
         this.colMiddleName.Width = 0;
         // 
         // colLastName
         // 
         this.colLastName.Text = "LastName";
         this.colLastName.Width = 0;
         // 
         // colCompany
         // 
         this.colCompany.Text = "Company";
         this.colCompany.Width = 120;
         // 
         // colStaffRep
         // 
         this.colStaffRep.Text = "Staff Rep";
         this.colStaffRep.Width = 100;
         // 
         // colCategory
         // 
         this.colCategory.Text = "Category";
         this.colCategory.Width = 100;
         // 
         // colStatus
         // 
         this.colStatus.Text = "Status";
         this.colStatus.Width = 100;
         // 
         // colAddr1
         // 
         this.colAddr1.Text = "Address Line 1";
         this.colAddr1.Width = 160;
         // 
         // colAddr2
         // 
         this.colAddr2.Text = "Address Line 2";
         this.colAddr2.Width = 130;
         // 
         // colCity
         // 
         this.colCity.Text = "City";
         this.colCity.Width = 90;
         // 
         // colState
         // 
         this.colState.Text = "St.";
         this.colState.Width = 25;
         // 
         // colZip
         // 
         this.colZip.Text = "Zip";
         this.colZip.Width = 50;
         // 
         // dfCriteria
         // 
         this.dfCriteria.Location = new System.Drawing.Point(14, 13);
         this.dfCriteria.Name = "dfCriteria";
         this.dfCriteria.Size = new System.Drawing.Size(184, 20);
         this.dfCriteria.TabIndex = 0;
         this.dfCriteria.Text = "";
         // 
         // pbClose
         // 
         this.pbClose.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
         this.pbClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
         this.pbClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.pbClose.Location = new System.Drawing.Point(616, 424);
         this.pbClose.Name = "pbClose";
         this.pbClose.TabIndex = 2;
         this.pbClose.Text = "Cancel";
         // 
         // pbLookup
         // 
         this.pbLookup.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.pbLookup.Location = new System.Drawing.Point(210, 12);
         this.pbLookup.Name = "pbLookup";
         this.pbLookup.Size = new System.Drawing.Size(76, 23);
         this.pbLookup.TabIndex = 1;
         this.pbLookup.Text = "Lookup";
         this.pbLookup.Click += new System.EventHandler(this.pbLookup_Click);
         // 
         // pbOk
         // 
         this.pbOk.Anchor = (System.Windows.Forms.AnchorStyles) (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
         this.pbOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.pbOk.Location = new System.Drawing.Point(532, 424);
         this.pbOk.Name = "pbOk";
         this.pbOk.TabIndex = 1;
         this.pbOk.Text = "&OK";
         this.pbOk.Click += new System.EventHandler(this.pbOk_Click);
         // 
         // labFull
         // 
         this.labFull.Location = new System.Drawing.Point(12, 424);
         this.labFull.Name = "labFull";
         this.labFull.Size = new System.Drawing.Size(28, 12);
         this.labFull.TabIndex = 9;
         this.labFull.Text = "Full:";
         this.labFull.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.labFull.Visible = false;
         // 
         // labH
         // 
         this.labH.Location = new System.Drawing.Point(136, 424);
         this.labH.Name = "labH";
         this.labH.Size = new System.Drawing.Size(16, 12);
         this.labH.TabIndex = 10;
         this.labH.Text = "H:";
         this.labH.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.labH.Visible = false;
         // 
         // labF
         // 
         this.labF.Location = new System.Drawing.Point(204, 424);
         this.labF.Name = "labF";
         this.labF.Size = new System.Drawing.Size(16, 12);
         this.labF.TabIndex = 11;
         this.labF.Text = "F:";
         this.labF.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.labF.Visible = false;
         // 
         // labM
         // 
         this.labM.Location = new System.Drawing.Point(324, 424);
         this.labM.Name = "labM";
         this.labM.Size = new System.Drawing.Size(16, 12);
         this.labM.TabIndex = 12;
         this.labM.Text = "M:";
         this.labM.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.labM.Visible = false;
         // 
         // labL
         // 
         this.labL.Location = new System.Drawing.Point(424, 424);
         this.labL.Name = "labL";
         this.labL.Size = new System.Drawing.Size(16, 12);
         this.labL.TabIndex = 13;
         this.labL.Text = "L:";
         this.labL.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
         this.labL.Visible = false;
         // 
         // dfH
         // 
         this.dfH.Location = new System.Drawing.Point(160, 424);
         this.dfH.Name = "dfH";
         this.dfH.ReadOnly = true;
         this.dfH.Size = new System.Drawing.Size(46, 20);
         this.dfH.TabIndex = 14;
         this.dfH.TabStop = false;
         this.dfH.Text = "dfH";
         this.dfH.Visible = false;
         // 
         // dfF
         // 
         this.dfF.Location = new System.Drawing.Point(232, 424);
         this.dfF.Name = "dfF";
         this.dfF.ReadOnly = true;
         this.dfF.Size = new System.Drawing.Size(96, 20);
         this.dfF.TabIndex = 15;
         this.dfF.TabStop = false;
         this.dfF.Text = "dfF";
         this.dfF.Visible = false;
         // 
         // dfM
         // 
         this.dfM.Location = new System.Drawing.Point(352, 424);
         this.dfM.Name = "dfM";
         this.dfM.ReadOnly = true;
         this.dfM.Size = new System.Drawing.Size(74, 20);
         this.dfM.TabIndex = 16;
         this.dfM.TabStop = false;
         this.dfM.Text = "dfM";
         this.dfM.Visible = false;
         // 
         // dfL
         // 
         this.dfL.Location = new System.Drawing.Point(448, 424);
         this.dfL.Name = "dfL";
         this.dfL.ReadOnly = true;
         this.dfL.Size = new System.Drawing.Size(56, 20);
         this.dfL.TabIndex = 17;
         this.dfL.TabStop = false;
         this.dfL.Text = "dfL";
         this.dfL.Visible = false;
         // 
         // dfFull
         // 
         this.dfFull.Location = new System.Drawing.Point(48, 424);
         this.dfFull.Name = "dfFull";
         this.dfFull.ReadOnly = true;
         this.dfFull.Size = new System.Drawing.Size(82, 20);
         this.dfFull.TabIndex = 18;
         this.dfFull.TabStop = false;
         this.dfFull.Text = "dfFull";
         this.dfFull.Visible = false;
         // 
         // tabControl
         // 
         this.tabControl.Controls.Add(this.ImportByName);
         this.tabControl.Controls.Add(this.ImportSavedList);
         this.tabControl.Location = new System.Drawing.Point(12, 12);
         this.tabControl.Name = "tabControl";
         this.tabControl.SelectedIndex = 0;
         this.tabControl.Size = new System.Drawing.Size(678, 400);
         this.tabControl.TabIndex = 0;
         this.tabControl.SelectedIndexChanged += new System.EventHandler(this.tabControl_SelectedIndexChanged);
         // 
         // ImportByName
         // 
         this.ImportByName.Controls.Add(this.cmbStatus);
         this.ImportByName.Controls.Add(this.cmbUsers);
         this.ImportByName.Controls.Add(this.cmbCategory);
         this.ImportByName.Controls.Add(this.lvResults);
         this.ImportByName.Controls.Add(this.pbLookup);
         this.ImportByName.Controls.Add(this.dfCriteria);
         this.ImportByName.Location = new System.Drawing.Point(4, 22);
         this.ImportByName.Name = "ImportByName";
         this.ImportByName.Size = new System.Drawing.Size(670, 374);
         this.ImportByName.TabIndex = 0;
         this.ImportByName.Text = "Import by Selected Person";
         // 
         // cmbStatus
         // 
         this.cmbStatus.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbStatus.Location = new System.Drawing.Point(546, 13);
         this.cmbStatus.MaxDropDownItems = 16;
         this.cmbStatus.Name = "cmbStatus";
         this.cmbStatus.Size = new System.Drawing.Size(112, 21);
         this.cmbStatus.Sorted = true;
         this.cmbStatus.TabIndex = 4;
         // 
         // cmbUsers
         // 
         this.cmbUsers.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbUsers.Location = new System.Drawing.Point(300, 13);
         this.cmbUsers.MaxDropDownItems = 16;
         this.cmbUsers.Name = "cmbUsers";
         this.cmbUsers.Size = new System.Drawing.Size(112, 21);
         this.cmbUsers.Sorted = true;
         this.cmbUsers.TabIndex = 2;
         // 
         // cmbCategory
         // 
         this.cmbCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
         this.cmbCategory.Location = new System.Drawing.Point(424, 13);
         this.cmbCategory.MaxDropDownItems = 16;
         this.cmbCategory.Name = "cmbCategory";
         this.cmbCategory.Size = new System.Drawing.Size(112, 21);
         this.cmbCategory.Sorted = true;
         this.cmbCategory.TabIndex = 3;
         // 
         // ImportSavedList
         // 
         this.ImportSavedList.Controls.Add(this.cbIncludeAll);
         this.ImportSavedList.Controls.Add(this.cbIncludePublic);
         this.ImportSavedList.Controls.Add(this.lvLists);
         this.ImportSavedList.Controls.Add(this.dfCriteriaSL);
         this.ImportSavedList.Controls.Add(this.pbLookupSL);
         this.ImportSavedList.Location = new System.Drawing.Point(4, 22);
         this.ImportSavedList.Name = "ImportSavedList";
         this.ImportSavedList.Size = new System.Drawing.Size(670, 374);
         this.ImportSavedList.TabIndex = 1;
         this.ImportSavedList.Text = "Import by Saved List";
         // 
         // cbIncludeAll
         // 
         this.cbIncludeAll.Location = new System.Drawing.Point(358, 11);
         this.cbIncludeAll.Name = "cbIncludeAll";
         this.cbIncludeAll.TabIndex = 2;
         this.cbIncludeAll.Text = "Include All Lists";
         this.cbIncludeAll.CheckedChanged += new System.EventHandler(this.cbIncludeAll_CheckedChanged);
         // 
         // cbIncludePublic
         // 
         this.cbIncludePublic.Location = new System.Drawing.Point(510, 11);
         this.cbIncludePublic.Name = "cbIncludePublic";
         this.cbIncludePublic.Size = new System.Drawing.Size(146, 24);
         this.cbIncludePublic.TabIndex = 3;
         this.cbIncludePublic.Text = "*Include All Public Lists";
         this.cbIncludePublic.CheckedChanged += new System.EventHandler(this.cbIncludePublic_CheckedChanged);
         // 
         // lvLists
         // 
         this.lvLists.Anchor = (System.Windows.Forms.AnchorStyles) (((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right);
         this.lvLists.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.ListID,
            this.ListName,
            this.ListDesc,
            this.ListOwner,
            this.ListCount});
         this.lvLists.FullRowSelect = true;
         this.lvLists.GridLines = true;
         this.lvLists.Location = new System.Drawing.Point(12, 46);
         this.lvLists.Name = "lvLists";
         this.lvLists.Size = new System.Drawing.Size(648, 316);
         this.lvLists.TabIndex = 4;
         this.lvLists.View = System.Windows.Forms.View.Details;
         // 
         // ListID
         // 
         this.ListID.Text = "ID";
         this.ListID.Width = 0;
         // 
         // ListName
         // 
         this.ListName.Text = "List Name";
         this.ListName.Width = 125;
         // 
         // ListDesc
         // 
         this.ListDesc.Text = "List Description";
         this.ListDesc.Width = 314;
         // 
         // ListOwner
         // 
         this.ListOwner.Text = "Owner";
         this.ListOwner.Width = 83;
         // 
         // ListCount
         // 
         this.ListCount.Text = "Count";
         this.ListCount.Width = 52;
         // 
         // dfCriteriaSL
         // 
         this.dfCriteriaSL.Location = new System.Drawing.Point(14, 13);
         this.dfCriteriaSL.Name = "dfCriteriaSL";
         this.dfCriteriaSL.Size = new System.Drawing.Size(184, 20);
         this.dfCriteriaSL.TabIndex = 0;
         this.dfCriteriaSL.Text = "";
         // 
         // pbLookupSL
         // 
         this.pbLookupSL.FlatStyle = System.Windows.Forms.FlatStyle.System;
         this.pbLookupSL.Location = new System.Drawing.Point(210, 12);
         this.pbLookupSL.Name = "pbLookupSL";
         this.pbLookupSL.Size = new System.Drawing.Size(76, 23);
         this.pbLookupSL.TabIndex = 1;
         this.pbLookupSL.Text = "Lookup";
         this.pbLookupSL.Click += new System.EventHandler(this.pbLookupSL_Click);
         // 
         // FormSelectDBMainEnt
         // 
         this.AcceptButton = this.pbOk;
         this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
         this.CancelButton = this.pbClose;
         this.ClientSize = new System.Drawing.Size(704, 458);
         this.Controls.Add(this.tabControl);
         this.Controls.Add(this.pbOk);
         this.Controls.Add(this.pbClose);
         this.Controls.Add(this.dfF);
         this.Controls.Add(this.dfL);
         this.Controls.Add(this.labFull);
         this.Controls.Add(this.labH);
         this.Controls.Add(this.labF);
         this.Controls.Add(this.labM);
         this.Controls.Add(this.dfH);
         this.Controls.Add(this.dfM);
         this.Controls.Add(this.labL);
         this.Controls.Add(this.dfFull);
         this.MinimizeBox = false;
         this.Name = "FormSelectDBMainEnt";
         this.ShowInTaskbar = false;
         this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
         this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
         this.Text = "Lookup and Select Desired Records";
         this.Closed += new System.EventHandler(this.FormSelectDBMainEnt_Closed);
         this.Activated += new System.EventHandler(this.FormSelectDBMainEnt_Activated);
         this.tabControl.ResumeLayout(false);
         this.ImportByName.ResumeLayout(false);
         this.ImportSavedList.ResumeLayout(false);
         this.ResumeLayout(false);

		}

		/// <summary>
		/// Runs the name-tab search and fills lvResults with one row per matching person, sorted by
		/// last name and then first name.
		/// </summary>
		private void pbLookup_Click(object sender, System.EventArgs e)
		{
         SqlConnection sqlConn = null;
         SqlDataReader sdrQuery = null;

         try
         {
            this.Cursor = Cursors.WaitCursor;
            // If WSParse.Open fails, the method returns here and the finally block still restores
            // the cursor.
            if(false == WSParse.Open())
            {
               return;
            }

            sqlConn = new SqlConnection();
            sqlConn.ConnectionString = SqlData.WSParseLoginInfo.ToString();
            if(sqlConn.ConnectionString.Length <= 0)
            {
               return;
            }
            sqlConn.Open();

            StringBuilder strbQueryText = new StringBuilder(1024);
            // Column 0 is the ID and the other 14 columns follow the list view headers.
            // HOMEPRIMARY = 1 picks the home address columns, and any other value, including NULL,
            // picks the company ones.
            strbQueryText.AppendFormat("SELECT ID,dbo.ssFullName(HONORIFIC,FIRSTNAME,MIDDLE,LASTNAME,1,1,1),HONORIFIC,FIRSTNAME,MIDDLE,LASTNAME,COMNAME,STAFF_REP,CATEGORY,STATUS," + 
                                          "'Primary Address 1' = case HOMEPRIMARY when 1 then ADDRESS_1 else COMADDRESS_1 END,"   + 
                                          "'Primary Address 2' = case HOMEPRIMARY when 1 then ADDRESS_2 else COMADDRESS_2 END,"   + 
                                          "'Primary City' = case HOMEPRIMARY when 1 then CITY else COMCITY END,"                  + 
                                          "'Primary State' = case HOMEPRIMARY when 1 then STATE else COMSTATE END,"               + 
                                          "'Primary ZIP' = case HOMEPRIMARY when 1 then ZIP else COMZIP END FROM {0}", 
                                           WSTables.TableName(WSTableID.Person));
            StringBuilder strbWhereClause = new StringBuilder(512);
            SqlCommand sqlCommand = new SqlCommand();
            PersonsFullName pfn = new PersonsFullName(null);
            // Cleared on every lookup so the hidden fields never show a parse from an earlier
            // search.
            this.dfH.Clear(); this.dfF.Clear(); this.dfM.Clear(); this.dfL.Clear(); this.dfFull.Clear();
            if(dfCriteria.Text != string.Empty)
            {
               // Which WHERE form is used depends on the parts ParseFullName sets. Both last and
               // first name give a prefix match on both columns. Only one of them gives a match on
               // that column alone. Neither gives no name filter. The "+ '%'" makes each value a
               // prefix, so "Sm" matches any last name starting with Sm.
               pfn.ParseFullName(dfCriteria.Text);
               if(pfn.Last != null && pfn.First != null)
               {
                  strbWhereClause.Append(" WHERE (LASTNAME LIKE @Last + '%' AND FIRSTNAME LIKE @First + '%')");
                  sqlCommand.Parameters.AddWithValue("@Last", pfn.Last);
                  sqlCommand.Parameters.AddWithValue("@First", pfn.First);
               }
               else if(pfn.Last != null)
               {
                  strbWhereClause.Append(" WHERE LASTNAME LIKE @Last + '%'");
                  sqlCommand.Parameters.AddWithValue("@Last", pfn.Last);
               }
               else if(pfn.First != null)
               {
                  strbWhereClause.Append(" WHERE FIRSTNAME LIKE @First + '%'");
                  sqlCommand.Parameters.AddWithValue("@First", pfn.First);
               }

               this.dfH.Text = pfn.Honorific; this.dfF.Text = pfn.First; this.dfM.Text = pfn.Middle; this.dfL.Text = pfn.Last; this.dfFull.Text = pfn.FullName;
            }

            // Each active filter opens the clause with WHERE if it is still empty and adds AND
            // otherwise. With no name criteria but a staff rep and status chosen, the result is "
            // WHERE STAFF_REP = @StaffRep AND STATUS = @Status".
            if(cmbUsers.Text != WSLabels.AnyStaffRep)
            {
               if(strbWhereClause.Length > 0)
               {
                  strbWhereClause.AppendFormat(" AND");
               }
               else
               {
                  strbWhereClause.AppendFormat(" WHERE");
               }
               strbWhereClause.Append(" STAFF_REP = @StaffRep");
               sqlCommand.Parameters.AddWithValue("@StaffRep", cmbUsers.Text);
            }

            if(cmbStatus.Text != WSLabels.AnyStatus)
            {
               if(strbWhereClause.Length > 0)
               {
                  strbWhereClause.AppendFormat(" AND");
               }
               else
               {
                  strbWhereClause.AppendFormat(" WHERE");
               }
               strbWhereClause.Append(" STATUS = @Status");
               sqlCommand.Parameters.AddWithValue("@Status", cmbStatus.Text);
            }

            if(cmbCategory.Text != WSLabels.AnyCategory)
            {
               if(strbWhereClause.Length > 0)
               {
                  strbWhereClause.AppendFormat(" AND");
               }
               else
               {
                  strbWhereClause.AppendFormat(" WHERE");
               }
               // The category label is turned back into its numeric constant and written into the
               // SQL text, not passed as a parameter.
               strbWhereClause.AppendFormat(" CATEGORY = {0}", WSCategories.ToConstant(cmbCategory.Text).ToString());
            }

            if(strbWhereClause.Length > 0)
            {
               strbQueryText.Append(strbWhereClause);
            }
            
            strbQueryText.Append(" ORDER BY LASTNAME ASC,FIRSTNAME ASC");
            sqlCommand.CommandText = strbQueryText.ToString();
            sqlCommand.Connection = sqlConn;
            sdrQuery = sqlCommand.ExecuteReader();

            lvResults.Items.Clear();

            lvResults.BeginUpdate();
            while(sdrQuery.Read())
            {
               // The ID becomes the item text. Columns 1 onward become subitems in order. NULL
               // becomes an empty string, CATEGORY is read as an int and shown as its label, and
               // every other column is read with GetString, so it must be character data.
               string strKeyText = SqlData.GetValue(ref sdrQuery, "ID");
               ListViewItem lvi = new ListViewItem(strKeyText);
               for(int i = 1; i < sdrQuery.FieldCount; ++i)
               {
                  if(sdrQuery.IsDBNull(i))
                  {
                     lvi.SubItems.Add(string.Empty); 
                  }
                  else if(sdrQuery.GetName(i) == "CATEGORY")
                  {
                     lvi.SubItems.Add(WSCategories.ToString(sdrQuery.GetInt32(i)));
                  }
                  else
                  {
                     lvi.SubItems.Add(sdrQuery.GetString(i));
                  }
               }

               lvResults.Items.Add(lvi);
            }

            // When the search returns exactly one row it is preselected, so a following OK imports
            // it without another click.
            if(lvResults.Items.Count == 1)
            {
               lvResults.Items[0].Selected = true;
            }

            lvResults.Focus();
            lvResults.EndUpdate();
            return;
         }
         catch(System.Exception ex)
         {
            WSErrLog.ExceptionHandler(ex);
         }
         finally
         {
            // Runs on every path, including the early returns, closing the reader before its
            // connection and resetting the cursor.
            WSSqlFuncs.CloseNamedSqlDataReader(ref sdrQuery);
            WSSqlFuncs.CloseNamedSqlServerConnection(ref sqlConn);
            this.Cursor = Cursors.Default;
         }
		}

      /// <summary>
      /// Fills lvLists with saved lists of person records that the current user may see, plus the
      /// number of entries linked to each list.
      /// </summary>
      private void pbLookupSL_Click(object sender, System.EventArgs e)
      {
         SqlConnection sqlConn = null;
         SqlConnection sqlConn2 = null;
         SqlDataReader sdrQuery = null;

         try
         {
            this.Cursor = Cursors.WaitCursor;
            if(false == WSParse.Open())
            {
               return;
            }
            // Set before any query runs, so a failed query still counts as populated and the tab
            // does not retry by itself.
            this.bSavedListTabPopulated = true;

            sqlConn = new SqlConnection();
            sqlConn.ConnectionString = SqlData.WSParseLoginInfo.ToString();
            if(sqlConn.ConnectionString.Length <= 0)
            {
               return;
            }
            sqlConn.Open();

            // A second connection is needed because sqlConn keeps the reader open for the whole
            // loop. A SqlConnection without multiple active result sets cannot run the per-row
            // count command while that reader is open.
            sqlConn2 = new SqlConnection();
            sqlConn2.ConnectionString = SqlData.WSParseLoginInfo.ToString();
            if(sqlConn2.ConnectionString.Length <= 0)
            {
               return;
            }
            sqlConn2.Open();

            StringBuilder strbQueryText = new StringBuilder(1024);
            // The WHERE is already present, so every clause appended below begins with AND.
            strbQueryText.AppendFormat("SELECT LISTID,LISTNAME,LISTDESC,LISTCREATEDBY FROM SAVEDLISTMASTER WHERE LISTENTTYPE = '$PER$'");
            StringBuilder  strbWhereClause2 = new StringBuilder(512);
            SqlCommand sqlCommand = new SqlCommand();
            // Unless SYSADM has Include All checked, lists are limited to the caller's own. Adding
            // public lists gives " AND (LISTCREATEDBY = @UserName OR LISTPRIVATE = 0)". The
            // parentheses keep the OR from escaping the other conditions.
            if(SqlData.WSParseLoginInfo.UserName != "SYSADM" || !this.cbIncludeAll.Checked)
            {
               strbWhereClause2.Append(" AND (LISTCREATEDBY = @UserName");
               sqlCommand.Parameters.AddWithValue("@UserName", SqlData.WSParseLoginInfo.UserName ?? string.Empty);
               if(this.cbIncludePublic.Checked)
               {
                  strbWhereClause2.AppendFormat(" OR LISTPRIVATE = 0");
               }
               strbWhereClause2.AppendFormat(")");
            }
            
            if(dfCriteriaSL.Text != string.Empty)
            {
               strbWhereClause2.Append(" AND LISTNAME LIKE @ListName + '%'");
               sqlCommand.Parameters.AddWithValue("@ListName", dfCriteriaSL.Text);
            }

            if(strbWhereClause2.Length > 0)
            {
               strbQueryText.Append(strbWhereClause2);
            }
            
            strbQueryText.Append(" ORDER BY LISTNAME ASC");
            sqlCommand.CommandText = strbQueryText.ToString();
            sqlCommand.Connection = sqlConn;
            sdrQuery = sqlCommand.ExecuteReader();

            lvLists.Items.Clear();

            lvLists.BeginUpdate();
            while(sdrQuery.Read())
            {
               string strKeyText  = SqlData.GetValue(ref sdrQuery, "LISTID");
               // Rows with no list ID are skipped, because the count query and later import both
               // key on it.
               if(strKeyText == null || strKeyText == string.Empty) 
               {
                  continue;
               }

               ListViewItem lvi = new ListViewItem(strKeyText);
               // Name, description and creator fill subitems 1 to 3. The count added below becomes
               // the fifth column, under the Count header.
               for(int i = 1; i < sdrQuery.FieldCount; ++i)
               {
                  if(sdrQuery.IsDBNull(i))
                  {
                     lvi.SubItems.Add(string.Empty); 
                  }
                  else 
                  {
                     lvi.SubItems.Add(sdrQuery.GetString(i));
                  }
               }

               // Runs one COUNT query per list on the second connection while the outer reader is
               // still open.
               SqlCommand sqlCommand2 = new SqlCommand("SELECT COUNT(*) FROM SAVEDLISTLINKS WHERE LINKLISTID = @ListID", sqlConn2);
               sqlCommand2.Parameters.AddWithValue("@ListID", strKeyText);
               string strLinks = sqlCommand2.ExecuteScalar().ToString();

               if(strLinks == null)
               {
                  lvi.SubItems.Add(string.Empty);
               }
               else 
               {
                  lvi.SubItems.Add(strLinks);
               }

               lvLists.Items.Add(lvi);
            }

            if(lvLists.Items.Count == 1)
            {
               lvLists.Items[0].Selected = true;
            }

            lvLists.Focus();
            lvLists.EndUpdate();
            return;
         }
         catch(System.Exception ex)
         {
            WSErrLog.ExceptionHandler(ex);
         }
         finally
         {
            WSSqlFuncs.CloseNamedSqlDataReader(ref sdrQuery);
            WSSqlFuncs.CloseNamedSqlServerConnection(ref sqlConn);
            WSSqlFuncs.CloseNamedSqlServerConnection(ref sqlConn2);
            this.Cursor = Cursors.Default;
         }
      }

      /// <summary>
      /// Saves the current filter and checkbox choices through RegData so the next instance
      /// restores them, then ends the activation context started in the constructor.
      /// </summary>
      private void FormSelectDBMainEnt_Closed(object sender, System.EventArgs e)
      {  
         RegData.ImportLookupCategory = this.cmbCategory.Text;
         RegData.ImportLookupStaffRep = this.cmbUsers.Text;
         RegData.ImportLookupStatus   = this.cmbStatus.Text;

         RegData.ImportSavedListsAllLists  = this.cbIncludeAll.Checked;
         RegData.ImportSavedListsAllPublic = this.cbIncludePublic.Checked;

         RegData.SaveRegistryData();

         try
         {
            WSProcWrapper.WSDeactivateActCtx(FormSelectDBMainEnt.XPVisualThemesContext, FormSelectDBMainEnt.XPVisualThemesCookie);
         }
         catch(System.Exception ex)
         {
            WSErrLog.ExceptionHandler(ex);
         }
      }

      /// <summary>
      /// Handles the OK button and the Enter key, since this button is the AcceptButton. The button
      /// has no DialogResult of its own, so the form closes only when a check method returns OK.
      /// When nothing is selected, typed criteria run a lookup. An empty box asks whether to list
      /// every record first.
      /// </summary>
      private void pbOk_Click(object sender, System.EventArgs e)
      {
         if(tabControl.SelectedTab == ImportByName)
         {
            if(lvResults.SelectedItems.Count > 0)
            {
               this.DialogResult = CheckProcessNameSelections();
            }
            else if(dfCriteria.TextLength > 0)
            {
               pbLookup.PerformClick();
            }
            else
            {
               if(DialogResult.OK == this.MsgBoxNothingToDoOnEnterKey("Persons"))
               {
                  pbLookup.PerformClick();
               }
            }
         }
         else // Saved List
         {
            if(lvLists.SelectedItems.Count > 0)
            {
               this.DialogResult = CheckProcessSavedListSelection();
            }
            else if(dfCriteriaSL.TextLength > 0)
            {
               pbLookupSL.PerformClick();
            }
            else
            {
               if(DialogResult.OK == this.MsgBoxNothingToDoOnEnterKey("Saved List"))
               {
                  pbLookupSL.PerformClick();
               }
            }
         }
      }

      /// <summary>
      /// Opens the person form for the focused row. The ID text is converted to Int32, so a
      /// non-numeric ID throws here.
      /// </summary>
      private void lvResults_DoubleClick(object sender, System.EventArgs e)
      {
         int iKey = Convert.ToInt32(lvResults.FocusedItem.Text);
         WSParse.OpenPersonsForm(iKey, "Always");
      }

      /// <summary>
      /// Returns None to keep the dialog open and OK to let it close. A single selection is added
      /// without asking. Two or more selections ask for confirmation first, with Cancel as the
      /// default button.
      /// </summary>
      private DialogResult CheckProcessNameSelections()
      {
         try
         {
            if(lvResults.SelectedItems.Count <= 0)
            {
               return DialogResult.None;
            }

            string strMessage;

            if(lvResults.SelectedItems.Count > 1)
            {
               strMessage = "CONFIRM:  " + lvResults.SelectedItems.Count.ToString() + "  Records Selected for Import!\n\nImport these records from WinSearch into the Outlook Contacts folder?\n";

               if(DialogResult.OK != MessageBox.Show(strMessage, "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
               {
                  return DialogResult.None;
               }
            }

            foreach(ListViewItem lvi in lvResults.SelectedItems)
            {
               // The ID is added as the item's text string, not as a number.
               alID.Add(lvi.Text);
            }
            return DialogResult.OK;
         }
         catch(System.Exception ex)
         {
            WSErrLog.ExceptionHandler(ex);
            return DialogResult.None;
         }
      }

      /// <summary>
      /// Expands the one selected saved list into person IDs in alID. Any error is logged and
      /// returns None, so the dialog stays open.
      /// </summary>
      private DialogResult CheckProcessSavedListSelection()
      {  
         SqlConnection sqlConn = null;
         SqlDataReader sdrQuery = null;

         try
         {
            // Zero selections, or more than one, do nothing. The loop below therefore runs at most
            // once.
            if(lvLists.SelectedItems.Count != 1)
            {
               return DialogResult.None;
            }

            if(false == WSParse.Open())
            {
               return DialogResult.None;
            }

            foreach(ListViewItem lvi in lvLists.SelectedItems)
            {
               String strListID = null, strListName = null, strListCount = null;

               // Values are found by header text, not by position, so reordering the columns is
               // harmless while the headers "ID", "List Name" and "Count" keep their text.
               foreach(ColumnHeader ch in lvLists.Columns)
               {
                  if(ch.Text == "ID")
                  {
                     strListID = lvi.SubItems[ch.Index].Text;
                  }
                  else if(ch.Text == "List Name")
                  {
                     strListName = lvi.SubItems[ch.Index].Text;
                  }
                  else if(ch.Text == "Count")
                  {
                     strListCount = lvi.SubItems[ch.Index].Text;
                  }
               }

               if(strListID == null || strListID.Length == 0 || strListName == null || strListName.Length == 0 || 
                  strListCount == null || strListCount.Length == 0)
               {
                  // Thrown into this method's own catch, which logs it and returns None.
                  throw new System.Exception("Invalid Saved List header - 1 or more null values:\r\nlistid: '" + strListID + "', listname: '" + strListName + "', listcount: '" + strListCount + "'");
               }

               // The count is the one shown in the list view from the last lookup, not a fresh
               // query.
               if(strListCount == "0")
               {
                  MessageBox.Show("Selected Saved List '" + strListName + "' is empty!\r\n\r\nPlease select another list, or add records to this one in WinSearch.", 
                                  "WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                  return DialogResult.None;
               }

               String strMessage = "CONFIRM:  " + strListCount + "  Records Selected for Import!\r\n\r\nIn the Saved List: '" + 
                                   strListName + "'\r\n\r\nImport these records from WinSearch into the Outlook Contacts folder?\n";
               if(DialogResult.OK != MessageBox.Show(strMessage, "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Question, MessageBoxDefaultButton.Button2))
               {
                  return DialogResult.None;
               }

               sqlConn = new SqlConnection();
               sqlConn.ConnectionString = SqlData.WSParseLoginInfo.ToString();
               if(sqlConn.ConnectionString.Length <= 0)
               {
                  return DialogResult.None;
               }
               sqlConn.Open();

               SqlCommand sqlCommand = new SqlCommand("SELECT LINKENTID FROM SAVEDLISTLINKS WHERE LINKLISTID = @ListID", sqlConn);
               sqlCommand.Parameters.AddWithValue("@ListID", strListID);
               sdrQuery = sqlCommand.ExecuteReader();
               while(sdrQuery.Read())
               {
                  if(!sdrQuery.IsDBNull(0))
                  {
                     // LINKENTID is read as a decimal and truncated toward negative infinity
                     // before conversion, so 1234.0 is added as the int 1234.
                     alID.Add(System.Convert.ToInt32(System.Decimal.Floor(sdrQuery.GetDecimal(0))));
                  }
               }
            }

            return DialogResult.OK;
         }
         catch(System.Exception ex)
         {
            WSErrLog.ExceptionHandler(ex);
            return DialogResult.None;
         }
         finally
         {
            WSSqlFuncs.CloseNamedSqlDataReader(ref sdrQuery);
            WSSqlFuncs.CloseNamedSqlServerConnection(ref sqlConn);
         }
      }

      /// <summary>
      /// The first time the saved-list tab is shown after startup, it fills itself without a click.
      /// </summary>
      private void tabControl_SelectedIndexChanged(object sender, System.EventArgs e)
      {
         if(tabControl.SelectedTab == ImportSavedList)
         {
            if(this.bStartupComplete && !this.bSavedListTabPopulated)
            {
               this.pbLookupSL_Click(sender, e);
            }
         }
      }

      /// <summary>
      /// Each toggle after startup reruns the saved-list query so the list matches the new filter.
      /// </summary>
      private void cbIncludeAll_CheckedChanged(object sender, System.EventArgs e)
      {
         if(this.bStartupComplete)
         {
            this.pbLookupSL_Click(sender, e);
         }
      }

      private void cbIncludePublic_CheckedChanged(object sender, System.EventArgs e)
      {
         if(this.bStartupComplete)
         {
            this.pbLookupSL_Click(sender, e);
         }
      }

      /// <summary>
      /// Used when OK is pressed with no selection and no criteria. OK here runs the lookup with an
      /// empty name or list criterion, while the name tab's combo filters still apply.
      /// </summary>
      DialogResult MsgBoxNothingToDoOnEnterKey(String rectype)
      {
         return MessageBox.Show("Lookup and display ALL " + rectype + " records?", "WinSearch", MessageBoxButtons.OKCancel, MessageBoxIcon.Information);
      }

      /// <summary>
      /// Only the first activation moves focus to the name criteria box, so coming back to the
      /// dialog later does not pull focus away from where the user left it.
      /// </summary>
      private void FormSelectDBMainEnt_Activated(object sender, System.EventArgs e)
      {
         if(this.Visible && this.bFirstActivateEvent)
         {
            this.dfCriteria.Focus();
            this.bFirstActivateEvent = false;
         }
      }
	}
}
