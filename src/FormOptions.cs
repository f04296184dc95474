/*
 * A modal options dialog loads stored settings from RegData and WSSettings into its controls in
 * the constructor, lets the user edit them, and writes them back only in pbOk_Click. Per-folder
 * defaults are edited on private copies: _tempFolderDataDefaults holds up to 32
 * FolderDataDefaults, and lbMonitoredFolders shows their paths.
 * GetCreateDataDefaultsIndexForFolder matches the two by exact path and may allocate a slot. When
 * WSParse.Open fails, the dialog only lets the primary database name be changed. The activation
 * context entered in the constructor is left again in FormOptions_Closed, so each shown dialog is
 * expected to be closed.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using MSOutlook = Microsoft.Office.Interop.Outlook;
using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// Summary description for FormOptions.
	/// </summary>
	public class FormOptions : System.Windows.Forms.Form
	{
		#region Windows Form Designer generated code

		private System.Windows.Forms.Button pbOk;
		private System.Windows.Forms.Button pbCancel;
		private System.Windows.Forms.Button pbStdDefaults;
		/// <summary>
		/// Public, unlike the other controls, so code outside the class can reach the tab control.
		/// </summary>
		public System.Windows.Forms.TabControl tabControl1;
		private System.Windows.Forms.TabPage tabDisposition;
		private System.Windows.Forms.TabPage tabFolders;
		private System.Windows.Forms.TabPage tabFlags;
		private System.Windows.Forms.Button pbMonitoredFolderProperties;
		private System.Windows.Forms.Button pbMonitoredFolderRemove;
		private System.Windows.Forms.Button pbMonitoredFolderAdd;
		/// <summary>
		/// Holds folder paths only; the matching settings live in _tempFolderDataDefaults and are
		/// found by exact path, never by list position. The list is sorted, so positions shift as
		/// paths are added.
		/// </summary>
		private System.Windows.Forms.ListBox lbMonitoredFolders;
		private System.Windows.Forms.ComboBox cmbDisposeAddExisting;
		private System.Windows.Forms.ComboBox cmbDisposeSkippedNoResume;
		private System.Windows.Forms.ComboBox cmbDisposeSkippedDup;
		private System.Windows.Forms.ComboBox cmbDisposeProcessed;
		private System.Windows.Forms.Label label5;
		private System.Windows.Forms.Label label1;
		private System.Windows.Forms.Label label2;
		private System.Windows.Forms.Label label3;
		private System.Windows.Forms.ComboBox cmbAfterProcessing;
		private System.Windows.Forms.Label labFlagAfterProcessing;
		private System.Windows.Forms.ComboBox cmbFlagMultiple;
		private System.Windows.Forms.Label labFlagMultiple;
		private System.Windows.Forms.Label labFlagMultipleFootnote;
		private System.Windows.Forms.ComboBox cmbFlagApplicants;
		private System.Windows.Forms.Label labFlagApplicants;
		private System.Windows.Forms.ComboBox cmbFlagContacts;
		private System.Windows.Forms.Label labFlagContacts;
		private System.Windows.Forms.CheckBox cbFlagEmailFoundInDB;
		private System.Windows.Forms.Label label4;
		private System.Windows.Forms.Label label6;
		private System.Windows.Forms.Label label7;
		private System.Windows.Forms.Label label8;
		private System.Windows.Forms.Label label10;
		private System.Windows.Forms.Label label11;
		private System.Windows.Forms.TabPage tabMisc;
		private System.Windows.Forms.Label label12;
		private System.Windows.Forms.ComboBox cmbDisplayPersonsForm;
		private System.Windows.Forms.Label label13;
		private System.Windows.Forms.ComboBox cmbDupActionAuto;
		private System.Windows.Forms.ComboBox cmbDupActionManual;
		private System.Windows.Forms.Label label14;
		private System.Windows.Forms.GroupBox groupBox1;
		private System.Windows.Forms.GroupBox groupBox2;
		private System.Windows.Forms.ComboBox cmbDisposeSkippedProblem;
		private System.Windows.Forms.Label label15;
		private System.Windows.Forms.Label labApptActCode;
		private System.Windows.Forms.ComboBox cmbApptActCode;
		private System.Windows.Forms.CheckBox cbAutoProcessFolder;
		private System.Windows.Forms.Label labConflictAppts;
		private System.Windows.Forms.Label labConflictsContacts;
		private System.Windows.Forms.ComboBox cmbConflictsAppts;
		private System.Windows.Forms.ComboBox cmbConflictsContacts;
		private System.Windows.Forms.ComboBox cmbSyncOptionsAppts;
		private System.Windows.Forms.Label labSyncActionContacts;
		private System.Windows.Forms.Label labSyncActionAppts;
		private System.Windows.Forms.GroupBox groupBoxSync;
		private System.Windows.Forms.ComboBox cmbSyncOptionsContacts;
		private System.Windows.Forms.GroupBox groupBox3;
		private System.Windows.Forms.Label labActionSummary;
		private System.Windows.Forms.Label labConflictsSummary;
		/// <summary>
		/// The designer makes this box disabled and invisible, so its value is loaded from and
		/// saved back to RegData unchanged by the user.
		/// </summary>
		private System.Windows.Forms.CheckBox cbSyncOnlyLinkedContacts;
		private System.Windows.Forms.CheckBox cbOnStartUpAskForLogin;
		private System.Windows.Forms.CheckBox cbOnLoginRunWSMain;
		private System.Windows.Forms.GroupBox gbStartUpOptions;
		private System.Windows.Forms.TabPage tabSyncSetup;
		private System.Windows.Forms.TabPage tabSyncOptions;
		private System.Windows.Forms.RadioButton rbPNumMapOutlook;
		private System.Windows.Forms.RadioButton rbPNumMapGoodlink;
		private System.Windows.Forms.RadioButton rdPNumMapActiveSync;
		private System.Windows.Forms.RadioButton rbPNumMapBlackBerry;
		private System.Windows.Forms.Label labPNumPriorityFooter;
		private System.Windows.Forms.Label labPrimaryDataBase;
		private System.Windows.Forms.TextBox tbPrimaryDataBase;
		private System.Windows.Forms.Label labPNumPriorityHeader1;
		private System.Windows.Forms.Label labPNumPriorityHeader2;
		private System.Windows.Forms.RadioButton rdPNumMapPalmOS;
		private System.Windows.Forms.RadioButton rdPNumMapWindowsMobile;
		private System.Windows.Forms.RadioButton rdPNumMapOtherIndexes;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		/// <summary>
		/// Standard designer dispose: the container's components are released only on an explicit
		/// dispose, and the base form always runs.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if( components != null )
					components.Dispose();
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Builds six tab pages in the order Folders, Misc, Disposition, Flags, SyncSetup,
		/// SyncOptions, which the 0–5 tab indices elsewhere follow. OK carries DialogResult.OK, so
		/// the form closes after pbOk_Click unless that handler resets DialogResult. Cancel has no
		/// handler and so saves nothing. KeyPreview lets FormOptions_KeyDown see keys from any
		/// focused control.
		/// </summary>
		private void InitializeComponent()
		{
			this.pbOk = new System.Windows.Forms.Button();
			this.pbCancel = new System.Windows.Forms.Button();
			this.pbStdDefaults = new System.Windows.Forms.Button();
			this.tabControl1 = new System.Windows.Forms.TabControl();
			this.tabFolders = new System.Windows.Forms.TabPage();
			this.tbPrimaryDataBase = new System.Windows.Forms.TextBox();
			this.labPrimaryDataBase = new System.Windows.Forms.Label();
			this.label11 = new System.Windows.Forms.Label();
			this.label10 = new System.Windows.Forms.Label();
			this.label8 = new System.Windows.Forms.Label();
			this.label4 = new System.Windows.Forms.Label();
			this.pbMonitoredFolderProperties = new System.Windows.Forms.Button();
			this.pbMonitoredFolderRemove = new System.Windows.Forms.Button();
			this.cbAutoProcessFolder = new System.Windows.Forms.CheckBox();
			this.pbMonitoredFolderAdd = new System.Windows.Forms.Button();
			this.lbMonitoredFolders = new System.Windows.Forms.ListBox();
			this.tabMisc = new System.Windows.Forms.TabPage();
			this.cbOnLoginRunWSMain = new System.Windows.Forms.CheckBox();
			this.cbOnStartUpAskForLogin = new System.Windows.Forms.CheckBox();
			this.cmbDupActionManual = new System.Windows.Forms.ComboBox();
			this.cmbDupActionAuto = new System.Windows.Forms.ComboBox();
			this.label13 = new System.Windows.Forms.Label();
			this.cmbDisplayPersonsForm = new System.Windows.Forms.ComboBox();
			this.label14 = new System.Windows.Forms.Label();
			this.label12 = new System.Windows.Forms.Label();
			this.groupBox1 = new System.Windows.Forms.GroupBox();
			this.groupBox2 = new System.Windows.Forms.GroupBox();
			this.gbStartUpOptions = new System.Windows.Forms.GroupBox();
			this.tabDisposition = new System.Windows.Forms.TabPage();
			this.label15 = new System.Windows.Forms.Label();
			this.cmbDisposeSkippedProblem = new System.Windows.Forms.ComboBox();
			this.label6 = new System.Windows.Forms.Label();
			this.cmbDisposeAddExisting = new System.Windows.Forms.ComboBox();
			this.cmbDisposeSkippedNoResume = new System.Windows.Forms.ComboBox();
			this.cmbDisposeSkippedDup = new System.Windows.Forms.ComboBox();
			this.cmbDisposeProcessed = new System.Windows.Forms.ComboBox();
			this.label5 = new System.Windows.Forms.Label();
			this.label1 = new System.Windows.Forms.Label();
			this.label2 = new System.Windows.Forms.Label();
			this.label3 = new System.Windows.Forms.Label();
			this.tabFlags = new System.Windows.Forms.TabPage();
			this.label7 = new System.Windows.Forms.Label();
			this.cmbAfterProcessing = new System.Windows.Forms.ComboBox();
			this.labFlagAfterProcessing = new System.Windows.Forms.Label();
			this.cmbFlagMultiple = new System.Windows.Forms.ComboBox();
			this.labFlagMultiple = new System.Windows.Forms.Label();
			this.labFlagMultipleFootnote = new System.Windows.Forms.Label();
			this.cmbFlagApplicants = new System.Windows.Forms.ComboBox();
			this.labFlagApplicants = new System.Windows.Forms.Label();
			this.cmbFlagContacts = new System.Windows.Forms.ComboBox();
			this.labFlagContacts = new System.Windows.Forms.Label();
			this.cbFlagEmailFoundInDB = new System.Windows.Forms.CheckBox();
			this.tabSyncSetup = new System.Windows.Forms.TabPage();
			this.cmbApptActCode = new System.Windows.Forms.ComboBox();
			this.labApptActCode = new System.Windows.Forms.Label();
			this.groupBoxSync = new System.Windows.Forms.GroupBox();
			this.cbSyncOnlyLinkedContacts = new System.Windows.Forms.CheckBox();
			this.labConflictsSummary = new System.Windows.Forms.Label();
			this.labActionSummary = new System.Windows.Forms.Label();
			this.cmbConflictsContacts = new System.Windows.Forms.ComboBox();
			this.cmbConflictsAppts = new System.Windows.Forms.ComboBox();
			this.labConflictsContacts = new System.Windows.Forms.Label();
			this.labConflictAppts = new System.Windows.Forms.Label();
			this.cmbSyncOptionsContacts = new System.Windows.Forms.ComboBox();
			this.cmbSyncOptionsAppts = new System.Windows.Forms.ComboBox();
			this.labSyncActionContacts = new System.Windows.Forms.Label();
			this.labSyncActionAppts = new System.Windows.Forms.Label();
			this.groupBox3 = new System.Windows.Forms.GroupBox();
			this.tabSyncOptions = new System.Windows.Forms.TabPage();
			this.rdPNumMapOtherIndexes = new System.Windows.Forms.RadioButton();
			this.rdPNumMapWindowsMobile = new System.Windows.Forms.RadioButton();
			this.rdPNumMapPalmOS = new System.Windows.Forms.RadioButton();
			this.labPNumPriorityHeader2 = new System.Windows.Forms.Label();
			this.labPNumPriorityFooter = new System.Windows.Forms.Label();
			this.labPNumPriorityHeader1 = new System.Windows.Forms.Label();
			this.rbPNumMapBlackBerry = new System.Windows.Forms.RadioButton();
			this.rdPNumMapActiveSync = new System.Windows.Forms.RadioButton();
			this.rbPNumMapGoodlink = new System.Windows.Forms.RadioButton();
			this.rbPNumMapOutlook = new System.Windows.Forms.RadioButton();
			this.tabControl1.SuspendLayout();
			this.tabFolders.SuspendLayout();
			this.tabMisc.SuspendLayout();
			this.tabDisposition.SuspendLayout();
			this.tabFlags.SuspendLayout();
			this.tabSyncSetup.SuspendLayout();
			this.groupBoxSync.SuspendLayout();
			this.tabSyncOptions.SuspendLayout();
			this.SuspendLayout();
			// 
			// pbOk
			// 
			this.pbOk.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pbOk.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.pbOk.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbOk.Location = new System.Drawing.Point(316, 344);
			this.pbOk.Name = "pbOk";
			this.pbOk.Size = new System.Drawing.Size(75, 24);
			this.pbOk.TabIndex = 1;
			this.pbOk.Text = "&OK";
			this.pbOk.Click += new System.EventHandler(this.pbOk_Click);
			// 
			// pbCancel
			// 
			this.pbCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.pbCancel.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbCancel.Location = new System.Drawing.Point(408, 344);
			this.pbCancel.Name = "pbCancel";
			this.pbCancel.Size = new System.Drawing.Size(75, 24);
			this.pbCancel.TabIndex = 2;
			this.pbCancel.Text = "&Cancel";
			// 
			// pbStdDefaults
			// 
			this.pbStdDefaults.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbStdDefaults.Location = new System.Drawing.Point(300, 92);
			this.pbStdDefaults.Name = "pbStdDefaults";
			this.pbStdDefaults.Size = new System.Drawing.Size(144, 20);
			this.pbStdDefaults.TabIndex = 4;
			this.pbStdDefaults.Text = "Inbox && Contact Defaults";
			this.pbStdDefaults.Click += new System.EventHandler(this.pbStdDefaults_Click);
			// 
			// tabControl1
			// 
			this.tabControl1.Controls.AddRange(new System.Windows.Forms.Control[] {
																					  this.tabFolders,
																					  this.tabMisc,
																					  this.tabDisposition,
																					  this.tabFlags,
																					  this.tabSyncSetup,
																					  this.tabSyncOptions});
			this.tabControl1.Location = new System.Drawing.Point(16, 16);
			this.tabControl1.Name = "tabControl1";
			this.tabControl1.SelectedIndex = 0;
			this.tabControl1.Size = new System.Drawing.Size(468, 310);
			this.tabControl1.TabIndex = 2;
			// 
			// tabFolders
			// 
			this.tabFolders.Controls.AddRange(new System.Windows.Forms.Control[] {
																					 this.tbPrimaryDataBase,
																					 this.labPrimaryDataBase,
																					 this.label11,
																					 this.label10,
																					 this.label8,
																					 this.label4,
																					 this.pbMonitoredFolderProperties,
																					 this.pbMonitoredFolderRemove,
																					 this.cbAutoProcessFolder,
																					 this.pbMonitoredFolderAdd,
																					 this.lbMonitoredFolders,
																					 this.pbStdDefaults});
			this.tabFolders.Location = new System.Drawing.Point(4, 22);
			this.tabFolders.Name = "tabFolders";
			this.tabFolders.Size = new System.Drawing.Size(460, 284);
			this.tabFolders.TabIndex = 1;
			this.tabFolders.Text = "Processing Options";
			// 
			// tbPrimaryDataBase
			// 
			this.tbPrimaryDataBase.CharacterCasing = System.Windows.Forms.CharacterCasing.Upper;
			this.tbPrimaryDataBase.Location = new System.Drawing.Point(328, 20);
			this.tbPrimaryDataBase.Name = "tbPrimaryDataBase";
			this.tbPrimaryDataBase.Size = new System.Drawing.Size(112, 20);
			this.tbPrimaryDataBase.TabIndex = 1;
			this.tbPrimaryDataBase.Text = "";
			this.tbPrimaryDataBase.TextChanged += new System.EventHandler(this.tbPrimaryDataBase_TextChanged);
			// 
			// labPrimaryDataBase
			// 
			this.labPrimaryDataBase.Location = new System.Drawing.Point(8, 22);
			this.labPrimaryDataBase.Name = "labPrimaryDataBase";
			this.labPrimaryDataBase.Size = new System.Drawing.Size(316, 16);
			this.labPrimaryDataBase.TabIndex = 0;
			this.labPrimaryDataBase.Text = "Primary Database for Processing and Data Synchronization:";
			this.labPrimaryDataBase.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// label11
			// 
			this.label11.Location = new System.Drawing.Point(296, 204);
			this.label11.Name = "label11";
			this.label11.Size = new System.Drawing.Size(100, 16);
			this.label11.TabIndex = 8;
			this.label11.Text = "Color Coding:";
			// 
			// label10
			// 
			this.label10.ForeColor = System.Drawing.Color.DarkRed;
			this.label10.Location = new System.Drawing.Point(312, 236);
			this.label10.Name = "label10";
			this.label10.Size = new System.Drawing.Size(156, 16);
			this.label10.TabIndex = 10;
			this.label10.Text = "2)  Folder cannot be found.";
			// 
			// label8
			// 
			this.label8.ForeColor = System.Drawing.Color.Blue;
			this.label8.Location = new System.Drawing.Point(312, 220);
			this.label8.Name = "label8";
			this.label8.Size = new System.Drawing.Size(152, 16);
			this.label8.TabIndex = 9;
			this.label8.Text = "1)  Auto processing enabled.";
			// 
			// label4
			// 
			this.label4.Location = new System.Drawing.Point(16, 52);
			this.label4.Name = "label4";
			this.label4.Size = new System.Drawing.Size(428, 28);
			this.label4.TabIndex = 2;
			this.label4.Text = "Choose settings for new WS persons records, or for specific folder. Set which fo" +
				"lders process automatically (use Outlook rules to move emails to these folders)." +
				"";
			// 
			// pbMonitoredFolderProperties
			// 
			this.pbMonitoredFolderProperties.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbMonitoredFolderProperties.Location = new System.Drawing.Point(300, 176);
			this.pbMonitoredFolderProperties.Name = "pbMonitoredFolderProperties";
			this.pbMonitoredFolderProperties.Size = new System.Drawing.Size(144, 20);
			this.pbMonitoredFolderProperties.TabIndex = 7;
			this.pbMonitoredFolderProperties.Text = "Folder Options";
			this.pbMonitoredFolderProperties.Click += new System.EventHandler(this.pbMonitoredFolderProperties_Click);
			// 
			// pbMonitoredFolderRemove
			// 
			this.pbMonitoredFolderRemove.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbMonitoredFolderRemove.Location = new System.Drawing.Point(300, 148);
			this.pbMonitoredFolderRemove.Name = "pbMonitoredFolderRemove";
			this.pbMonitoredFolderRemove.Size = new System.Drawing.Size(144, 20);
			this.pbMonitoredFolderRemove.TabIndex = 6;
			this.pbMonitoredFolderRemove.Text = "Remove From List";
			this.pbMonitoredFolderRemove.Click += new System.EventHandler(this.pbMonitoredFolderRemove_Click);
			// 
			// cbAutoProcessFolder
			// 
			this.cbAutoProcessFolder.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbAutoProcessFolder.Location = new System.Drawing.Point(28, 260);
			this.cbAutoProcessFolder.Name = "cbAutoProcessFolder";
			this.cbAutoProcessFolder.Size = new System.Drawing.Size(436, 16);
			this.cbAutoProcessFolder.TabIndex = 11;
			this.cbAutoProcessFolder.Text = "Automatically process attachments (to emails) placed in this folder as Resumes";
			this.cbAutoProcessFolder.CheckedChanged += new System.EventHandler(this.cbAutoProcessFolder_CheckedChanged);
			// 
			// pbMonitoredFolderAdd
			// 
			this.pbMonitoredFolderAdd.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbMonitoredFolderAdd.Location = new System.Drawing.Point(300, 120);
			this.pbMonitoredFolderAdd.Name = "pbMonitoredFolderAdd";
			this.pbMonitoredFolderAdd.Size = new System.Drawing.Size(144, 20);
			this.pbMonitoredFolderAdd.TabIndex = 5;
			this.pbMonitoredFolderAdd.Text = "Select/Add Folder";
			this.pbMonitoredFolderAdd.Click += new System.EventHandler(this.pbMonitoredFolderAdd_Click);
			// 
			// lbMonitoredFolders
			// 
			this.lbMonitoredFolders.DrawMode = System.Windows.Forms.DrawMode.OwnerDrawFixed;
			this.lbMonitoredFolders.Location = new System.Drawing.Point(20, 92);
			this.lbMonitoredFolders.Name = "lbMonitoredFolders";
			this.lbMonitoredFolders.Size = new System.Drawing.Size(264, 160);
			this.lbMonitoredFolders.Sorted = true;
			this.lbMonitoredFolders.TabIndex = 3;
			this.lbMonitoredFolders.DrawItem += new System.Windows.Forms.DrawItemEventHandler(this.lbMonitoredFolders_DrawItem);
			this.lbMonitoredFolders.SelectedIndexChanged += new System.EventHandler(this.lbMonitoredFolders_SelectedIndexChanged);
			// 
			// tabMisc
			// 
			this.tabMisc.Controls.AddRange(new System.Windows.Forms.Control[] {
																				  this.cbOnLoginRunWSMain,
																				  this.cbOnStartUpAskForLogin,
																				  this.cmbDupActionManual,
																				  this.cmbDupActionAuto,
																				  this.label13,
																				  this.cmbDisplayPersonsForm,
																				  this.label14,
																				  this.label12,
																				  this.groupBox1,
																				  this.groupBox2,
																				  this.gbStartUpOptions});
			this.tabMisc.Location = new System.Drawing.Point(4, 22);
			this.tabMisc.Name = "tabMisc";
			this.tabMisc.Size = new System.Drawing.Size(460, 284);
			this.tabMisc.TabIndex = 3;
			this.tabMisc.Text = "Miscellaneous";
			// 
			// cbOnLoginRunWSMain
			// 
			this.cbOnLoginRunWSMain.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbOnLoginRunWSMain.Location = new System.Drawing.Point(60, 236);
			this.cbOnLoginRunWSMain.Name = "cbOnLoginRunWSMain";
			this.cbOnLoginRunWSMain.Size = new System.Drawing.Size(348, 24);
			this.cbOnLoginRunWSMain.TabIndex = 9;
			this.cbOnLoginRunWSMain.Text = "Always run WinSearch if I login to a database when Outlook starts.";
			// 
			// cbOnStartUpAskForLogin
			// 
			this.cbOnStartUpAskForLogin.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbOnStartUpAskForLogin.Location = new System.Drawing.Point(60, 212);
			this.cbOnStartUpAskForLogin.Name = "cbOnStartUpAskForLogin";
			this.cbOnStartUpAskForLogin.Size = new System.Drawing.Size(352, 24);
			this.cbOnStartUpAskForLogin.TabIndex = 8;
			this.cbOnStartUpAskForLogin.Text = "Don\'t ask me if I want to login to a database when Outlook starts.";
			// 
			// cmbDupActionManual
			// 
			this.cmbDupActionManual.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDupActionManual.Location = new System.Drawing.Point(352, 68);
			this.cmbDupActionManual.Name = "cmbDupActionManual";
			this.cmbDupActionManual.Size = new System.Drawing.Size(92, 21);
			this.cmbDupActionManual.TabIndex = 4;
			// 
			// cmbDupActionAuto
			// 
			this.cmbDupActionAuto.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDupActionAuto.Location = new System.Drawing.Point(352, 144);
			this.cmbDupActionAuto.Name = "cmbDupActionAuto";
			this.cmbDupActionAuto.Size = new System.Drawing.Size(92, 21);
			this.cmbDupActionAuto.TabIndex = 7;
			// 
			// label13
			// 
			this.label13.Location = new System.Drawing.Point(32, 148);
			this.label13.Name = "label13";
			this.label13.Size = new System.Drawing.Size(320, 12);
			this.label13.TabIndex = 6;
			this.label13.Text = "Create Person\'s record when possible duplicates are found:";
			this.label13.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbDisplayPersonsForm
			// 
			this.cmbDisplayPersonsForm.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDisplayPersonsForm.Location = new System.Drawing.Point(352, 32);
			this.cmbDisplayPersonsForm.Name = "cmbDisplayPersonsForm";
			this.cmbDisplayPersonsForm.Size = new System.Drawing.Size(92, 21);
			this.cmbDisplayPersonsForm.TabIndex = 2;
			// 
			// label14
			// 
			this.label14.Location = new System.Drawing.Point(32, 72);
			this.label14.Name = "label14";
			this.label14.Size = new System.Drawing.Size(320, 12);
			this.label14.TabIndex = 3;
			this.label14.Text = "Create Person\'s record when possible duplicates are found:";
			this.label14.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label12
			// 
			this.label12.Location = new System.Drawing.Point(32, 36);
			this.label12.Name = "label12";
			this.label12.Size = new System.Drawing.Size(320, 12);
			this.label12.TabIndex = 1;
			this.label12.Text = "Open Person\'s Form after creating a person\'s record:";
			this.label12.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// groupBox1
			// 
			this.groupBox1.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox1.Location = new System.Drawing.Point(12, 8);
			this.groupBox1.Name = "groupBox1";
			this.groupBox1.Size = new System.Drawing.Size(440, 104);
			this.groupBox1.TabIndex = 0;
			this.groupBox1.TabStop = false;
			this.groupBox1.Text = "Options when processing a single email message";
			// 
			// groupBox2
			// 
			this.groupBox2.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox2.Location = new System.Drawing.Point(12, 116);
			this.groupBox2.Name = "groupBox2";
			this.groupBox2.Size = new System.Drawing.Size(440, 72);
			this.groupBox2.TabIndex = 5;
			this.groupBox2.TabStop = false;
			this.groupBox2.Text = "Options when processing multiple emails && automatically from monitored folders";
			// 
			// gbStartUpOptions
			// 
			this.gbStartUpOptions.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.gbStartUpOptions.Location = new System.Drawing.Point(12, 192);
			this.gbStartUpOptions.Name = "gbStartUpOptions";
			this.gbStartUpOptions.Size = new System.Drawing.Size(440, 80);
			this.gbStartUpOptions.TabIndex = 10;
			this.gbStartUpOptions.TabStop = false;
			this.gbStartUpOptions.Text = "Start Up Options";
			// 
			// tabDisposition
			// 
			this.tabDisposition.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.label15,
																						 this.cmbDisposeSkippedProblem,
																						 this.label6,
																						 this.cmbDisposeAddExisting,
																						 this.cmbDisposeSkippedNoResume,
																						 this.cmbDisposeSkippedDup,
																						 this.cmbDisposeProcessed,
																						 this.label5,
																						 this.label1,
																						 this.label2,
																						 this.label3});
			this.tabDisposition.Location = new System.Drawing.Point(4, 22);
			this.tabDisposition.Name = "tabDisposition";
			this.tabDisposition.Size = new System.Drawing.Size(460, 284);
			this.tabDisposition.TabIndex = 0;
			this.tabDisposition.Text = "Email Handling";
			// 
			// label15
			// 
			this.label15.Location = new System.Drawing.Point(8, 186);
			this.label15.Name = "label15";
			this.label15.Size = new System.Drawing.Size(212, 21);
			this.label15.TabIndex = 7;
			this.label15.Text = "Skipped, problem email/attachments:";
			this.label15.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbDisposeSkippedProblem
			// 
			this.cmbDisposeSkippedProblem.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDisposeSkippedProblem.Location = new System.Drawing.Point(220, 186);
			this.cmbDisposeSkippedProblem.Name = "cmbDisposeSkippedProblem";
			this.cmbDisposeSkippedProblem.Size = new System.Drawing.Size(220, 21);
			this.cmbDisposeSkippedProblem.TabIndex = 8;
			// 
			// label6
			// 
			this.label6.Location = new System.Drawing.Point(18, 24);
			this.label6.Name = "label6";
			this.label6.Size = new System.Drawing.Size(420, 38);
			this.label6.TabIndex = 0;
			this.label6.Text = "Use these options to specify how email messages are handled after they are process" +
				"ed by WinSearch.  These settings apply to both automatic and manually processed" +
				" emails.";
			// 
			// cmbDisposeAddExisting
			// 
			this.cmbDisposeAddExisting.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDisposeAddExisting.Location = new System.Drawing.Point(220, 222);
			this.cmbDisposeAddExisting.Name = "cmbDisposeAddExisting";
			this.cmbDisposeAddExisting.Size = new System.Drawing.Size(220, 21);
			this.cmbDisposeAddExisting.TabIndex = 10;
			// 
			// cmbDisposeSkippedNoResume
			// 
			this.cmbDisposeSkippedNoResume.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDisposeSkippedNoResume.Location = new System.Drawing.Point(220, 150);
			this.cmbDisposeSkippedNoResume.Name = "cmbDisposeSkippedNoResume";
			this.cmbDisposeSkippedNoResume.Size = new System.Drawing.Size(220, 21);
			this.cmbDisposeSkippedNoResume.TabIndex = 6;
			// 
			// cmbDisposeSkippedDup
			// 
			this.cmbDisposeSkippedDup.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDisposeSkippedDup.Location = new System.Drawing.Point(220, 114);
			this.cmbDisposeSkippedDup.Name = "cmbDisposeSkippedDup";
			this.cmbDisposeSkippedDup.Size = new System.Drawing.Size(220, 21);
			this.cmbDisposeSkippedDup.TabIndex = 4;
			// 
			// cmbDisposeProcessed
			// 
			this.cmbDisposeProcessed.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbDisposeProcessed.Location = new System.Drawing.Point(220, 78);
			this.cmbDisposeProcessed.Name = "cmbDisposeProcessed";
			this.cmbDisposeProcessed.Size = new System.Drawing.Size(220, 21);
			this.cmbDisposeProcessed.TabIndex = 2;
			// 
			// label5
			// 
			this.label5.Location = new System.Drawing.Point(8, 114);
			this.label5.Name = "label5";
			this.label5.Size = new System.Drawing.Size(212, 21);
			this.label5.TabIndex = 3;
			this.label5.Text = "Skipped, potential duplicates found:";
			this.label5.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label1
			// 
			this.label1.Location = new System.Drawing.Point(8, 78);
			this.label1.Name = "label1";
			this.label1.Size = new System.Drawing.Size(212, 21);
			this.label1.TabIndex = 1;
			this.label1.Text = "New person\'s record created:";
			this.label1.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label2
			// 
			this.label2.Location = new System.Drawing.Point(8, 222);
			this.label2.Name = "label2";
			this.label2.Size = new System.Drawing.Size(212, 21);
			this.label2.TabIndex = 9;
			this.label2.Text = "Attachments added to existing record:";
			this.label2.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// label3
			// 
			this.label3.Location = new System.Drawing.Point(8, 150);
			this.label3.Name = "label3";
			this.label3.Size = new System.Drawing.Size(212, 21);
			this.label3.TabIndex = 5;
			this.label3.Text = "Skipped, no resume/attachments found:";
			this.label3.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// tabFlags
			// 
			this.tabFlags.Controls.AddRange(new System.Windows.Forms.Control[] {
																				   this.label7,
																				   this.cmbAfterProcessing,
																				   this.labFlagAfterProcessing,
																				   this.cmbFlagMultiple,
																				   this.labFlagMultiple,
																				   this.labFlagMultipleFootnote,
																				   this.cmbFlagApplicants,
																				   this.labFlagApplicants,
																				   this.cmbFlagContacts,
																				   this.labFlagContacts,
																				   this.cbFlagEmailFoundInDB});
			this.tabFlags.Location = new System.Drawing.Point(4, 22);
			this.tabFlags.Name = "tabFlags";
			this.tabFlags.Size = new System.Drawing.Size(460, 284);
			this.tabFlags.TabIndex = 2;
			this.tabFlags.Text = "Flags";
			// 
			// label7
			// 
			this.label7.Location = new System.Drawing.Point(32, 30);
			this.label7.Name = "label7";
			this.label7.Size = new System.Drawing.Size(412, 38);
			this.label7.TabIndex = 0;
			this.label7.Text = "In Outlook Version 2003 (only) you can have all incoming emails checked against y" +
				"our WinSearch database and flag those messages that are from known senders.";
			// 
			// cmbAfterProcessing
			// 
			this.cmbAfterProcessing.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbAfterProcessing.Location = new System.Drawing.Point(320, 158);
			this.cmbAfterProcessing.MaxDropDownItems = 9;
			this.cmbAfterProcessing.Name = "cmbAfterProcessing";
			this.cmbAfterProcessing.Size = new System.Drawing.Size(84, 21);
			this.cmbAfterProcessing.TabIndex = 9;
			// 
			// labFlagAfterProcessing
			// 
			this.labFlagAfterProcessing.Location = new System.Drawing.Point(220, 158);
			this.labFlagAfterProcessing.Name = "labFlagAfterProcessing";
			this.labFlagAfterProcessing.Size = new System.Drawing.Size(100, 21);
			this.labFlagAfterProcessing.TabIndex = 8;
			this.labFlagAfterProcessing.Text = "After Processing:";
			this.labFlagAfterProcessing.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbFlagMultiple
			// 
			this.cmbFlagMultiple.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFlagMultiple.Location = new System.Drawing.Point(320, 114);
			this.cmbFlagMultiple.MaxDropDownItems = 9;
			this.cmbFlagMultiple.Name = "cmbFlagMultiple";
			this.cmbFlagMultiple.Size = new System.Drawing.Size(84, 21);
			this.cmbFlagMultiple.TabIndex = 7;
			// 
			// labFlagMultiple
			// 
			this.labFlagMultiple.Location = new System.Drawing.Point(220, 114);
			this.labFlagMultiple.Name = "labFlagMultiple";
			this.labFlagMultiple.Size = new System.Drawing.Size(100, 21);
			this.labFlagMultiple.TabIndex = 6;
			this.labFlagMultiple.Text = "*Multiple Records:";
			this.labFlagMultiple.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// labFlagMultipleFootnote
			// 
			this.labFlagMultipleFootnote.Location = new System.Drawing.Point(80, 210);
			this.labFlagMultipleFootnote.Name = "labFlagMultipleFootnote";
			this.labFlagMultipleFootnote.Size = new System.Drawing.Size(328, 16);
			this.labFlagMultipleFootnote.TabIndex = 10;
			this.labFlagMultipleFootnote.Text = "*Multiple records with same email address found in Database";
			this.labFlagMultipleFootnote.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// cmbFlagApplicants
			// 
			this.cmbFlagApplicants.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFlagApplicants.Location = new System.Drawing.Point(124, 158);
			this.cmbFlagApplicants.MaxDropDownItems = 9;
			this.cmbFlagApplicants.Name = "cmbFlagApplicants";
			this.cmbFlagApplicants.Size = new System.Drawing.Size(84, 21);
			this.cmbFlagApplicants.TabIndex = 5;
			// 
			// labFlagApplicants
			// 
			this.labFlagApplicants.Location = new System.Drawing.Point(60, 158);
			this.labFlagApplicants.Name = "labFlagApplicants";
			this.labFlagApplicants.Size = new System.Drawing.Size(60, 21);
			this.labFlagApplicants.TabIndex = 4;
			this.labFlagApplicants.Text = "Applicants:";
			this.labFlagApplicants.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cmbFlagContacts
			// 
			this.cmbFlagContacts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbFlagContacts.Location = new System.Drawing.Point(124, 114);
			this.cmbFlagContacts.MaxDropDownItems = 9;
			this.cmbFlagContacts.Name = "cmbFlagContacts";
			this.cmbFlagContacts.Size = new System.Drawing.Size(84, 21);
			this.cmbFlagContacts.TabIndex = 3;
			// 
			// labFlagContacts
			// 
			this.labFlagContacts.Location = new System.Drawing.Point(60, 114);
			this.labFlagContacts.Name = "labFlagContacts";
			this.labFlagContacts.Size = new System.Drawing.Size(60, 21);
			this.labFlagContacts.TabIndex = 2;
			this.labFlagContacts.Text = "Contacts:";
			this.labFlagContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			// 
			// cbFlagEmailFoundInDB
			// 
			this.cbFlagEmailFoundInDB.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbFlagEmailFoundInDB.Location = new System.Drawing.Point(44, 82);
			this.cbFlagEmailFoundInDB.Name = "cbFlagEmailFoundInDB";
			this.cbFlagEmailFoundInDB.Size = new System.Drawing.Size(396, 16);
			this.cbFlagEmailFoundInDB.TabIndex = 1;
			this.cbFlagEmailFoundInDB.Text = "Set Outlook flags for newly received email from known database senders";
			this.cbFlagEmailFoundInDB.CheckedChanged += new System.EventHandler(this.cbFlagEmailFoundInDB_CheckedChanged);
			// 
			// tabSyncSetup
			// 
			this.tabSyncSetup.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.cmbApptActCode,
																					   this.labApptActCode,
																					   this.groupBoxSync,
																					   this.groupBox3});
			this.tabSyncSetup.Location = new System.Drawing.Point(4, 22);
			this.tabSyncSetup.Name = "tabSyncSetup";
			this.tabSyncSetup.Size = new System.Drawing.Size(460, 284);
			this.tabSyncSetup.TabIndex = 4;
			this.tabSyncSetup.Text = "Sync Setup";
			// 
			// cmbApptActCode
			// 
			this.cmbApptActCode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbApptActCode.Location = new System.Drawing.Point(310, 24);
			this.cmbApptActCode.Name = "cmbApptActCode";
			this.cmbApptActCode.Size = new System.Drawing.Size(128, 21);
			this.cmbApptActCode.TabIndex = 1;
			// 
			// labApptActCode
			// 
			this.labApptActCode.Location = new System.Drawing.Point(16, 28);
			this.labApptActCode.Name = "labApptActCode";
			this.labApptActCode.Size = new System.Drawing.Size(286, 23);
			this.labApptActCode.TabIndex = 0;
			this.labApptActCode.Text = "Activity Code for Appointments Exported to WinSearch:";
			this.labApptActCode.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupBoxSync
			// 
			this.groupBoxSync.Controls.AddRange(new System.Windows.Forms.Control[] {
																					   this.cbSyncOnlyLinkedContacts,
																					   this.labConflictsSummary,
																					   this.labActionSummary,
																					   this.cmbConflictsContacts,
																					   this.cmbConflictsAppts,
																					   this.labConflictsContacts,
																					   this.labConflictAppts,
																					   this.cmbSyncOptionsContacts,
																					   this.cmbSyncOptionsAppts,
																					   this.labSyncActionContacts,
																					   this.labSyncActionAppts});
			this.groupBoxSync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBoxSync.Location = new System.Drawing.Point(16, 60);
			this.groupBoxSync.Name = "groupBoxSync";
			this.groupBoxSync.Size = new System.Drawing.Size(436, 218);
			this.groupBoxSync.TabIndex = 2;
			this.groupBoxSync.TabStop = false;
			this.groupBoxSync.Text = "Actions for Database Synchronization";
			// 
			// cbSyncOnlyLinkedContacts
			// 
			this.cbSyncOnlyLinkedContacts.CheckAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbSyncOnlyLinkedContacts.Enabled = false;
			this.cbSyncOnlyLinkedContacts.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.cbSyncOnlyLinkedContacts.Location = new System.Drawing.Point(10, 108);
			this.cbSyncOnlyLinkedContacts.Name = "cbSyncOnlyLinkedContacts";
			this.cbSyncOnlyLinkedContacts.Size = new System.Drawing.Size(16, 18);
			this.cbSyncOnlyLinkedContacts.TabIndex = 9;
			this.cbSyncOnlyLinkedContacts.Text = "*Use this action only for Contacts who are linked to Appointments: ";
			this.cbSyncOnlyLinkedContacts.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
			this.cbSyncOnlyLinkedContacts.Visible = false;
			// 
			// labConflictsSummary
			// 
			this.labConflictsSummary.Location = new System.Drawing.Point(34, 124);
			this.labConflictsSummary.Name = "labConflictsSummary";
			this.labConflictsSummary.Size = new System.Drawing.Size(378, 24);
			this.labConflictsSummary.TabIndex = 8;
			this.labConflictsSummary.Text = "Conflicts occur when the same record is changed in both the WinSearch Database a" +
				"nd Outlook.  Choose how to handle these conflicts.";
			// 
			// labActionSummary
			// 
			this.labActionSummary.Location = new System.Drawing.Point(34, 22);
			this.labActionSummary.Name = "labActionSummary";
			this.labActionSummary.Size = new System.Drawing.Size(380, 26);
			this.labActionSummary.TabIndex = 7;
			this.labActionSummary.Text = "Select how you would like database synchronizations performed between WinSearch " +
				"and Outlook for both Appointments and Contacts";
			// 
			// cmbConflictsContacts
			// 
			this.cmbConflictsContacts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbConflictsContacts.Location = new System.Drawing.Point(186, 184);
			this.cmbConflictsContacts.Name = "cmbConflictsContacts";
			this.cmbConflictsContacts.Size = new System.Drawing.Size(238, 21);
			this.cmbConflictsContacts.TabIndex = 3;
			// 
			// cmbConflictsAppts
			// 
			this.cmbConflictsAppts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbConflictsAppts.Location = new System.Drawing.Point(186, 160);
			this.cmbConflictsAppts.Name = "cmbConflictsAppts";
			this.cmbConflictsAppts.Size = new System.Drawing.Size(238, 21);
			this.cmbConflictsAppts.TabIndex = 1;
			// 
			// labConflictsContacts
			// 
			this.labConflictsContacts.Location = new System.Drawing.Point(18, 186);
			this.labConflictsContacts.Name = "labConflictsContacts";
			this.labConflictsContacts.Size = new System.Drawing.Size(154, 23);
			this.labConflictsContacts.TabIndex = 2;
			this.labConflictsContacts.Text = "On Contact Conflicts:";
			this.labConflictsContacts.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labConflictAppts
			// 
			this.labConflictAppts.Location = new System.Drawing.Point(18, 162);
			this.labConflictAppts.Name = "labConflictAppts";
			this.labConflictAppts.Size = new System.Drawing.Size(154, 23);
			this.labConflictAppts.TabIndex = 0;
			this.labConflictAppts.Text = "On Appointment Conflicts:";
			this.labConflictAppts.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// cmbSyncOptionsContacts
			// 
			this.cmbSyncOptionsContacts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSyncOptionsContacts.Location = new System.Drawing.Point(186, 82);
			this.cmbSyncOptionsContacts.Name = "cmbSyncOptionsContacts";
			this.cmbSyncOptionsContacts.Size = new System.Drawing.Size(238, 21);
			this.cmbSyncOptionsContacts.TabIndex = 6;
			// 
			// cmbSyncOptionsAppts
			// 
			this.cmbSyncOptionsAppts.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
			this.cmbSyncOptionsAppts.Location = new System.Drawing.Point(186, 58);
			this.cmbSyncOptionsAppts.Name = "cmbSyncOptionsAppts";
			this.cmbSyncOptionsAppts.Size = new System.Drawing.Size(238, 21);
			this.cmbSyncOptionsAppts.TabIndex = 4;
			// 
			// labSyncActionContacts
			// 
			this.labSyncActionContacts.Location = new System.Drawing.Point(18, 84);
			this.labSyncActionContacts.Name = "labSyncActionContacts";
			this.labSyncActionContacts.Size = new System.Drawing.Size(154, 23);
			this.labSyncActionContacts.TabIndex = 5;
			this.labSyncActionContacts.Text = "Action for Contacts*:";
			this.labSyncActionContacts.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// labSyncActionAppts
			// 
			this.labSyncActionAppts.Location = new System.Drawing.Point(18, 62);
			this.labSyncActionAppts.Name = "labSyncActionAppts";
			this.labSyncActionAppts.Size = new System.Drawing.Size(154, 23);
			this.labSyncActionAppts.TabIndex = 3;
			this.labSyncActionAppts.Text = "Action for Appointments:";
			this.labSyncActionAppts.TextAlign = System.Drawing.ContentAlignment.TopRight;
			// 
			// groupBox3
			// 
			this.groupBox3.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.groupBox3.Location = new System.Drawing.Point(14, 8);
			this.groupBox3.Name = "groupBox3";
			this.groupBox3.Size = new System.Drawing.Size(436, 48);
			this.groupBox3.TabIndex = 3;
			this.groupBox3.TabStop = false;
			this.groupBox3.Text = "Calendar Options";
			// 
			// tabSyncOptions
			// 
			this.tabSyncOptions.Controls.AddRange(new System.Windows.Forms.Control[] {
																						 this.rdPNumMapOtherIndexes,
																						 this.rdPNumMapWindowsMobile,
																						 this.rdPNumMapPalmOS,
																						 this.labPNumPriorityHeader2,
																						 this.labPNumPriorityFooter,
																						 this.labPNumPriorityHeader1,
																						 this.rbPNumMapBlackBerry,
																						 this.rdPNumMapActiveSync,
																						 this.rbPNumMapGoodlink,
																						 this.rbPNumMapOutlook});
			this.tabSyncOptions.Location = new System.Drawing.Point(4, 22);
			this.tabSyncOptions.Name = "tabSyncOptions";
			this.tabSyncOptions.Size = new System.Drawing.Size(460, 284);
			this.tabSyncOptions.TabIndex = 5;
			this.tabSyncOptions.Text = "Sync Options";
			// 
			// rdPNumMapOtherIndexes
			// 
			this.rdPNumMapOtherIndexes.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdPNumMapOtherIndexes.Location = new System.Drawing.Point(84, 202);
			this.rdPNumMapOtherIndexes.Name = "rdPNumMapOtherIndexes";
			this.rdPNumMapOtherIndexes.Size = new System.Drawing.Size(320, 24);
			this.rdPNumMapOtherIndexes.TabIndex = 10;
			this.rdPNumMapOtherIndexes.Text = "Other PDAs";
			// 
			// rdPNumMapWindowsMobile
			// 
			this.rdPNumMapWindowsMobile.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdPNumMapWindowsMobile.Location = new System.Drawing.Point(84, 154);
			this.rdPNumMapWindowsMobile.Name = "rdPNumMapWindowsMobile";
			this.rdPNumMapWindowsMobile.Size = new System.Drawing.Size(320, 24);
			this.rdPNumMapWindowsMobile.TabIndex = 9;
			this.rdPNumMapWindowsMobile.Text = "Windows Mobile (Pocket PC)";
			// 
			// rdPNumMapPalmOS
			// 
			this.rdPNumMapPalmOS.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdPNumMapPalmOS.Location = new System.Drawing.Point(84, 130);
			this.rdPNumMapPalmOS.Name = "rdPNumMapPalmOS";
			this.rdPNumMapPalmOS.Size = new System.Drawing.Size(320, 24);
			this.rdPNumMapPalmOS.TabIndex = 8;
			this.rdPNumMapPalmOS.Text = "Palm Operating System";
			// 
			// labPNumPriorityHeader2
			// 
			this.labPNumPriorityHeader2.Location = new System.Drawing.Point(32, 34);
			this.labPNumPriorityHeader2.Name = "labPNumPriorityHeader2";
			this.labPNumPriorityHeader2.Size = new System.Drawing.Size(398, 20);
			this.labPNumPriorityHeader2.TabIndex = 7;
			this.labPNumPriorityHeader2.Text = "If you sync with a PDA, pick which technology your PDA uses to synchronize.";
			this.labPNumPriorityHeader2.Click += new System.EventHandler(this.labPNumPriorityHeader2_Click);
			// 
			// labPNumPriorityFooter
			// 
			this.labPNumPriorityFooter.Location = new System.Drawing.Point(32, 238);
			this.labPNumPriorityFooter.Name = "labPNumPriorityFooter";
			this.labPNumPriorityFooter.Size = new System.Drawing.Size(408, 40);
			this.labPNumPriorityFooter.TabIndex = 6;
			this.labPNumPriorityFooter.Text = "This only affects new WinSearch people brought into Outlook. To alter existing O" +
				"utlook contacts, delete them in Outlook, then re-import them from WinSearch. ";
			// 
			// labPNumPriorityHeader1
			// 
			this.labPNumPriorityHeader1.Location = new System.Drawing.Point(32, 14);
			this.labPNumPriorityHeader1.Name = "labPNumPriorityHeader1";
			this.labPNumPriorityHeader1.Size = new System.Drawing.Size(346, 16);
			this.labPNumPriorityHeader1.TabIndex = 4;
			this.labPNumPriorityHeader1.Text = "Set how to map WinSearch phone numbers to Outlook.";
			// 
			// rbPNumMapBlackBerry
			// 
			this.rbPNumMapBlackBerry.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbPNumMapBlackBerry.Location = new System.Drawing.Point(84, 178);
			this.rbPNumMapBlackBerry.Name = "rbPNumMapBlackBerry";
			this.rbPNumMapBlackBerry.Size = new System.Drawing.Size(320, 24);
			this.rbPNumMapBlackBerry.TabIndex = 3;
			this.rbPNumMapBlackBerry.Text = "BlackBerry";
			// 
			// rdPNumMapActiveSync
			// 
			this.rdPNumMapActiveSync.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rdPNumMapActiveSync.Location = new System.Drawing.Point(84, 106);
			this.rdPNumMapActiveSync.Name = "rdPNumMapActiveSync";
			this.rdPNumMapActiveSync.Size = new System.Drawing.Size(320, 24);
			this.rdPNumMapActiveSync.TabIndex = 2;
			this.rdPNumMapActiveSync.Text = "Microsoft ActiveSync";
			// 
			// rbPNumMapGoodlink
			// 
			this.rbPNumMapGoodlink.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbPNumMapGoodlink.Location = new System.Drawing.Point(84, 82);
			this.rbPNumMapGoodlink.Name = "rbPNumMapGoodlink";
			this.rbPNumMapGoodlink.Size = new System.Drawing.Size(320, 24);
			this.rbPNumMapGoodlink.TabIndex = 1;
			this.rbPNumMapGoodlink.Text = "GoodLink Technologies";
			// 
			// rbPNumMapOutlook
			// 
			this.rbPNumMapOutlook.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.rbPNumMapOutlook.Location = new System.Drawing.Point(84, 58);
			this.rbPNumMapOutlook.Name = "rbPNumMapOutlook";
			this.rbPNumMapOutlook.Size = new System.Drawing.Size(320, 24);
			this.rbPNumMapOutlook.TabIndex = 0;
			this.rbPNumMapOutlook.Text = "Outlook Label Priority  (Default if not synchronizing to a PDA)";
			// 
			// FormOptions
			// 
			this.AcceptButton = this.pbOk;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.CancelButton = this.pbCancel;
			this.ClientSize = new System.Drawing.Size(498, 384);
			this.ControlBox = false;
			this.Controls.AddRange(new System.Windows.Forms.Control[] {
																		  this.tabControl1,
																		  this.pbCancel,
																		  this.pbOk});
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
			this.KeyPreview = true;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "FormOptions";
			this.ShowInTaskbar = false;
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
			this.Text = "WinSearch/Outlook Processing Options";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.FormOptions_KeyDown);
			this.Closed += new System.EventHandler(this.FormOptions_Closed);
			this.tabControl1.ResumeLayout(false);
			this.tabFolders.ResumeLayout(false);
			this.tabMisc.ResumeLayout(false);
			this.tabDisposition.ResumeLayout(false);
			this.tabFlags.ResumeLayout(false);
			this.tabSyncSetup.ResumeLayout(false);
			this.groupBoxSync.ResumeLayout(false);
			this.tabSyncOptions.ResumeLayout(false);
			this.ResumeLayout(false);

		}
		#endregion

		/// <summary>
		/// A null slot is free. A slot's index has no tie to the list box order, and entries can be
		/// allocated lazily by GetCreateDataDefaultsIndexForFolder.
		/// </summary>
		private FolderDataDefaults[] _tempFolderDataDefaults = new FolderDataDefaults[32]; //up to 32 monitored folders
		/// <summary>
		/// This starting object is replaced by a copy of RegData.StandardDataDefaults in the
		/// constructor.
		/// </summary>
		private FolderDataDefaults _tempStandardDataDefaults = new FolderDataDefaults(RegData.StandardDataDefaultsLabel);

		/// <summary>
		/// Static, so it keeps its value across dialog instances and is passed by reference to
		/// InitActivationContexts on each construction.
		/// </summary>
		private static int XPVisualThemesContext = -1;
		/// <summary>
		/// Filled by WSActivateActCtx in the constructor and handed back to WSDeactivateActCtx when
		/// the form closes.
		/// </summary>
		private static int XPVisualThemesCookie = 0; //if the above fails to initialize then this cookie is bogus (won't point to a correct value)

		/// <summary>
		/// Set when WSParse.Open fails. It restricts both the controls and pbOk_Click to the
		/// primary database name.
		/// </summary>
		private bool EditPrimaryDataBaseOnly = false;
		/// <summary>
		/// Lets tbPrimaryDataBase_TextChanged tell user edits apart from the constructor's own
		/// assignment.
		/// </summary>
		private bool InitComplete = false;

		/// <summary>
		/// tabtoselect picks the starting page, using 0–5 in designer tab order. Any other value
		/// leaves the designer's first tab selected.
		/// </summary>
		public FormOptions(int tabtoselect)
		{
			try
			{
				//
				// Required for Windows Form Designer support
				//
				InitializeComponent();

				// Entered after InitializeComponent and paired with the deactivation in
				// FormOptions_Closed.
				WSProcWrapper.InitActivationContexts(ref XPVisualThemesContext);
				WSProcWrapper.WSActivateActCtx(XPVisualThemesContext, ref XPVisualThemesCookie);

				// This raises TextChanged, but InitComplete is still false, so OK is not enabled
				// by it.
				tbPrimaryDataBase.Text = RegData.PrimaryDatabase;
				// Without an open database the rest of the dialog is locked, and the Processing
				// Options page is forced because it holds the database box.
				if (!WSParse.Open())
				{
					this.EditPrimaryDataBaseOnly = true;
					tabtoselect = 0;
				}

				// Cases follow the same numbering that pbOk_Click writes to FormOptionsLastTab.
				switch (tabtoselect)
				{
					case 0:
						tabControl1.SelectedTab = this.tabFolders;
						break;
					case 1:
						tabControl1.SelectedTab = this.tabMisc;
						break;
					case 2:
						tabControl1.SelectedTab = this.tabDisposition;
						break;
					case 3:
						tabControl1.SelectedTab = this.tabFlags;
						break;
					case 4:
						tabControl1.SelectedTab = this.tabSyncSetup;
						break;
					case 5:
						tabControl1.SelectedTab = this.tabSyncOptions;
						break;
				}

				cbFlagEmailFoundInDB.Checked = RegData.FlagEmailFoundInDB;
				cbSyncOnlyLinkedContacts.Checked = RegData.SyncOnlyLinkedContacts;
				// The checkbox reads "Don't ask", so it holds the inverse of OnStartUpAskForLogin.
				// The save in pbOk_Click inverts it back.
				cbOnStartUpAskForLogin.Checked = !RegData.OnStartUpAskForLogin;
				cbOnLoginRunWSMain.Checked = RegData.OnLoginRunWSMain;

				// The disposition combos are selected and saved by index: 0 leaves the email, 1
				// moves it, 2 deletes it. A stored value outside -1..2 makes SelectedIndex throw,
				// and the catch then skips the rest of setup.
				cmbDisposeProcessed.Items.Add("Do Nothing (Leave Email Alone)");
				cmbDisposeProcessed.Items.Add("Move to WinSearch Processed Folder");
				cmbDisposeProcessed.Items.Add("Delete (Move to Deleted Folder)");
				cmbDisposeProcessed.SelectedIndex = RegData.DisposeProcessed;

				cmbDisposeAddExisting.Items.Add("Do Nothing (Leave Email Alone)");
				cmbDisposeAddExisting.Items.Add("Move to WinSearch Processed Folder");
				cmbDisposeAddExisting.Items.Add("Delete (Move to Deleted Folder)");
				cmbDisposeAddExisting.SelectedIndex = RegData.DisposeAddExisting;

				cmbDisposeSkippedNoResume.Items.Add("Do Nothing (Leave Email Alone)");
				cmbDisposeSkippedNoResume.Items.Add("Move to WinSearch Skipped Folder");
				cmbDisposeSkippedNoResume.Items.Add("Delete (Move to Deleted Folder)");
				cmbDisposeSkippedNoResume.SelectedIndex = RegData.DisposeSkippedNoResume;

				cmbDisposeSkippedProblem.Items.Add("Do Nothing (Leave Email Alone)");
				cmbDisposeSkippedProblem.Items.Add("Move to WinSearch Problem Folder");
				cmbDisposeSkippedProblem.Items.Add("Delete (Move to Deleted Folder)");
				cmbDisposeSkippedProblem.SelectedIndex = RegData.DisposeSkippedProblem;

				cmbDisposeSkippedDup.Items.Add("Do Nothing (Leave Email Alone)");
				cmbDisposeSkippedDup.Items.Add("Move to WinSearch Duplicates Folder");
				cmbDisposeSkippedDup.Items.Add("Delete (Move to Deleted Folder)");
				cmbDisposeSkippedDup.SelectedIndex = RegData.DisposeSkippedDup;

				// All four colour combos get the full label list, so the stored colours can be
				// found before trimming.
				cmbFlagContacts.Items.AddRange(Flags.Labels);
				cmbFlagApplicants.Items.AddRange(Flags.Labels);
				cmbFlagMultiple.Items.AddRange(Flags.Labels);
				cmbAfterProcessing.Items.AddRange(Flags.Labels);

				// The selection is set while every label is still present, and only the last label
				// is removed afterwards. The remaining indices therefore still line up with
				// Flags.Labels, which is what the save in pbOk_Click relies on. A stored colour not
				// found in Flags.Labels gives -1 and leaves nothing selected; the save keeps it.
				cmbFlagContacts.SelectedIndex = System.Array.IndexOf(Flags.Labels, RegData.ContactFlagColor);
				cmbFlagApplicants.SelectedIndex = System.Array.IndexOf(Flags.Labels, RegData.ApplicantFlagColor);
				cmbFlagMultiple.SelectedIndex = System.Array.IndexOf(Flags.Labels, RegData.MultipleFlagColor);
				cmbAfterProcessing.SelectedIndex = System.Array.IndexOf(Flags.Labels, RegData.AfterProcessingFlagColor);

				// Only the three sender-flag combos lose the last label; After Processing keeps
				// every label.
				cmbFlagContacts.Items.Remove(Flags.Labels[Flags.Labels.GetUpperBound(0)]);
				cmbFlagApplicants.Items.Remove(Flags.Labels[Flags.Labels.GetUpperBound(0)]);
				cmbFlagMultiple.Items.Remove(Flags.Labels[Flags.Labels.GetUpperBound(0)]);

				// These combos are selected by text rather than index, so the stored string must
				// equal one of the added items. The text is saved back as-is.
				cmbDisplayPersonsForm.Items.Add("Never");
				cmbDisplayPersonsForm.Items.Add("Always");
				cmbDisplayPersonsForm.Items.Add("Prompt");
				cmbDisplayPersonsForm.Text = RegData.DisplayPersonsForm;

				cmbDupActionAuto.Items.Add("Never");
				cmbDupActionAuto.Items.Add("Always");
				cmbDupActionAuto.Items.Add("Prompt");
				cmbDupActionAuto.Text = RegData.DuplicateActionAuto;

				cmbDupActionManual.Items.Add("Never");
				cmbDupActionManual.Items.Add("Always");
				cmbDupActionManual.Items.Add("Prompt");
				cmbDupActionManual.Text = RegData.DuplicateActionManual;

				// When calendar sync is off, each combo holds a single disabled item, DoNothing.
				// Saving therefore writes those values rather than the previously stored ones.
				if (WSSettings.GetBooleanValue("OLCALENDARSYNCHENABLED"))
				{
					// The item order here does not matter for saving, because the selection is
					// made and read back through ValueToLabel and LabelToValue.
					cmbSyncOptionsAppts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.Synchronize));
					cmbSyncOptionsAppts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.SyncToOutlook));
					cmbSyncOptionsAppts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.SyncToDatabase));
					cmbSyncOptionsAppts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.DoNothing));
					cmbSyncOptionsAppts.Text = WSSyncActions.ValueToLabel(RegData.SyncActionAppts);
					cmbConflictsAppts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.DoNothing));
					cmbConflictsAppts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.MoveConflictsNoUpdate));
					cmbConflictsAppts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.OverwriteOutlook));
					cmbConflictsAppts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.CopyConflictsWithUpdate));
					cmbConflictsAppts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.OverwriteDatabase));
					cmbConflictsAppts.Text = WSSyncConflicts.ValueToLabel(RegData.ConflictActionAppts);
				}
				else
				{
					cmbSyncOptionsAppts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.DoNothing));
					cmbSyncOptionsAppts.Text = WSSyncActions.ValueToLabel(WSSyncActions.DoNothing);
					cmbSyncOptionsAppts.Enabled = false;
					cmbConflictsAppts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.DoNothing));
					cmbConflictsAppts.Text = WSSyncConflicts.ValueToLabel(WSSyncConflicts.DoNothing);
					cmbConflictsAppts.Enabled = false;
				}

				if (WSSettings.GetBooleanValue("OLCONTACTSYNCHENABLED"))
				{
					cmbSyncOptionsContacts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.Synchronize));
					cmbSyncOptionsContacts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.SyncToOutlook));
					cmbSyncOptionsContacts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.SyncToDatabase));
					cmbSyncOptionsContacts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.DoNothing));
					cmbSyncOptionsContacts.Text = WSSyncActions.ValueToLabel(RegData.SyncActionContacts);
					cmbConflictsContacts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.DoNothing));
					cmbConflictsContacts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.MoveConflictsNoUpdate));
					cmbConflictsContacts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.OverwriteOutlook));
					cmbConflictsContacts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.CopyConflictsWithUpdate));
					cmbConflictsContacts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.OverwriteDatabase));
					cmbConflictsContacts.Text = WSSyncConflicts.ValueToLabel(RegData.ConflictActionContacts);
				}
				else
				{
					cmbSyncOptionsContacts.Items.Add(WSSyncActions.ValueToLabel(WSSyncActions.DoNothing));
					cmbSyncOptionsContacts.Text = WSSyncActions.ValueToLabel(WSSyncActions.DoNothing);
					cmbSyncOptionsContacts.Enabled = false;
					cmbConflictsContacts.Items.Add(WSSyncConflicts.ValueToLabel(WSSyncConflicts.DoNothing));
					cmbConflictsContacts.Text = WSSyncConflicts.ValueToLabel(WSSyncConflicts.DoNothing);
					cmbConflictsContacts.Enabled = false;
				}

				// The list must be filled before FindStringExact below, which searches these
				// items.
				SqlData.PopLOVComboBox(this.cmbApptActCode, "ACTCODES", "VAL");
				// If the stored code is not in the list, FindStringExact returns -1 and nothing is
				// selected. The save in pbOk_Click then writes the combo's empty text.
				int actcode = this.cmbApptActCode.FindStringExact(WSSettings.GetStringValue("OLDFLTAPPTACTCODE"));
				this.cmbApptActCode.SelectedIndex = actcode;

				// Versions below 11 cannot use the flagging feature. Setting Checked to false
				// fires CheckedChanged only when the value changes, so EnableFlagOptions is also
				// called directly to cover a box that was already unchecked.
				if (Connect.OutlookVersion < 11)
				{
					cbFlagEmailFoundInDB.Checked = false;
					cbFlagEmailFoundInDB.Enabled = false;
					EnableFlagOptions(false);
				}
				
				// The dialog edits copies, so Cancel leaves RegData's defaults as they were; OK
				// puts the copies in their place. The source must have at least 32 elements or
				// Copy throws, and the catch then skips the rest of setup.
				_tempStandardDataDefaults = RegData.StandardDataDefaults.Copy();
				// Array.Copy copies references only; the loop below then swaps each non-null slot
				// for its own Copy so edits stay local.
				Array.Copy(RegData.WSFolderDataDefaults, _tempFolderDataDefaults, _tempFolderDataDefaults.Length);
				for (int i = 0; i < _tempFolderDataDefaults.Length; i++)
				{
					if (_tempFolderDataDefaults[i] != null)
						_tempFolderDataDefaults[i] = _tempFolderDataDefaults[i].Copy();
				}

				// Each distinct path is listed once; a path held by two slots still yields a
				// single entry.
				for (int i = 0; i < _tempFolderDataDefaults.Length; i++)
				{
					if (_tempFolderDataDefaults[i] != null && lbMonitoredFolders.FindStringExact(_tempFolderDataDefaults[i].FolderPath) < 0)
					{
						lbMonitoredFolders.Items.Add(_tempFolderDataDefaults[i].FolderPath);
					}
				}
				// Nothing is selected yet, so Remove and Folder Options start disabled and the
				// auto-process box unchecked.
				SetStateForMonitoredFoldersControls();

				//Set the PhoneNumber Mapping radio buttons
				int mappingType = WSSettings.GetIntegerValue("OLPNUMMAPPINGTYPE");
				// The stored codes do not follow the on-screen order: 3 is BlackBerry and 4–6
				// follow it. An unknown code leaves no button checked, and the save in pbOk_Click then
				// writes nothing.
				switch(mappingType)
				{
					case 0: rbPNumMapOutlook.Checked = true; break;
					case 1: rbPNumMapGoodlink.Checked = true; break;
					case 2: rdPNumMapActiveSync.Checked = true; break;
					case 4: rdPNumMapPalmOS.Checked = true; break;
					case 5: rdPNumMapWindowsMobile.Checked = true; break;
					case 6: rdPNumMapOtherIndexes.Checked = true; break;
					case 3: rbPNumMapBlackBerry.Checked = true; break;
				}

				// This disables every control on every tab page, then re-enables only the database
				// text box. OK stays disabled until the text changes (see tbPrimaryDataBase_TextChanged).
				if (this.EditPrimaryDataBaseOnly)
				{
					// Only direct children of each tab page are disabled; controls inside group
					// boxes become unusable through their disabled parent. Cancel is outside the
					// tab control and stays usable.
					foreach(System.Windows.Forms.Control ctrl in this.Controls)
					{
						if (ctrl is System.Windows.Forms.TabControl)
						{
							foreach(System.Windows.Forms.Control tabpage in ctrl.Controls)
							{
								if (tabpage is System.Windows.Forms.TabPage)
								{
									foreach(System.Windows.Forms.Control tabctrl in tabpage.Controls)
									{
										tabctrl.Enabled = false;
									}
								}
							}
						}
					}
					pbOk.Enabled = false;
					tbPrimaryDataBase.Enabled = true;
					// Greys the owner-drawn list, since its custom colours ignore the disabled
					// state.
					lbMonitoredFolders.ForeColor = System.Drawing.SystemColors.GrayText;
					lbMonitoredFolders.BackColor = System.Drawing.SystemColors.ControlLight;
				}
			}
			catch(Exception ex)
			{
				// Logged only, so the dialog can still appear with setup partly done.
				WSErrLog.ExceptionHandler(ex);
			}
			finally
			{
				// This is set in finally so that assigning the database name during setup does not
				// enable OK. It still becomes true if setup threw.
				this.InitComplete = true;
			}
		}

		/// <summary>
		/// Runs before the dialog closes, because OK carries DialogResult.OK. Order matters here:
		/// the database name is stored first, then the other settings, then the folder table is
		/// rebuilt and saved, and only then are folder events re-registered.
		/// </summary>
		private void pbOk_Click(object sender, System.EventArgs e)
		{
			try
			{
				// Stored first so the restricted mode, which returns early, still keeps the new
				// name.
				RegData.PrimaryDatabase = tbPrimaryDataBase.Text;
				if (this.EditPrimaryDataBaseOnly)
				{
					// In restricted mode every other control is ignored; only what RegData already
					// holds is saved with the new name.
					RegData.SaveRegistryData();
					return;
				}

				// These indices must match the tabtoselect cases in the constructor, since the
				// stored value is passed back in by WinSearchOptionsClicked.
				if (tabControl1.SelectedTab == tabFolders)
					RegData.FormOptionsLastTab = 0;
				else if (tabControl1.SelectedTab == tabMisc)
					RegData.FormOptionsLastTab = 1;
				else if (tabControl1.SelectedTab == tabDisposition)
					RegData.FormOptionsLastTab = 2;
				else if (tabControl1.SelectedTab == tabFlags)
					RegData.FormOptionsLastTab = 3;
				else if (tabControl1.SelectedTab == tabSyncSetup)
					RegData.FormOptionsLastTab = 4;
				else if (tabControl1.SelectedTab == tabSyncOptions)
					RegData.FormOptionsLastTab = 5;
				else
					RegData.FormOptionsLastTab = 0;

				// Written even when nothing is selected, in which case the combo's text is empty.
				WSSettings.SaveValue("OLDFLTAPPTACTCODE", this.cmbApptActCode.Text);

				//Save the PhoneNumber Mapping radio buttons
				int mappingType = -1;
				// These codes must match the load switch in the constructor.
				if (rbPNumMapOutlook.Checked) { mappingType = 0; }
				else if (rbPNumMapGoodlink.Checked) { mappingType = 1; }
				else if (rdPNumMapActiveSync.Checked) { mappingType = 2; }
				else if (rdPNumMapPalmOS.Checked) { mappingType = 4; }
				else if (rdPNumMapWindowsMobile.Checked) { mappingType = 5; }
				else if (rdPNumMapOtherIndexes.Checked) { mappingType = 6; }
				else if (rbPNumMapBlackBerry.Checked) { mappingType = 3; }
				if (mappingType >= 0)
				{
					WSSettings.SaveValue("OLPNUMMAPPINGTYPE", mappingType.ToString());
				}

				RegData.FlagEmailFoundInDB = cbFlagEmailFoundInDB.Checked;
				RegData.SyncOnlyLinkedContacts = cbSyncOnlyLinkedContacts.Checked;
				RegData.OnStartUpAskForLogin = !cbOnStartUpAskForLogin.Checked;
				RegData.OnLoginRunWSMain = cbOnLoginRunWSMain.Checked;

				// Saved as indices 0–2, matching the order in which the items were added in the
				// constructor; -1 when nothing is selected.
				RegData.DisposeProcessed = cmbDisposeProcessed.SelectedIndex;
				RegData.DisposeSkippedNoResume = cmbDisposeSkippedNoResume.SelectedIndex;
				RegData.DisposeSkippedProblem = cmbDisposeSkippedProblem.SelectedIndex;
				RegData.DisposeSkippedDup = cmbDisposeSkippedDup.SelectedIndex;
				RegData.DisposeAddExisting = cmbDisposeAddExisting.SelectedIndex;

				// A combo with nothing selected keeps the stored colour.
				if (cmbFlagContacts.SelectedIndex >= 0) RegData.ContactFlagColor = Flags.Labels[cmbFlagContacts.SelectedIndex];
				if (cmbFlagApplicants.SelectedIndex >= 0) RegData.ApplicantFlagColor = Flags.Labels[cmbFlagApplicants.SelectedIndex];
				if (cmbFlagMultiple.SelectedIndex >= 0) RegData.MultipleFlagColor = Flags.Labels[cmbFlagMultiple.SelectedIndex];
				if (cmbAfterProcessing.SelectedIndex >= 0) RegData.AfterProcessingFlagColor = Flags.Labels[cmbAfterProcessing.SelectedIndex];

				RegData.DisplayPersonsForm = cmbDisplayPersonsForm.Text;
				RegData.DuplicateActionAuto = cmbDupActionAuto.Text;
				RegData.DuplicateActionManual = cmbDupActionManual.Text;

				// Disabled combos hold only DoNothing, so that value is what gets stored when sync
				// is off.
				RegData.SyncActionAppts = WSSyncActions.LabelToValue(cmbSyncOptionsAppts.Text);
				RegData.SyncActionContacts = WSSyncActions.LabelToValue(cmbSyncOptionsContacts.Text);
				RegData.ConflictActionAppts = WSSyncConflicts.LabelToValue(cmbConflictsAppts.Text);
				RegData.ConflictActionContacts = WSSyncConflicts.LabelToValue(cmbConflictsContacts.Text);
				
				// RegData's table is emptied and refilled with the dialog's own objects, not
				// copies, so they become the live defaults.
				Array.Clear(RegData.WSFolderDataDefaults, 0, RegData.WSFolderDataDefaults.Length);
				//Remove any folders not in the list box (deleted) and make them null
				for(int i=0; i < _tempFolderDataDefaults.Length; i++)
				{
					// Drops slots whose folder was removed from the list. Slots with a null
					// FolderPath pass this test and are kept.
					if (_tempFolderDataDefaults[i] != null && _tempFolderDataDefaults[i].FolderPath != null && lbMonitoredFolders.FindStringExact(_tempFolderDataDefaults[i].FolderPath) < 0) //wasn't found in list
					{
						_tempFolderDataDefaults[i] = null;
					}
				}
				//rebuild the array in order
				int iRegWSFolderDataDefaults = 0;
				// Packs the surviving slots to the front and takes their paths out of the list
				// box. Example: slots [A, null, B] and list {A, B, C} give RegData [A, B] and
				// leave {C} in the list.
				for(int i=0; i < _tempFolderDataDefaults.Length; i++)
				{
					if (_tempFolderDataDefaults[i] != null)
					{
						RegData.WSFolderDataDefaults[iRegWSFolderDataDefaults++] = _tempFolderDataDefaults[i];
						//remove it from the list box if any exist there so we don't add them twice later below
						int index = lbMonitoredFolders.FindStringExact(_tempFolderDataDefaults[i].FolderPath);
						if (index >= 0) { lbMonitoredFolders.Items.RemoveAt(index); }
					}
				}
				//add in any remaining ones from the list box that we couldn't remove in the loop above
				for(iRegWSFolderDataDefaults=0; iRegWSFolderDataDefaults < RegData.WSFolderDataDefaults.Length; iRegWSFolderDataDefaults++)
				{
					// Finds the first empty slot, which after packing equals the number of kept
					// entries (2 in the example).
					if (RegData.WSFolderDataDefaults[iRegWSFolderDataDefaults] == null) break;
				}
				if (iRegWSFolderDataDefaults < RegData.WSFolderDataDefaults.Length)
				{
					// Paths left in the list never got a slot, so each gets fresh defaults; C goes
					// to index 2. The loop stops once the table is full.
					foreach(object folder in lbMonitoredFolders.Items)
					{
						RegData.WSFolderDataDefaults[iRegWSFolderDataDefaults++] = new FolderDataDefaults(folder.ToString());
						if (iRegWSFolderDataDefaults >= RegData.WSFolderDataDefaults.Length) break;
					}
				}

				// The edited standard defaults replace RegData's, including any change made via
				// pbStdDefaults_Click.
				RegData.StandardDataDefaults = _tempStandardDataDefaults;

				RegData.SaveRegistryData();

				// Called after saving so the folder events follow the rebuilt folder table.
				OfficeUI.RegisterMonitoredFolderEvents();
			}
			catch(Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
				// The dialog stays open: the settings were not all saved.
				this.DialogResult = DialogResult.None;
			}
		}

		/// <summary>
		/// Enables or disables the four colour combos together with their labels and the footnote.
		/// </summary>
		private void EnableFlagOptions(bool bEnable)
		{
			this.cmbFlagContacts.Enabled = bEnable;
			this.cmbFlagApplicants.Enabled = bEnable;
			this.cmbFlagMultiple.Enabled = bEnable;
			this.cmbAfterProcessing.Enabled = bEnable;
			this.labFlagContacts.Enabled = bEnable;
			this.labFlagApplicants.Enabled = bEnable;
			this.labFlagMultiple.Enabled = bEnable;
			this.labFlagAfterProcessing.Enabled = bEnable;
			this.labFlagMultipleFootnote.Enabled = bEnable;
		}
		/// <summary>
		/// Keeps the colour options in step with the master box. It also fires when the constructor
		/// loads a checked value.
		/// </summary>
		private void cbFlagEmailFoundInDB_CheckedChanged(object sender, System.EventArgs e)
		{
			this.EnableFlagOptions(this.cbFlagEmailFoundInDB.Checked);
		}

		/// <summary>
		/// GetCreateDataDefaultsIndexForFolder may allocate a slot for a path that had none; that
		/// slot is freed again straight away, so the table ends up unchanged for unknown paths.
		/// </summary>
		private void pbMonitoredFolderRemove_Click(object sender, System.EventArgs e)
		{
			// SelectedItem is non-null here only because the Remove button is disabled whenever
			// nothing is selected (see SetStateForMonitoredFoldersControls).
			string path = lbMonitoredFolders.SelectedItem.ToString();
			int index = this.GetCreateDataDefaultsIndexForFolder(path);
			if (index >= 0)
			{
				_tempFolderDataDefaults[index] = null;
			}

			lbMonitoredFolders.Items.RemoveAt(lbMonitoredFolders.SelectedIndex);
		}

		private void pbMonitoredFolderAdd_Click(object sender, System.EventArgs e)
		{
			this.ProcessFolderAdd_Click();
		}

		/// <summary>
		/// The limit counts list entries against RegData's table length, because every listed path
		/// needs a slot when saved.
		/// </summary>
		private void ProcessFolderAdd_Click()
		{
			if (lbMonitoredFolders.Items.Count >= RegData.WSFolderDataDefaults.Length)
			{
				MessageBox.Show("Sorry, you can only setup a maximum of  " + RegData.WSFolderDataDefaults.Length.ToString()
					+ "  automatic folders.\n\nYou must remove a folder before adding another one.", "WinSearch", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			// PickFolder returns null when the user cancels the Outlook folder picker.
			Outlook.MAPIFolder olFolder = Connect.nsMAPINameSpace.PickFolder();

			if (olFolder == null)
				return;

			// Only mail and contact folders are accepted; the message names the folder's actual
			// item type.
			if (olFolder.DefaultItemType != Outlook.OlItemType.olMailItem && olFolder.DefaultItemType != Outlook.OlItemType.olContactItem)
			{
				MessageBox.Show("Sorry, you can only setup data defaults for Mail & Contact folders!\r\n\r\nThe  \""
					+ olFolder.Name + "\" folder is for " + WSLiterals.OutlookItemTypeLabels(olFolder.DefaultItemType) + " Items",
					"WinSearch", MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}

			if (OfficeUI.IsWinSearchEmailDispositionFolder(olFolder))
			{
				MessageBox.Show("Sorry, you cannot setup the WinSearch email disposition folders for automatic processing!"
					+ "\n\nThe  \"" + olFolder.Name + "\" folder is one of these.", "WinSearch", 
					MessageBoxButtons.OK, MessageBoxIcon.Warning);
				return;
			}
			
			//watch out for the file system folders encoding use of the forward slash
			string path = olFolder.FolderPath;
			path = path.Replace("%2F", "/");
			
			// An already listed path is ignored. A new one gets no slot here, but selecting it
			// raises SelectedIndexChanged, and drawing it calls
			// GetCreateDataDefaultsIndexForFolder, which allocates one.
			if (lbMonitoredFolders.FindStringExact(path) < 0)
			{
				int i = lbMonitoredFolders.Items.Add(path);
				if (i >= 0) { lbMonitoredFolders.SelectedIndex = i; }
			}
		}

		private void lbMonitoredFolders_SelectedIndexChanged(object sender, System.EventArgs e)
		{
			this.SetStateForMonitoredFoldersControls();
		}

		/// <summary>
		/// Sets the folder buttons from the current selection. Remove needs only a selection;
		/// Folder Options needs the folder to resolve in Outlook; auto-process needs a resolvable
		/// mail folder with a slot. Setting Checked raises cbAutoProcessFolder_CheckedChanged while
		/// an item is selected, so unchecking a box that was checked also writes AutoProcess false
		/// into that folder's slot.
		/// </summary>
		private void SetStateForMonitoredFoldersControls()
		{
			if (lbMonitoredFolders.SelectedIndex >= 0)
			{
				string path = lbMonitoredFolders.SelectedItem.ToString();
				// Null when the stored path no longer resolves, the same case the list draws in
				// dark red.
				Outlook.MAPIFolder fldr = OfficeUI.GetFolderItemFromFolderPath(path);

				pbMonitoredFolderRemove.Enabled = true;
				if (fldr != null)
				{
					pbMonitoredFolderProperties.Enabled = true;
					if (fldr.DefaultItemType == Outlook.OlItemType.olMailItem)
					{
						cbAutoProcessFolder.Enabled = true;
						int index = this.GetCreateDataDefaultsIndexForFolder(path);
						if (index >= 0)
						{
							cbAutoProcessFolder.Checked = _tempFolderDataDefaults[index].AutoProcess;
						}
						else
						{
							cbAutoProcessFolder.Checked = false;
							cbAutoProcessFolder.Enabled = false;
						}
					}
					else
					{
						cbAutoProcessFolder.Checked = false;
						cbAutoProcessFolder.Enabled = false;
					}
				}
				else
				{
					pbMonitoredFolderProperties.Enabled = false;
					cbAutoProcessFolder.Checked = false;
					cbAutoProcessFolder.Enabled = false;
				}
			}
			else
			{
				pbMonitoredFolderRemove.Enabled = false;
				pbMonitoredFolderProperties.Enabled = false;
				cbAutoProcessFolder.Checked = false;
				cbAutoProcessFolder.Enabled = false;
			}
		}

		/// <summary>
		/// Returns the slot holding this exact path, or else claims the first free slot with new
		/// defaults. For example, slots [A, null, B] and name C return 1 and fill slot 1. It
		/// returns -1 for a null or empty name, a full table, or an exception. Callers that only
		/// look something up can therefore allocate as a side effect.
		/// </summary>
		private int GetCreateDataDefaultsIndexForFolder(string name)
		{
			try
			{
				if (name == null || name == String.Empty)
					return -1;

				for(int i=0; i < _tempFolderDataDefaults.Length; i++)
				{
					if (_tempFolderDataDefaults[i] != null && _tempFolderDataDefaults[i].FolderPath == name)
						return i;
				}
				//Not found, create one
				for(int i=0; i < _tempFolderDataDefaults.Length; i++)
				{
					if (_tempFolderDataDefaults[i] == null)
					{
						_tempFolderDataDefaults[i] = new FolderDataDefaults(name);
						return i;
					}
				}
				return -1; //no free slot left, shouldn't happen
			}
			catch(Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
				return -1;
			}
		}

		/// <summary>
		/// Requires a selection and a folder that resolves in Outlook; otherwise nothing happens.
		/// </summary>
		private void pbMonitoredFolderProperties_Click(object sender, System.EventArgs e)
		{
			try
			{
				if (lbMonitoredFolders.SelectedIndex < 0)
					return;
				string path = lbMonitoredFolders.SelectedItem.ToString();
				Outlook.MAPIFolder fldr = OfficeUI.GetFolderItemFromFolderPath(path);
				if (fldr == null)
					return;
				// The slot is created if missing, so the dialog always edits an entry that the
				// save in pbOk_Click will keep.
				int index = this.GetCreateDataDefaultsIndexForFolder(path);
				if (index >= 0)
				{
					// The dialog is given the slot's object and the resolved folder, so its result
					// belongs to the copy that OK later saves.
					FolderDefaults fd = new FolderDefaults(_tempFolderDataDefaults[index], fldr);
					fd.ShowDialog();
					fd.Dispose();
					// re-initialize the checkbox in case it was changed in the dialog
					cbAutoProcessFolder.Checked = _tempFolderDataDefaults[index].AutoProcess;
				}
			}
			catch(Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Colours follow the legend on the Processing Options page: dark red for a folder that
		/// cannot be found, blue for auto-processing, and black otherwise. Selected rows use light
		/// pink, light cyan and white instead, to stand out on the highlight. A missing folder
		/// outranks auto-processing. The folder is resolved in Outlook on every paint.
		/// </summary>
		private void lbMonitoredFolders_DrawItem(object sender, System.Windows.Forms.DrawItemEventArgs e)
		{
			try
			{
				if (e.Index < 0)
					return;

				string path = lbMonitoredFolders.Items[e.Index].ToString();

				int index = this.GetCreateDataDefaultsIndexForFolder(path);
				// Each drawn path is given a slot here if it had none; if none can be had, the row
				// is left unpainted.
				if (index < 0) { return; }

				lbMonitoredFolders.DrawMode = DrawMode.OwnerDrawFixed;
				Brush foreColor;

				//figure out what color it should be
				if ((e.State & DrawItemState.Selected) == DrawItemState.Selected)
				{
					foreColor = Brushes.White;
					if (OfficeUI.GetFolderItemFromFolderPath(path) == null) { foreColor = Brushes.LightPink; }
					else if (index >= 0 && _tempFolderDataDefaults[index].AutoProcess == true) { foreColor = Brushes.LightCyan; }
				}
				else
				{
					foreColor = Brushes.Black;
					if (OfficeUI.GetFolderItemFromFolderPath(path) == null) { foreColor = Brushes.DarkRed; }
					else if (index >= 0 && _tempFolderDataDefaults[index].AutoProcess == true) { foreColor = Brushes.Blue; }
				}

				e.DrawBackground();
				e.Graphics.DrawString(lbMonitoredFolders.Items[e.Index].ToString(), e.Font, foreColor, e.Bounds, StringFormat.GenericDefault); 
				e.DrawFocusRectangle();
			}
			catch(Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Changes stay in _tempStandardDataDefaults, so Cancel discards them.
		/// </summary>
		private void pbStdDefaults_Click(object sender, System.EventArgs e)
		{
			// A null folder makes the dialog edit the standard defaults. They are stored back only
			// by the save in pbOk_Click.
			FolderDefaults fd = new FolderDefaults(_tempStandardDataDefaults, null);
			fd.ShowDialog();
			fd.Dispose();
		}

		/// <summary>
		/// Hands back the cookie from the constructor's activation. The static context stays set
		/// for the next dialog.
		/// </summary>
		private void FormOptions_Closed(object sender, System.EventArgs e)
		{
			try
			{
				//try to restore it to us
				WSProcWrapper.WSDeactivateActCtx(XPVisualThemesContext, XPVisualThemesCookie);

			}
			catch(Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Ignored with no selection, which is the case while SetStateForMonitoredFoldersControls
		/// clears the box at startup.
		/// </summary>
		private void cbAutoProcessFolder_CheckedChanged(object sender, System.EventArgs e)
		{
			try
			{
				if (this.lbMonitoredFolders.SelectedIndex < 0)
					return;
				string path = lbMonitoredFolders.SelectedItem.ToString();
				int index = this.GetCreateDataDefaultsIndexForFolder(path);
				if (index >= 0)
				{
					// The change goes into the dialog's copy of the defaults, which OK saves.
					_tempFolderDataDefaults[index].AutoProcess = this.cbAutoProcessFolder.Checked;
				}
			}
			catch(Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}
		}

		/// <summary>
		/// Ctrl+Shift+W from anywhere in the dialog calls
		/// OfficeUI.DebugOnlyPlaceMsgPropsOptionOnMenu.
		/// </summary>
		private void FormOptions_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				if (e.Control && e.Shift && e.KeyCode == Keys.W)
					OfficeUI.DebugOnlyPlaceMsgPropsOptionOnMenu();
			}
			catch(Exception ex)
			{
				WSErrLog.ExceptionHandler(ex);
			}		
		}

		/// <summary>
		/// Only in restricted mode, and only after setup: the first user edit of the database name
		/// enables OK, since OK was disabled for that mode.
		/// </summary>
		private void tbPrimaryDataBase_TextChanged(object sender, System.EventArgs e)
		{
			if (!this.pbOk.Enabled && this.InitComplete && this.EditPrimaryDataBaseOnly)
			{
				this.pbOk.Enabled = true;
			}
		}

		private void labPNumPriorityHeader2_Click(object sender, System.EventArgs e)
		{
		
		}
	}
}
