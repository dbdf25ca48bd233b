namespace VelteTo
{
    partial class ConfigureSettingsPage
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
            this.selectHostnameMessage = new System.Windows.Forms.Label();
            this.hostnameComboBox = new System.Windows.Forms.ComboBox();
            this.settingListMessage = new System.Windows.Forms.Label();
            this.settingListView = new System.Windows.Forms.ListView();
            this.serverColumn = new System.Windows.Forms.ColumnHeader();
            this.settingColumn = new System.Windows.Forms.ColumnHeader();
            this.uriColumn = new System.Windows.Forms.ColumnHeader();
            this.newUriColumn = new System.Windows.Forms.ColumnHeader();
            this.SuspendLayout();
            // 
            // selectHostnameMessage
            // 
            this.selectHostnameMessage.Location = new System.Drawing.Point(0, 0);
            this.selectHostnameMessage.Name = "selectHostnameMessage";
            this.selectHostnameMessage.Size = new System.Drawing.Size(445, 40);
            this.selectHostnameMessage.TabIndex = 0;
            this.selectHostnameMessage.Text = "Select the new host name.";
            // 
            // hostnameComboBox
            // 
            this.hostnameComboBox.Location = new System.Drawing.Point(3, 43);
            this.hostnameComboBox.Name = "hostnameComboBox";
            this.hostnameComboBox.Size = new System.Drawing.Size(300, 21);
            this.hostnameComboBox.TabIndex = 1;
            this.hostnameComboBox.TextChanged += new System.EventHandler(this.hostnameComboBox_TextChanged);
            // 
            // settingListMessage
            // 
            this.settingListMessage.Location = new System.Drawing.Point(0, 76);
            this.settingListMessage.Name = "settingListMessage";
            this.settingListMessage.Size = new System.Drawing.Size(445, 40);
            this.settingListMessage.TabIndex = 2;
            this.settingListMessage.Text = "Select the settings to change.";
            // 
            // settingListView
            // 
            this.settingListView.CheckBoxes = true;
            this.settingListView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.serverColumn,
            this.settingColumn,
            this.uriColumn,
            this.newUriColumn});
            this.settingListView.FullRowSelect = true;
            this.settingListView.Location = new System.Drawing.Point(3, 119);
            this.settingListView.Name = "settingListView";
            this.settingListView.Size = new System.Drawing.Size(439, 238);
            this.settingListView.TabIndex = 3;
            this.settingListView.UseCompatibleStateImageBehavior = false;
            this.settingListView.View = System.Windows.Forms.View.Details;
            this.settingListView.ItemChecked += new System.Windows.Forms.ItemCheckedEventHandler(this.settingListView_ItemChecked);
            // 
            // serverColumn
            // 
            this.serverColumn.Text = "Server";
            this.serverColumn.Width = 70;
            // 
            // settingColumn
            // 
            this.settingColumn.Text = "Setting";
            this.settingColumn.Width = 110;
            // 
            // uriColumn
            // 
            this.uriColumn.Text = "Current URI";
            this.uriColumn.Width = 200;
            // 
            // newUriColumn
            // 
            this.newUriColumn.Text = "New URI";
            this.newUriColumn.Width = 200;
            // 
            // ConfigureSettingsPage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.settingListView);
            this.Controls.Add(this.settingListMessage);
            this.Controls.Add(this.hostnameComboBox);
            this.Controls.Add(this.selectHostnameMessage);
            this.Name = "ConfigureSettingsPage";
            this.Size = new System.Drawing.Size(445, 360);
            this.ResumeLayout(false);

        }

        #endregion

        private System.Windows.Forms.Label selectHostnameMessage;
        private System.Windows.Forms.ComboBox hostnameComboBox;
        private System.Windows.Forms.Label settingListMessage;
        private System.Windows.Forms.ListView settingListView;
        private System.Windows.Forms.ColumnHeader serverColumn;
        private System.Windows.Forms.ColumnHeader settingColumn;
        private System.Windows.Forms.ColumnHeader uriColumn;
        private System.Windows.Forms.ColumnHeader newUriColumn;
    }
}
