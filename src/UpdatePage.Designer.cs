namespace VelteTo
{
    partial class UpdatePage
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
            this.introMessage = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // introMessage
            // 
            this.introMessage.Location = new System.Drawing.Point(-1, -1);
            this.introMessage.Name = "introMessage";
            this.introMessage.Size = new System.Drawing.Size(445, 53);
            this.introMessage.TabIndex = 0;
            this.introMessage.Text = "Press Execute to start.";
            // 
            // UpdatePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.introMessage);
            this.Name = "UpdatePage";
            this.Size = new System.Drawing.Size(445, 360);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label introMessage;
    }
}
