/*
 * Lets the user pick a new host name and the settings to move to it, writing every choice into the
 * shared Globals.exchangeConfiguration. Typing in the combo box calls SetNewHostname at once so
 * the New URI column follows the text, and checking a row sets UpdateEnabled on the setting in
 * that row's Tag. OnNextButton checks the name and the selection, unchecks settings the name would
 * not change, and builds the update and rollback scripts. Any false return from OnNextButton keeps
 * the wizard on this page.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace VelteTo
{
    /// <summary>
    /// Wizard step where the user picks the new host name from the local server's certificate and
    /// chooses, per server, which settings to move to it. Next builds the update and rollback
    /// scripts.
    /// </summary>
    public partial class ConfigureSettingsPage : WizardPage
    {
        public ConfigureSettingsPage()
        {
            InitializeComponent();
            actionText = "Configure Settings";
            // These run after InitializeComponent so the resource strings replace the designer's
            // placeholder text.
            selectHostnameMessage.Text = Properties.Resources.InfoStringSelectNewHostnameMessage;
            settingListMessage.Text = Properties.Resources.InfoStringCASSettingListMessage;
        }

        /// <summary>
        /// Offers the host names of the local server's certificate, keeping what was typed before.
        /// </summary>
        public override void ActivatingPage(bool bNextButton)
        {
            // The text is saved before the item list is cleared so that a name the user typed or
            // picked survives a return to the page.
            string hostname = hostnameComboBox.Text;
            hostnameComboBox.Items.Clear();

            // Without a local server entry the list stays empty, but a name can still be typed.
            ExchangeServerInfo localServer = Globals.exchangeConfiguration.serverList.LocalMachineServerInfo;
            if (localServer != null)
            {
                foreach (string certificateHostname in localServer.Certificate.Hostnames)
                    hostnameComboBox.Items.Add(certificateHostname);
            }

            hostnameComboBox.Text = hostname;
            // The rows are rebuilt on each visit so their checks and New URIs match the
            // configuration.
            FillSettingList();
        }

        /// <summary>
        /// One checkable row per server and setting that has a URI; the row's Tag is the setting.
        /// </summary>
        private void FillSettingList()
        {
            settingListView.BeginUpdate();
            settingListView.Items.Clear();
            foreach (ExchangeServerInfo serverInfo in Globals.exchangeConfiguration.serverList)
            {
                foreach (ExchangeSettingInfo settingInfo in serverInfo.SettingsList)
                {
                    // OnNextButton skips disabled settings in the same way, so its checks cover
                    // exactly the rows shown here.
                    if (!settingInfo.Enabled)
                        continue;

                    ListViewItem item = new ListViewItem(serverInfo.Name);
                    // Both event handlers cast the Tag back to reach the setting behind a row.
                    item.Tag = settingInfo;
                    item.SubItems.Add(settingInfo.CommandInfo.displayName);
                    item.SubItems.Add(settingInfo.Uri);
                    item.SubItems.Add(settingInfo.NewUri);
                    item.Checked = settingInfo.UpdateEnabled;
                    settingListView.Items.Add(item);
                }
            }
            settingListView.EndUpdate();
        }

        private void hostnameComboBox_TextChanged(object sender, EventArgs e)
        {
            // Blank or all-space text leaves the configuration alone, and the result of
            // SetNewHostname is not checked here; OnNextButton checks it.
            if (hostnameComboBox.Text.Trim().Length > 0)
            {
                Globals.exchangeConfiguration.SetNewHostname(hostnameComboBox.Text.Trim());
                foreach (ListViewItem item in settingListView.Items)
                    item.SubItems[3].Text = ((ExchangeSettingInfo)item.Tag).NewUri;
            }
        }

        private void settingListView_ItemChecked(object sender, ItemCheckedEventArgs e)
        {
            if (e.Item.Tag != null)
                ((ExchangeSettingInfo)e.Item.Tag).UpdateEnabled = e.Item.Checked;
        }

        /// <summary>
        /// Each failure keeps the page. Settings that the new name would not change are unchecked
        /// and named in a warning.
        /// </summary>
        public override bool OnNextButton()
        {
            ExchangeConfiguration configuration = Globals.exchangeConfiguration;
            string hostname = hostnameComboBox.Text.Trim();

            if (hostname.Length == 0)
            {
                ShowErrorMessageBox(Properties.Resources.ErrorStringNoNeHostnameEntered);
                return false;
            }

            // A name such as "*.example.com" is refused as a wildcard.
            if (hostname.StartsWith("*"))
            {
                ShowWarningMessage(Properties.Resources.WarningStringWildcardNotAllowed);
                return false;
            }

            if (!configuration.SetNewHostname(hostname))
            {
                ShowErrorMessageBox(configuration.lastErrorInfo);
                return false;
            }

            List<ExchangeSettingInfo> unchangedSettings = new List<ExchangeSettingInfo>();
            bool anyChanging = false;
            bool anySelected = false;
            foreach (ExchangeServerInfo serverInfo in configuration.serverList)
            {
                foreach (ExchangeSettingInfo settingInfo in serverInfo.SettingsList)
                {
                    if (!settingInfo.Enabled)
                        continue;

                    // The comparison ignores case, so a NewUri that differs from Uri only in case
                    // counts as unchanged; an unchanged setting that is checked is collected for
                    // the warning.
                    if (!settingInfo.NewUri.Equals(settingInfo.Uri, StringComparison.OrdinalIgnoreCase))
                    {
                        anyChanging = true;
                        // Only settings that would change can make anySelected true, so unchecking
                        // the unchanged ones below cannot affect it.
                        anySelected |= settingInfo.UpdateEnabled;
                    }
                    else if (settingInfo.UpdateEnabled)
                        unchangedSettings.Add(settingInfo);
                }
            }

            if (!anyChanging)
            {
                // The list is refilled first so the user sees the New URIs that led to the error.
                FillSettingList();
                ShowErrorMessageBox(Properties.Resources.ErrorStringNoSettingsChanging);
                return false;
            }

            if (unchangedSettings.Count > 0)
            {
                string settingNames = "";
                foreach (ExchangeSettingInfo settingInfo in unchangedSettings)
                {
                    settingInfo.UpdateEnabled = false;
                    // Each skipped setting becomes an indented line such as "server: display name"
                    // in the warning, and the page still goes on.
                    settingNames += "\r\n    " + settingInfo.Server + ": " + settingInfo.CommandInfo.displayName;
                }
                ShowWarningMessage(string.Format(Properties.Resources.WarningStringSkippingUnchaningSettings, settingNames));
            }
            // The refill shows the settings that were just unchecked.
            FillSettingList();

            if (!anySelected)
            {
                ShowErrorMessageBox(Properties.Resources.ErrorStringNoSettingSelectForUpdate);
                return false;
            }

            if (configuration.exchangeVersion == ExchangeConfiguration.ExchangeVersions.Exchange2010)
            {
                string casArrayFqdn = configuration.CASArrayFqdn;
                // A null CAS array name skips the question, and answering No keeps the page.
                if (casArrayFqdn != null && !casArrayFqdn.Equals(hostname, StringComparison.OrdinalIgnoreCase))
                {
                    if (!ShowYesNoWarningMessage(string.Format(Properties.Resources.WarningStringNewHostnameCASArrayMismatch, casArrayFqdn, hostname)))
                        return false;
                }
            }

            // The || operator builds the rollback script only after the update script succeeds,
            // and lastErrorInfo comes from whichever one failed.
            if (!configuration.CreateUpdateScript() || !configuration.CreateRollbackScript())
            {
                ShowErrorMessageBox(configuration.lastErrorInfo);
                return false;
            }

            return true;
        }
    }
}
