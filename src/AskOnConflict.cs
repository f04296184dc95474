/*
 * A small semi-transparent tool window that offers choices for one Outlook contact during
 * synchronization. It keeps the contact passed to its constructor and lets the user open the
 * matching database record, the contact's own form, or both. The constructor activates an
 * activation context kept in static fields, and the Closed handler deactivates it with the same
 * cookie, so the two must stay paired. The Cancel button is the form's CancelButton and carries
 * DialogResult.Cancel, so Escape or a click ends a modal showing with that result.
 */
using System;
using System.Drawing;
using System.ComponentModel;
using System.Windows.Forms;

using OfficeOutlook = Microsoft.Office.Interop.Outlook;
using SystemDiagnostics = System.Diagnostics;

using WSOffice;

namespace PrineVio
{
	/// <summary>
	/// Summary description for AskOnConflict.
	/// </summary>
	public class AskOnConflict : System.Windows.Forms.Form
	{
        /// <summary>
        /// Static, so every instance shares it; it stays -1 until InitActivationContexts fills it
        /// by reference.
        /// </summary>
        static int XPVisualThemesContext = -1;
        /// <summary>
        /// Cookie returned by activation, which the Closed handler passes back to deactivate the
        /// same context.
        /// </summary>
        static int XPVisualThemesCookie = 0;

        private System.Windows.Forms.Button pbCancel;
        private System.Windows.Forms.Button pbOpenCI;
        private System.Windows.Forms.Button pbPersonsForm;
        private System.Windows.Forms.Button pbOpenBoth;
        private System.Windows.Forms.Button pbOverwriteOutlook;
        private System.Windows.Forms.Button pbOverwriteDatabase;
        private System.Windows.Forms.Button pbMoveNoUpdate;
        private System.Windows.Forms.Button pbCopyUpdate;
        private System.Windows.Forms.Button pbSkip;

		/// <summary>
		/// Required designer variable.
		/// </summary>
        private System.ComponentModel.Container components = null;
        /// <summary>
        /// The contact in conflict, set only by the constructor and read by each lookup button.
        /// </summary>
        OfficeOutlook.ContactItem ci = null;
        /// <summary>
        /// Holds the inspector most recently displayed by the open buttons.
        /// </summary>
        OfficeOutlook.Inspector ins = null;

        public AskOnConflict(OfficeOutlook.ContactItem ci_in)
        {
            InitializeComponent();
            // A failure here is logged rather than thrown, so the form still opens and the contact
            // is still stored, only without the activated context.
            try
            {
                WSProcWrapper.InitActivationContexts(ref XPVisualThemesContext);
                WSProcWrapper.WSActivateActCtx(XPVisualThemesContext, ref XPVisualThemesCookie);
            }
            catch (Exception exc)
            {
                WSErrLog.ExceptionHandler(exc);
            }
            this.ci = ci_in;
        }

        /// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing && (components != null) )
			{
				components.Dispose();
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
            this.pbCancel = new System.Windows.Forms.Button();
            this.pbOpenCI = new System.Windows.Forms.Button();
            this.pbPersonsForm = new System.Windows.Forms.Button();
            this.pbOpenBoth = new System.Windows.Forms.Button();
            this.pbOverwriteOutlook = new System.Windows.Forms.Button();
            this.pbOverwriteDatabase = new System.Windows.Forms.Button();
            this.pbMoveNoUpdate = new System.Windows.Forms.Button();
            this.pbCopyUpdate = new System.Windows.Forms.Button();
            this.pbSkip = new System.Windows.Forms.Button();
            this.SuspendLayout();
            // 
            // pbCancel
            // 
            this.pbCancel.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
            this.pbCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.pbCancel.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbCancel.Location = new System.Drawing.Point(6, 200);
            this.pbCancel.Name = "pbCancel";
            this.pbCancel.Size = new System.Drawing.Size(156, 22);
            this.pbCancel.TabIndex = 0;
            this.pbCancel.Text = "&Cancel Synchronization";
            this.pbCancel.Click += new System.EventHandler(this.pbCancel_Click);
            // 
            // pbOpenCI
            // 
            this.pbOpenCI.BackColor = System.Drawing.Color.Transparent;
            this.pbOpenCI.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbOpenCI.Location = new System.Drawing.Point(6, 8);
            this.pbOpenCI.Name = "pbOpenCI";
            this.pbOpenCI.Size = new System.Drawing.Size(156, 22);
            this.pbOpenCI.TabIndex = 1;
            this.pbOpenCI.Text = "Open C&ontact Form";
            this.pbOpenCI.Click += new System.EventHandler(this.pbOpenCI_Click);
            // 
            // pbPersonsForm
            // 
            this.pbPersonsForm.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbPersonsForm.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.pbPersonsForm.Location = new System.Drawing.Point(6, 32);
            this.pbPersonsForm.Name = "pbPersonsForm";
            this.pbPersonsForm.Size = new System.Drawing.Size(156, 22);
            this.pbPersonsForm.TabIndex = 2;
            this.pbPersonsForm.Text = "Open Person\'s Form";
            this.pbPersonsForm.Click += new System.EventHandler(this.pbPersonsForm_Click);
            // 
            // pbOpenBoth
            // 
            this.pbOpenBoth.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbOpenBoth.Location = new System.Drawing.Point(6, 56);
            this.pbOpenBoth.Name = "pbOpenBoth";
            this.pbOpenBoth.Size = new System.Drawing.Size(156, 22);
            this.pbOpenBoth.TabIndex = 3;
            this.pbOpenBoth.Text = "Open Both Records";
            this.pbOpenBoth.Click += new System.EventHandler(this.pbOpenBoth_Click);
            // 
            // pbOverwriteOutlook
            // 
            this.pbOverwriteOutlook.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbOverwriteOutlook.Location = new System.Drawing.Point(6, 80);
            this.pbOverwriteOutlook.Name = "pbOverwriteOutlook";
            this.pbOverwriteOutlook.Size = new System.Drawing.Size(156, 22);
            this.pbOverwriteOutlook.TabIndex = 4;
            this.pbOverwriteOutlook.Text = "Overwrite Outlook";
            this.pbOverwriteOutlook.Click += new System.EventHandler(this.pbOverwriteOutlook_Click);
            // 
            // pbOverwriteDatabase
            // 
            this.pbOverwriteDatabase.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbOverwriteDatabase.Location = new System.Drawing.Point(6, 104);
            this.pbOverwriteDatabase.Name = "pbOverwriteDatabase";
            this.pbOverwriteDatabase.Size = new System.Drawing.Size(156, 22);
            this.pbOverwriteDatabase.TabIndex = 5;
            this.pbOverwriteDatabase.Text = "Overwrite Database";
            this.pbOverwriteDatabase.Click += new System.EventHandler(this.pbOverwriteDatabase_Click);
            // 
            // pbMoveNoUpdate
            // 
            this.pbMoveNoUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbMoveNoUpdate.Location = new System.Drawing.Point(6, 152);
            this.pbMoveNoUpdate.Name = "pbMoveNoUpdate";
            this.pbMoveNoUpdate.Size = new System.Drawing.Size(156, 22);
            this.pbMoveNoUpdate.TabIndex = 6;
            this.pbMoveNoUpdate.Text = "Move to Conflicts Folder";
            this.pbMoveNoUpdate.Click += new System.EventHandler(this.pbMoveNoUpdate_Click);
            // 
            // pbCopyUpdate
            // 
            this.pbCopyUpdate.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbCopyUpdate.Location = new System.Drawing.Point(6, 176);
            this.pbCopyUpdate.Name = "pbCopyUpdate";
            this.pbCopyUpdate.Size = new System.Drawing.Size(156, 22);
            this.pbCopyUpdate.TabIndex = 7;
            this.pbCopyUpdate.Text = "Copy to Conflicts && Update";
            // 
            // pbSkip
            // 
            this.pbSkip.FlatStyle = System.Windows.Forms.FlatStyle.Flat;
            this.pbSkip.Location = new System.Drawing.Point(6, 128);
            this.pbSkip.Name = "pbSkip";
            this.pbSkip.Size = new System.Drawing.Size(156, 22);
            this.pbSkip.TabIndex = 8;
            this.pbSkip.Text = "Skip this Record";
            this.pbSkip.Click += new System.EventHandler(this.pbSkip_Click);
            // 
            // AskOnConflict
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.BackColor = System.Drawing.Color.FromArgb(((System.Byte)(224)), ((System.Byte)(224)), ((System.Byte)(224)));
            this.CancelButton = this.pbCancel;
            this.ClientSize = new System.Drawing.Size(176, 230);
            this.ControlBox = false;
            this.Controls.Add(this.pbSkip);
            this.Controls.Add(this.pbCopyUpdate);
            this.Controls.Add(this.pbMoveNoUpdate);
            this.Controls.Add(this.pbOverwriteDatabase);
            this.Controls.Add(this.pbOverwriteOutlook);
            this.Controls.Add(this.pbOpenBoth);
            this.Controls.Add(this.pbPersonsForm);
            this.Controls.Add(this.pbOpenCI);
            this.Controls.Add(this.pbCancel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            this.MaximizeBox = false;
            this.Name = "AskOnConflict";
            this.Opacity = 0.75D;
            this.ShowInTaskbar = false;
            this.Text = "AskOnConflict";
            this.Closed += new System.EventHandler(this.AskOnConflict_Closed);
            this.ResumeLayout(false);
        }

        private void pbPersonsForm_Click(object sender, System.EventArgs e)
        {
            try
            {
                // Open has to come before the lookup; the finally block closes WSParse even when
                // the lookup throws, so each click starts and ends its own session.
                WSParse.Open();
                WSParse.LookupDBRecordForObject(this.ci);
            }
            catch (Exception exc)
            {
                WSErrLog.ExceptionHandler(exc);
            }
            finally
            {
                WSParse.Close();
            }
        }

        private void pbOpenBoth_Click(object sender, System.EventArgs e)
        {
            try
            {
                WSParse.Open();
                WSParse.LookupDBRecordForObject(this.ci);
                // Display(false) shows the contact form modelessly, so this dialog stays usable
                // while the form is open.
                this.ins = this.ci.GetInspector;
                this.ins.Display(false);
            }
            catch (Exception exc)
            {
                WSErrLog.ExceptionHandler(exc);
            }
            finally
            {
                WSParse.Close();
            }
        }

        private void pbOpenCI_Click(object sender, System.EventArgs e)
        {
            try
            {
                WSParse.Open();
                WSParse.LookupDBRecordForObject(this.ci);
                this.ins = this.ci.GetInspector;
                this.ins.Display(false);
            }
            catch (Exception exc)
            {
                WSErrLog.ExceptionHandler(exc);
            }
            finally
            {
                WSParse.Close();
            }
        }

        private void pbSkip_Click(object sender, System.EventArgs e)
        {
        }

        private void pbCancel_Click(object sender, System.EventArgs e)
        {
        }

        private void pbOverwriteOutlook_Click(object sender, System.EventArgs e)
        {
        }

        private void pbMoveNoUpdate_Click(object sender, System.EventArgs e)
        {
        }

        private void pbOverwriteDatabase_Click(object sender, System.EventArgs e)
        {
        }

        #endregion

        private void AskOnConflict_Closed(object sender, System.EventArgs e)
        {
            try
            {
                // Uses the static context and cookie set by the constructor; any error is logged
                // so closing still completes.
                WSProcWrapper.WSDeactivateActCtx(XPVisualThemesContext, XPVisualThemesCookie);
            }
            catch (Exception exc)
            {
                WSErrLog.ExceptionHandler(exc);
            }
        }
    }
}
