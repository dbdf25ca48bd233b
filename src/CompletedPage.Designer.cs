namespace VelteTo
{
    partial class CompletedPage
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
            this.completedMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // completedMessage
            // 
            this.completedMessage.BackColor = System.Drawing.Color.Transparent;
            this.completedMessage.Location = new System.Drawing.Point(3, 12);
            this.completedMessage.Name = "completedMessage";
            this.completedMessage.Size = new System.Drawing.Size(440, 320);
            this.completedMessage.TabIndex = 0;
            this.completedMessage.Text = "All done";
            // 
            // CompletedPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.completedMessage);
            this.Name = "CompletedPage";
            this.Size = new System.Drawing.Size(450, 360);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label completedMessage;
    }
}
