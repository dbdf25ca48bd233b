namespace VelteTo
{
    partial class ExecuteOptionsPage
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ExecuteOptionsPage));
            this.updateOptionScriptsOnly = new System.Windows.Forms.RadioButton();
            this.updateOptionUpdateSystem = new System.Windows.Forms.RadioButton();
            this.updateScriptFileName = new System.Windows.Forms.Label();
            this.updateScriptInfo = new System.Windows.Forms.Label();
            this.pageOverview = new System.Windows.Forms.Label();
            this.rollbackScriptInfo = new System.Windows.Forms.Label();
            this.rollbackScriptName = new System.Windows.Forms.Label();
            this.bulletImage1 = new System.Windows.Forms.PictureBox();
            this.bulletImage2 = new System.Windows.Forms.PictureBox();
            this.updateOptionsInfo = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.bulletImage1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.bulletImage2)).BeginInit();
            this.SuspendLayout();
            // 
            // updateOptionScriptsOnly
            // 
            this.updateOptionScriptsOnly.AutoSize = true;
            this.updateOptionScriptsOnly.ImageAlign = System.Drawing.ContentAlignment.TopLeft;
            this.updateOptionScriptsOnly.Location = new System.Drawing.Point(9, 232);
            this.updateOptionScriptsOnly.Name = "updateOptionScriptsOnly";
            this.updateOptionScriptsOnly.Size = new System.Drawing.Size(377, 17);
            this.updateOptionScriptsOnly.TabIndex = 3;
            this.updateOptionScriptsOnly.TabStop = true;
            this.updateOptionScriptsOnly.Text = "Create the scripts only.  I want to review the update script and run it myself.";
            this.updateOptionScriptsOnly.UseVisualStyleBackColor = true;
            // 
            // updateOptionUpdateSystem
            // 
            this.updateOptionUpdateSystem.AutoSize = true;
            this.updateOptionUpdateSystem.Location = new System.Drawing.Point(9, 257);
            this.updateOptionUpdateSystem.Name = "updateOptionUpdateSystem";
            this.updateOptionUpdateSystem.Size = new System.Drawing.Size(357, 17);
            this.updateOptionUpdateSystem.TabIndex = 4;
            this.updateOptionUpdateSystem.TabStop = true;
            this.updateOptionUpdateSystem.Text = "Update my Exchange settings for me and save the scripts as backups.";
            this.updateOptionUpdateSystem.UseVisualStyleBackColor = true;
            // 
            // updateScriptFileName
            // 
            this.updateScriptFileName.AutoSize = true;
            this.updateScriptFileName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.updateScriptFileName.Location = new System.Drawing.Point(25, 27);
            this.updateScriptFileName.Name = "updateScriptFileName";
            this.updateScriptFileName.Size = new System.Drawing.Size(236, 13);
            this.updateScriptFileName.TabIndex = 5;
            this.updateScriptFileName.Text = "UpdateExchangeInternalNameScript.ps1";
            // 
            // updateScriptInfo
            // 
            this.updateScriptInfo.Location = new System.Drawing.Point(25, 45);
            this.updateScriptInfo.Name = "updateScriptInfo";
            this.updateScriptInfo.Size = new System.Drawing.Size(390, 39);
            this.updateScriptInfo.TabIndex = 6;
            this.updateScriptInfo.Text = "This script can be used to modify your Exchange settings to the domain you have selected.";
            // 
            // pageOverview
            // 
            this.pageOverview.AutoSize = true;
            this.pageOverview.Location = new System.Drawing.Point(0, 0);
            this.pageOverview.Name = "pageOverview";
            this.pageOverview.Size = new System.Drawing.Size(442, 13);
            this.pageOverview.TabIndex = 7;
            this.pageOverview.Text = "This tool will create two PowerShell scripts that can be run to modify your Exchange settings.";
            // 
            // rollbackScriptInfo
            // 
            this.rollbackScriptInfo.Location = new System.Drawing.Point(25, 102);
            this.rollbackScriptInfo.Name = "rollbackScriptInfo";
            this.rollbackScriptInfo.Size = new System.Drawing.Size(398, 39);
            this.rollbackScriptInfo.TabIndex = 9;
            this.rollbackScriptInfo.Text = "After your Exchange settings have been modified to the domain you have selected, you can run this script to rollback Exchange to your previous settings if needed.";
            // 
            // rollbackScriptName
            // 
            this.rollbackScriptName.AutoSize = true;
            this.rollbackScriptName.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.rollbackScriptName.Location = new System.Drawing.Point(25, 84);
            this.rollbackScriptName.Name = "rollbackScriptName";
            this.rollbackScriptName.Size = new System.Drawing.Size(245, 13);
            this.rollbackScriptName.TabIndex = 8;
            this.rollbackScriptName.Text = "RollbackExchangeInternalNameScript.ps1";
            // 
            // bulletImage1
            // 
            this.bulletImage1.BackColor = System.Drawing.Color.Transparent;
            this.bulletImage1.Location = new System.Drawing.Point(9, 30);
            this.bulletImage1.Name = "bulletImage1";
            this.bulletImage1.Size = new System.Drawing.Size(10, 9);
            this.bulletImage1.TabIndex = 15;
            this.bulletImage1.TabStop = false;
            // 
            // bulletImage2
            // 
            this.bulletImage2.BackColor = System.Drawing.Color.Transparent;
            this.bulletImage2.Location = new System.Drawing.Point(9, 87);
            this.bulletImage2.Name = "bulletImage2";
            this.bulletImage2.Size = new System.Drawing.Size(10, 9);
            this.bulletImage2.TabIndex = 16;
            this.bulletImage2.TabStop = false;
            // 
            // updateOptionsInfo
            // 
            this.updateOptionsInfo.Location = new System.Drawing.Point(0, 153);
            this.updateOptionsInfo.Name = "updateOptionsInfo";
            this.updateOptionsInfo.Size = new System.Drawing.Size(445, 69);
            this.updateOptionsInfo.TabIndex = 17;
            this.updateOptionsInfo.Text = resources.GetString("updateOptionsInfo.Text");
            // 
            // ExecuteOptionsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.updateOptionsInfo);
            this.Controls.Add(this.bulletImage2);
            this.Controls.Add(this.bulletImage1);
            this.Controls.Add(this.rollbackScriptInfo);
            this.Controls.Add(this.rollbackScriptName);
            this.Controls.Add(this.pageOverview);
            this.Controls.Add(this.updateScriptInfo);
            this.Controls.Add(this.updateScriptFileName);
            this.Controls.Add(this.updateOptionUpdateSystem);
            this.Controls.Add(this.updateOptionScriptsOnly);
            this.Margin = new System.Windows.Forms.Padding(0);
            this.Name = "ExecuteOptionsPage";
            this.Size = new System.Drawing.Size(445, 360);
            ((System.ComponentModel.ISupportInitialize)(this.bulletImage1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.bulletImage2)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.RadioButton updateOptionScriptsOnly;
        private System.Windows.Forms.RadioButton updateOptionUpdateSystem;
        private System.Windows.Forms.Label updateScriptFileName;
        private System.Windows.Forms.Label updateScriptInfo;
        private System.Windows.Forms.Label pageOverview;
        private System.Windows.Forms.Label rollbackScriptInfo;
        private System.Windows.Forms.Label rollbackScriptName;
        private System.Windows.Forms.PictureBox bulletImage1;
        private System.Windows.Forms.PictureBox bulletImage2;
        private System.Windows.Forms.Label updateOptionsInfo;
    }
}
