/*
 * Shows a dialog listing each selected Outlook mail, contact and appointment item with its stored
 * sync and MAPI properties, one row per item and one column per property label. The constructor
 * captures the explorer's selection once, and every redisplay rebuilds the list from that captured
 * selection. The button actions clear an item's user properties and then redisplay. The two
 * break-link buttons stay hidden until a stored setting says otherwise or a hidden Ctrl key
 * sequence reveals them. A visual-theme activation context is activated in the constructor and
 * deactivated when the form closes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Microsoft.Office.Core;
using Microsoft.Office.Interop.Outlook;
using Redemption;

namespace PrineVio
{
	public class MsgProps : System.Windows.Forms.Form
	{
		private System.Windows.Forms.ListView	lvMsgProps;
		private System.Windows.Forms.Button		pbClose;
		private System.Windows.Forms.Button		pbBreakLinksForAll;
		private System.Windows.Forms.Button		pbBreakLinksForSelected;
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.Container components = null; 

		/// <summary>
		/// The selection captured at construction. Later refreshes and Break All Links use this
		/// snapshot, not whatever is selected in Outlook at that moment.
		/// </summary>
		private Microsoft.Office.Interop.Outlook.Selection CurrentSelection = null;
		private Microsoft.Office.Interop.Outlook.Explorer	CurrentExplorer = null;
		/// <summary>
		/// Progress through the Ctrl key sequence in MsgProps_KeyDown: 0 to 4 count correct keys so
		/// far, and -1 means the buttons are already revealed and keys are no longer tracked.
		/// </summary>
		private int KeyStroke = 0;

		/// <summary>
		/// Shared by every instance of the form. The constructor fills both values and
		/// MsgProps_Closed passes them back to deactivate the context.
		/// </summary>
		private static int XPVisualThemesContext = -1;
		private static int XPVisualThemesCookie = 0;

		public MsgProps()
		{
			// This must run first, because the steps below read and change the button fields it
			// creates.
			InitializeComponent();
			try
			{
				WSOffice.WSProcWrapper.InitActivationContexts(ref XPVisualThemesContext);
				WSOffice.WSProcWrapper.WSActivateActCtx(XPVisualThemesContext, ref XPVisualThemesCookie);

				// A stored true value shows the buttons at once. Otherwise they stay hidden until
				// the key sequence calls ShowBreakLinksPBs.
				if(RegData.ShowBreakLinksPBs)
					ShowBreakLinksPBs();
				else
				{
					this.pbBreakLinksForSelected.Enabled = false;
					this.pbBreakLinksForSelected.Visible = false;
					this.pbBreakLinksForAll.Enabled = false;
					this.pbBreakLinksForAll.Visible = false;
				}
				
				CurrentExplorer = Connect.applicationObject.ActiveExplorer();
				CurrentSelection = CurrentExplorer.Selection;
				DisplayCurrentSelection();
			}
			catch(System.Exception e)
			{
                // Any failure above is logged and the form is still built, so the list may be
                // empty or only partly filled.
                WSOffice.WSErrLog.ExceptionHandler(e);
			}
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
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
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(MsgProps));
			this.lvMsgProps = new System.Windows.Forms.ListView();
			this.pbClose = new System.Windows.Forms.Button();
			this.pbBreakLinksForAll = new System.Windows.Forms.Button();
			this.pbBreakLinksForSelected = new System.Windows.Forms.Button();
			this.SuspendLayout();
			// 
			// lvMsgProps
			// 
			this.lvMsgProps.AllowColumnReorder = true;
			this.lvMsgProps.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
				| System.Windows.Forms.AnchorStyles.Left) 
				| System.Windows.Forms.AnchorStyles.Right));
			this.lvMsgProps.FullRowSelect = true;
			this.lvMsgProps.GridLines = true;
			this.lvMsgProps.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
			this.lvMsgProps.Location = new System.Drawing.Point(12, 16);
			this.lvMsgProps.Name = "lvMsgProps";
			this.lvMsgProps.Size = new System.Drawing.Size(748, 308);
			this.lvMsgProps.TabIndex = 0;
			this.lvMsgProps.View = System.Windows.Forms.View.Details;
			this.lvMsgProps.DoubleClick += new System.EventHandler(this.lvMsgProps_DoubleClick);
			// 
			// pbClose
			// 
			this.pbClose.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
			this.pbClose.DialogResult = System.Windows.Forms.DialogResult.Cancel;
			this.pbClose.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbClose.Location = new System.Drawing.Point(685, 338);
			this.pbClose.Name = "pbClose";
			this.pbClose.TabIndex = 1;
			this.pbClose.Text = "Close";
			this.pbClose.Click += new System.EventHandler(this.pbClose_Click);
			// 
			// pbBreakLinksForAll
			// 
			this.pbBreakLinksForAll.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.pbBreakLinksForAll.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbBreakLinksForAll.Location = new System.Drawing.Point(206, 338);
			this.pbBreakLinksForAll.Name = "pbBreakLinksForAll";
			this.pbBreakLinksForAll.Size = new System.Drawing.Size(140, 23);
			this.pbBreakLinksForAll.TabIndex = 2;
			this.pbBreakLinksForAll.Text = "Break All Links";
			this.pbBreakLinksForAll.Click += new System.EventHandler(this.pbBreakLinksForAll_Click);
			// 
			// pbBreakLinksForSelected
			// 
			this.pbBreakLinksForSelected.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left);
			this.pbBreakLinksForSelected.FlatStyle = System.Windows.Forms.FlatStyle.System;
			this.pbBreakLinksForSelected.Location = new System.Drawing.Point(28, 338);
			this.pbBreakLinksForSelected.Name = "pbBreakLinksForSelected";
			this.pbBreakLinksForSelected.Size = new System.Drawing.Size(152, 23);
			this.pbBreakLinksForSelected.TabIndex = 3;
			this.pbBreakLinksForSelected.Text = "Break Links for Selected";
			this.pbBreakLinksForSelected.Click += new System.EventHandler(this.pbBreakLinksForSelected_Click);
			// 
			// MsgProps
			// 
			this.AcceptButton = this.pbClose;
			this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
			this.ClientSize = new System.Drawing.Size(776, 370);
			this.Controls.Add(this.pbBreakLinksForSelected);
			this.Controls.Add(this.pbBreakLinksForAll);
			this.Controls.Add(this.pbClose);
			this.Controls.Add(this.lvMsgProps);
			this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
			this.KeyPreview = true;
			this.Name = "MsgProps";
			this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
			this.Text = "WinSearch Email Status";
			this.KeyDown += new System.Windows.Forms.KeyEventHandler(this.MsgProps_KeyDown);
			this.Load += new System.EventHandler(this.MsgProps_Load);
			this.Closed += new System.EventHandler(this.MsgProps_Closed);
			this.ResumeLayout(false);

		}


        #endregion

		/// <summary>
		/// Adds seven fixed columns, then one column per entry in WSItemProps.Labels, so the column
		/// order matches the sub-item order each Process method writes. Each label column is titled
		/// with its index, e.g. label 6 becomes "&lt;label&gt; (6)" at 140 pixels. Index 0 is 160
		/// pixels wide and the rest are 70.
		/// </summary>
		private void SetupListViewDisplay()
		{
            try
            {
                this.lvMsgProps.Columns.Add("Name", 100, HorizontalAlignment.Left);
                // The width of 0 hides the EntryID column while its text stays in each row.
                this.lvMsgProps.Columns.Add("EntryID", 0, HorizontalAlignment.Left);
                this.lvMsgProps.Columns.Add("Email", 120, HorizontalAlignment.Left);
                this.lvMsgProps.Columns.Add("Date", 80, HorizontalAlignment.Left);
                this.lvMsgProps.Columns.Add("Subject", 100, HorizontalAlignment.Left);
                this.lvMsgProps.Columns.Add("Sync DB Info", 120, HorizontalAlignment.Left);
                this.lvMsgProps.Columns.Add("Sync as User", 100, HorizontalAlignment.Left);

                for (int i = 0; i < WSItemProps.Labels.Length; ++i)
                {
                    switch (i)
                    {
                        case 0:
                            this.lvMsgProps.Columns.Add(WSItemProps.Labels[i] + " (" + i.ToString() + ")", 160, HorizontalAlignment.Left);
                            break;
                        case 6:
                            this.lvMsgProps.Columns.Add(WSItemProps.Labels[i] + " (" + i.ToString() + ")", 140, HorizontalAlignment.Left);
                            break;
                        default:
                            this.lvMsgProps.Columns.Add(WSItemProps.Labels[i] + " (" + i.ToString() + ")", 70, HorizontalAlignment.Left);
                            break;
                    }
                }
            }
            catch (System.Exception e)
            {
                WSOffice.WSErrLog.ExceptionHandler(e);
            }
		}

		
		/// <summary>
		/// ListView.Clear removes the columns as well as the rows, so SetupListViewDisplay must run
		/// after it on every refresh or no columns would exist. Selected items that are not mail,
		/// contact or appointment items get no row.
		/// </summary>
		private void DisplayCurrentSelection()
		{
            try
            {
                this.lvMsgProps.Clear();
                SetupListViewDisplay();

                foreach (System.Object obj in CurrentSelection)
                {
                    if (obj is Microsoft.Office.Interop.Outlook.MailItem)
                        ProcessEmail((Microsoft.Office.Interop.Outlook.MailItem)obj);
                    else if (obj is Microsoft.Office.Interop.Outlook.ContactItem)
                        ProcessContact((Microsoft.Office.Interop.Outlook.ContactItem)obj);
                    else if (obj is Microsoft.Office.Interop.Outlook.AppointmentItem)
                        ProcessAppointment((Microsoft.Office.Interop.Outlook.AppointmentItem)obj);
                }
            }
            catch (System.Exception e)
            {
                WSOffice.WSErrLog.ExceptionHandler(e);
            }
		}

		/// <summary>
		/// Each row gets the seven fixed cells, then one cell per property label in label order.
		/// The row is added before its cells, so an exception part way leaves a row with fewer
		/// cells than columns.
		/// </summary>
		private void ProcessEmail(Microsoft.Office.Interop.Outlook.MailItem msg)
		{
            try
            {
                ListViewItem lvi = this.lvMsgProps.Items.Add(msg.SenderName);
                lvi.SubItems.Add(msg.EntryID);
                lvi.Tag = msg;
                lvi.SubItems.Add(WSParse.GetSenderstSMTPEmailAddr(msg));
                lvi.SubItems.Add(msg.ReceivedTime.ToShortDateString() + " " + msg.ReceivedTime.ToShortTimeString());
                lvi.SubItems.Add(msg.Subject);

                String syncDBInfo;
                String syncUserInfo;
                WSParse.GetMemoOnlyProperties(msg, out syncDBInfo, out syncUserInfo);
                lvi.SubItems.Add(syncDBInfo);
                lvi.SubItems.Add(syncUserInfo);


                for (int i = 0; i < WSItemProps.Labels.Length; ++i)
                {
                    // A null value becomes an empty cell, and an empty string skips translation,
                    // so every label still adds exactly one cell.
                    String sVal = WSParse.GetStringFromObjectsMAPIProperties(msg, i);
                    if (sVal == null)
                        sVal = String.Empty;
                    else if (sVal != string.Empty)
                    {
                        switch (i)
                        {
                            case WSItemProps.LastAction:
                                // Maps the stored number to a message, e.g. "2" becomes "Skipped,
                                // Potential Duplicate" and "7" becomes an empty cell. Text that is
                                // not a number makes Convert.ToInt32 throw, which ends this row at
                                // the catch below.
                                switch (Convert.ToInt32(sVal))
                                {
                                    case 0:
                                        sVal = "Created New Persons Record";
                                        break;
                                    case 1:
                                        sVal = "Attachments Added to Record";
                                        break;
                                    case 2:
                                        sVal = "Skipped, Potential Duplicate";
                                        break;
                                    case 3:
                                        sVal = "Skipped, No Resume Found";
                                        break;
                                    default:
                                        sVal = "";
                                        break;
                                }
                                break;
                            case WSItemProps.WSEntType:
                                sVal = WSOffice.WSEntityTypes.EntityTypeToLabel(sVal);
                                break;
                            case WSItemProps.SenderEntType:
                                sVal = WSOffice.WSEntityTypes.EntityTypeToLabel(sVal);
                                break;
                            default:
                                break;
                        }
                    }
                    lvi.SubItems.Add(sVal);
                }
            }
            catch (System.Exception e)
            {
                WSOffice.WSErrLog.ExceptionHandler(e);
            }
		}
		/// <summary>
		/// Follows the same cell layout as ProcessEmail. The Email cell is read through a
		/// Redemption SafeContactItem, the Date cell is the last modification time, and only the
		/// two entity-type values are translated. A stored last-action number is shown as is.
		/// </summary>
		private void ProcessContact(Microsoft.Office.Interop.Outlook.ContactItem ci)
		{
            try
            {
                ListViewItem lvi = this.lvMsgProps.Items.Add(ci.FullName);
                lvi.SubItems.Add(ci.EntryID);
                lvi.Tag = ci;

                SafeContactItem safe = new SafeContactItem();
                safe.Item = ci;
                lvi.SubItems.Add(WSParse.GetSMTPEmailAddrOfResolvableString(safe.Email1Address));
                safe = null;

                lvi.SubItems.Add(ci.LastModificationTime.ToShortDateString() + " " + ci.LastModificationTime.ToShortTimeString());
                lvi.SubItems.Add(ci.Subject);

                String syncDBInfo;
                String syncUserInfo;
                WSParse.GetMemoOnlyProperties(ci, out syncDBInfo, out syncUserInfo);
                lvi.SubItems.Add(syncDBInfo);
                lvi.SubItems.Add(syncUserInfo);

                for (int i = 0; i < WSItemProps.Labels.Length; ++i)
                {
                    String sVal = WSParse.GetStringFromObjectsMAPIProperties(ci, i);
                    if (sVal == null)
                        sVal = String.Empty;
                    else if (sVal != string.Empty)
                    {
                        switch (i)
                        {
                            case WSItemProps.WSEntType:
                                sVal = WSOffice.WSEntityTypes.EntityTypeToLabel(sVal);
                                break;
                            case WSItemProps.SenderEntType:
                                sVal = WSOffice.WSEntityTypes.EntityTypeToLabel(sVal);
                                break;
                            default:
                                break;
                        }
                    }
                    lvi.SubItems.Add(sVal);
                }
            }
            catch (System.Exception e)
            {
                WSOffice.WSErrLog.ExceptionHandler(e);
            }
		}

		/// <summary>
		/// Keeps the same cell layout as the other rows: the Name cell is always "Appt", the Email
		/// cell is left empty so later cells stay under their headings, and the Date cell is the
		/// start time.
		/// </summary>
		private void ProcessAppointment(Microsoft.Office.Interop.Outlook.AppointmentItem ai)
		{
            try
            {
                ListViewItem lvi = this.lvMsgProps.Items.Add("Appt");
                lvi.SubItems.Add(ai.EntryID);
                lvi.Tag = ai;
                lvi.SubItems.Add(String.Empty);
                lvi.SubItems.Add(ai.Start.ToShortDateString() + " " + ai.Start.ToShortTimeString());
                lvi.SubItems.Add(ai.Subject);

                String syncDBInfo;
                String syncUserInfo;
                WSParse.GetMemoOnlyProperties(ai, out syncDBInfo, out syncUserInfo);
                lvi.SubItems.Add(syncDBInfo);
                lvi.SubItems.Add(syncUserInfo);

                for (int i = 0; i < WSItemProps.Labels.Length; ++i)
                {
                    String sVal = WSParse.GetStringFromObjectsMAPIProperties(ai, i);
                    if (sVal == null)
                        sVal = String.Empty;
                    else if (sVal != string.Empty)
                    {
                        switch (i)
                        {
                            case WSItemProps.WSEntType:
                                sVal = WSOffice.WSEntityTypes.EntityTypeToLabel(sVal);
                                break;
                            case WSItemProps.SenderEntType:
                                sVal = WSOffice.WSEntityTypes.EntityTypeToLabel(sVal);
                                break;
                            default:
                                break;
                        }
                    }
                    lvi.SubItems.Add(sVal);
                }
            }
            catch (System.Exception e)
            {
                WSOffice.WSErrLog.ExceptionHandler(e);
            }
		}

		/// <summary>
		/// The form sets this button as its AcceptButton, so Enter also reaches this handler.
		/// </summary>
		private void pbClose_Click(object sender, System.EventArgs e)
		{
			this.Close();
		}

		/// <summary>
		/// Setting RegData.ShowBreakLinksPBs to true makes later instances show the buttons
		/// straight from the constructor.
		/// </summary>
		private void ShowBreakLinksPBs()
		{
			this.pbBreakLinksForSelected.Enabled = true;
			this.pbBreakLinksForSelected.Visible = true;
			this.pbBreakLinksForAll.Enabled = true;
			this.pbBreakLinksForAll.Visible = true;

			this.Update();
			RegData.ShowBreakLinksPBs = true;
		}

		/// <summary>
		/// Builds a lookup condition from the focused row's sixth cell, the "Sync DB Info" column,
		/// e.g. a cell of 42 gives "ID = 42". With no focused row, FocusedItem is null and the
		/// exception is logged.
		/// </summary>
		private void lvMsgProps_DoubleClick(object sender, System.EventArgs e)
		{
            try
            {
                int index = this.lvMsgProps.FocusedItem.Index;

                ListViewItem lvi = this.lvMsgProps.Items[index];
                String sID = lvi.SubItems[5].Text;
                WSParse.LookupSearchWhere("ID = " + sID);
            }
            catch (System.Exception ex)
            {
                WSOffice.WSErrLog.ExceptionHandler(ex);
            }
		
		}

		private void MsgProps_Load(object sender, System.EventArgs e)
		{
			
		}

		/// <summary>
		/// Deactivates the context using the values the constructor stored in the shared static
		/// fields.
		/// </summary>
		private void MsgProps_Closed(object sender, System.EventArgs e)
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

		/// <summary>
		/// Each row's Tag holds the Outlook item it shows, so properties are cleared on that item
		/// directly. Only selected rows are touched, and a refresh then rereads the captured
		/// selection to show the cleared values.
		/// </summary>
		private void pbBreakLinksForSelected_Click(object sender, System.EventArgs e)
		{
			object obj = null;
			try
			{
				foreach( ListViewItem TheItem in this.lvMsgProps.SelectedItems )
				{
					// Scrolls to each row and focuses it in turn as it is processed.
					TheItem.EnsureVisible();
					TheItem.Focused = true;

					// Each row holds the item it shows, whichever store that item is in.
					obj=TheItem.Tag;
					WSParse.NullOutAllUserPropertiesForObject(obj);
				}
				DisplayCurrentSelection();
			}
			catch(System.Exception ex)
			{
                WSOffice.WSErrLog.ExceptionHandler(ex);
			}
			finally
			{
				obj=null;
			}
		}
	
		/// <summary>
		/// Works on the captured selection itself rather than the list rows, so it also reaches
		/// selected items that were given no row, such as types other than mail, contacts and
		/// appointments.
		/// </summary>
		private void pbBreakLinksForAll_Click(object sender, System.EventArgs e)
		{
			try
			{
				foreach (System.Object obj in CurrentSelection)
				{
					WSParse.NullOutAllUserPropertiesForObject(obj);
				}
				DisplayCurrentSelection();
			}
			catch(System.Exception ex)
			{
                WSOffice.WSErrLog.ExceptionHandler(ex);
			}		
		}

		/// <summary>
		/// Advances KeyStroke only when the next expected key comes with Ctrl held: G, A, B, B, Y.
		/// Any other key, including a new press of Ctrl on its own, sends it back to 0. After Y it
		/// is set to -1, and this handler then does nothing further. Exceptions are discarded
		/// silently.
		/// </summary>
		private void MsgProps_KeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
		{
			try
			{
				if( KeyStroke >= 0 )
				{
					// Press cntl-g
					if( e.Control == true && e.KeyCode == System.Windows.Forms.Keys.G && KeyStroke == 0 )
						KeyStroke = 1;
					//... cntl-a
					else if( e.Control == true && e.KeyCode == System.Windows.Forms.Keys.A && KeyStroke == 1 )
						KeyStroke = 2;
					//...cntl-b
					else if( e.Control == true && e.KeyCode == System.Windows.Forms.Keys.B && KeyStroke == 2 )
						KeyStroke = 3;
					//...cntl-b
					else if( e.Control == true && e.KeyCode == System.Windows.Forms.Keys.B && KeyStroke == 3 )
						KeyStroke = 4;
					//...cntl-y
					else if( e.Control == true && e.KeyCode == System.Windows.Forms.Keys.Y && KeyStroke == 4 )
					{
						// Setting -1 first stops the sequence from being tracked or triggered
						// again on this form.
						KeyStroke = -1;
						ShowBreakLinksPBs();
					}
					else
						KeyStroke = 0;
					
				}
			}
			catch
			{
			}
		}
	}
}
