using System;
using System.Drawing;
using System.Windows.Forms;

namespace VelteTo
{
    /// <summary>
    /// A small window beside the wizard, saying which issuer the server's certificate comes from.
    /// </summary>
    public partial class UpsaleForm : Form
    {
        public UpsaleForm(string issuerName)
        {
            InitializeComponent();
            this.BackgroundImage = Properties.Resources.UpsaleSkin;
            this.Text = Globals.appTitle;
            upsaleMessage.Text = string.Format("The certificate of your Exchange server was issued by:\r\n\r\n{0}\r\n\r\nand not by SyviTec.", issuerName);
        }

        /// <summary>
        /// Keeps the window beside the owner's right edge, level with its top.
        /// </summary>
        public void RepositionForm()
        {
            if (this.Owner != null)
                this.Location = new Point(this.Owner.Right, this.Owner.Top);
        }

        private void UpsaleForm_Load(object sender, EventArgs e)
        {
            RepositionForm();
        }

        private void closeButton_Click(object sender, EventArgs e)
        {
            this.Close();
        }
    }
}
