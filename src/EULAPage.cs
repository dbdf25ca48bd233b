using System;
using System.Windows.Forms;

namespace VelteTo
{
    public partial class EULAPage : WizardPage
    {
        public EULAPage()
        {
            InitializeComponent();
            actionText = "License Agreement";
            eulaText.Text = Properties.Resources.EULA;
        }

        /// <summary>
        /// Next is enabled only while the agreement is accepted, also when the page is shown again.
        /// </summary>
        public override void ActivatingPage(bool bNextButton)
        {
            EnableNextButton(acceptButton.Checked);
        }

        public override bool OnNextButton()
        {
            return acceptButton.Checked;
        }

        private void acceptButton_CheckedChanged(object sender, EventArgs e)
        {
            EnableNextButton(acceptButton.Checked);
        }
    }
}
