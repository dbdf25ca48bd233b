/*
 * Defines a wizard page listing the prerequisites the user should have finished before the tool
 * continues. The designer code lays it out as a heading, a bullet column, the list and a closing
 * note. The constructor then replaces the designer texts of the list and the bullets with resource
 * strings.
 */
using System.ComponentModel;
using System.Drawing;
using System.Text;
using System.Windows.Forms;

namespace VelteTo
{
    public class PrerequisitesPage : WizardPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label prereqList;
        private System.Windows.Forms.Label messageTop;
        private Label messageBottom;
        private Label prereqBullets;

        public PrerequisitesPage()
        {
            // Required designer variable.
            InitializeComponent();
            actionText = "Prerequisites";
            // The list resource is used as a format string with the Exchange admin role name as
            // its only argument, so the global configuration must exist before this page is
            // constructed.
            prereqList.Text = string.Format( Properties.Resources.InfoStringPrerequisitiesList, 
                Globals.exchangeConfiguration.ExchangeAdminRoleName );

            prereqBullets.Text = Properties.Resources.InfoStringPrerequisitiesBullets;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer's component container only when disposing is true, then lets
            // the base class release the rest.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PrerequisitesPage));
            this.prereqList = new System.Windows.Forms.Label();
            this.messageTop = new System.Windows.Forms.Label();
            this.messageBottom = new System.Windows.Forms.Label();
            this.prereqBullets = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // prereqList
            // 
            this.prereqList.BackColor = System.Drawing.Color.Transparent;
            this.prereqList.Location = new System.Drawing.Point(31, 40);
            this.prereqList.Name = "prereqList";
            this.prereqList.Size = new System.Drawing.Size(403, 277);
            this.prereqList.TabIndex = 1;
            this.prereqList.Text = resources.GetString("prereqList.Text");
            // 
            // messageTop
            // 
            this.messageTop.Location = new System.Drawing.Point(6, 0);
            this.messageTop.Name = "messageTop";
            this.messageTop.Size = new System.Drawing.Size(431, 27);
            this.messageTop.TabIndex = 2;
            this.messageTop.Text = "Before you continue, please review the following prerequisites. Each of these tas" +
                "ks should have already been completed before proceeding with this tool.";
            // 
            // messageBottom
            // 
            this.messageBottom.Location = new System.Drawing.Point(6, 327);
            this.messageBottom.Name = "messageBottom";
            this.messageBottom.Size = new System.Drawing.Size(439, 30);
            this.messageBottom.TabIndex = 3;
            this.messageBottom.Text = "If all of these steps have been completed, press Next to begin analyzing your curr" +
                "ent Exchange settings.";
            // 
            // prereqBullets
            // 
            this.prereqBullets.Location = new System.Drawing.Point(20, 42);
            this.prereqBullets.Name = "prereqBullets";
            this.prereqBullets.Size = new System.Drawing.Size(9, 271);
            this.prereqBullets.TabIndex = 4;
            this.prereqBullets.Text = "•";
            // 
            // PrerequisitesPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.prereqBullets);
            this.Controls.Add(this.messageBottom);
            this.Controls.Add(this.messageTop);
            this.Controls.Add(this.prereqList);
            this.Name = "PrerequisitesPage";
            this.Size = new System.Drawing.Size(445, 360);
            this.ResumeLayout(false);

        }
        #endregion
    }
}
