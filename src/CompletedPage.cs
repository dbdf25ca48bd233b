/*
 * Shows the wizard's final page: on activation it fills the completion label from one of two
 * resource format strings chosen by Globals.executeType, inserting the update and rollback script
 * names, the new host name and the log file name, then leaves only the Cancel button enabled and
 * relabels it Close.
 */
using System.Windows.Forms;

namespace VelteTo
{
    public partial class CompletedPage : WizardPage
    {
        public CompletedPage()
        {
            InitializeComponent();
            actionText = "Completion";
        }

        public override void ActivatingPage(bool bNextButton)
        {
            if (Globals.executeType == Globals.ExecuteType.SaveScriptsOnly)
            {
                // script file only
                completedMessage.Text = string.Format(Properties.Resources.InfoStringExecuteComleteScriptOnly, "UpdateExchangeInternalNameScript.ps1", Globals.exchangeConfiguration.newHostname, "RollbackExchangeInternalNameScript.ps1", Globals.LogFile.FileName);
            }
            else
            {
                completedMessage.Text = string.Format(Properties.Resources.InfoStringExecuteCompleteUpdateExchange, Globals.exchangeConfiguration.newHostname, "RollbackExchangeInternalNameScript.ps1", "UpdateExchangeInternalNameScript.ps1", Globals.LogFile.FileName);
            }
            SetNextButtonText("Execute");
            SetCanelButtonText("Close");
            EnableBackButton(false);
            EnableNextButton(false);
            EnableCancelButton(true);
        }
    }
}
