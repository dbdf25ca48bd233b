namespace VelteTo
{
    partial class EULAPage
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
            this.eulaText = new System.Windows.Forms.TextBox();
            this.acceptButton = new System.Windows.Forms.RadioButton();
            this.declineButton = new System.Windows.Forms.RadioButton();
            this.SuspendLayout();
            // 
            // eulaText
            // 
            this.eulaText.BackColor = System.Drawing.SystemColors.Window;
            this.eulaText.Location = new System.Drawing.Point(3, 3);
            this.eulaText.Multiline = true;
            this.eulaText.Name = "eulaText";
            this.eulaText.ReadOnly = true;
            this.eulaText.ScrollBars = System.Windows.Forms.ScrollBars.Vertical;
            this.eulaText.Size = new System.Drawing.Size(439, 290);
            this.eulaText.TabIndex = 0;
            // 
            // acceptButton
            // 
            this.acceptButton.AutoSize = true;
            this.acceptButton.Location = new System.Drawing.Point(6, 305);
            this.acceptButton.Name = "acceptButton";
            this.acceptButton.Size = new System.Drawing.Size(65, 17);
            this.acceptButton.TabIndex = 1;
            this.acceptButton.Text = "I accept";
            this.acceptButton.UseVisualStyleBackColor = true;
            this.acceptButton.CheckedChanged += new System.EventHandler(this.acceptButton_CheckedChanged);
            // 
            // declineButton
            // 
            this.declineButton.AutoSize = true;
            this.declineButton.Checked = true;
            this.declineButton.Location = new System.Drawing.Point(6, 328);
            this.declineButton.Name = "declineButton";
            this.declineButton.Size = new System.Drawing.Size(97, 17);
            this.declineButton.TabIndex = 2;
            this.declineButton.TabStop = true;
            this.declineButton.Text = "I do not accept";
            this.declineButton.UseVisualStyleBackColor = true;
            // 
            // EULAPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.declineButton);
            this.Controls.Add(this.acceptButton);
            this.Controls.Add(this.eulaText);
            this.Name = "EULAPage";
            this.Size = new System.Drawing.Size(445, 360);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        private System.Windows.Forms.TextBox eulaText;
        private System.Windows.Forms.RadioButton acceptButton;
        private System.Windows.Forms.RadioButton declineButton;
    }
}
