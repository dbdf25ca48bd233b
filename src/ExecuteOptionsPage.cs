/*
 * Lets the user choose between only saving the scripts and also applying the change, storing the
 * choice in Globals.executeType when Next is pressed. A default is picked on activation only when
 * neither option is checked, so an earlier choice survives returning to the page.
 */
using System.Drawing;
using System.Windows.Forms;

namespace VelteTo
{
    public partial class ExecuteOptionsPage : WizardPage
    {
        public ExecuteOptionsPage()
        {
            InitializeComponent();
            actionText = "Run Options";
            bulletImage1.Image = Globals.bulletPoint;
            bulletImage2.Image = Globals.bulletPoint;
        }

        public override void ActivatingPage(bool bNextButton)
        {
            if (!updateOptionScriptsOnly.Checked && !updateOptionUpdateSystem.Checked)
            {
                // More than one server preselects the scripts-only option; otherwise the direct
                // update is preselected.
                if (Globals.exchangeConfiguration.serverList.Count > 1)
                    updateOptionScriptsOnly.Checked = true;
                else
                    updateOptionUpdateSystem.Checked = true;
            }

            base.ActivatingPage(bNextButton);
        }

        public override bool OnNextButton()
        {
            if (updateOptionScriptsOnly.Checked)
                Globals.executeType = Globals.ExecuteType.SaveScriptsOnly;
            else if (updateOptionUpdateSystem.Checked)
                Globals.executeType = Globals.ExecuteType.All;
            else
                return false;

            return true;
        }
    }
}
