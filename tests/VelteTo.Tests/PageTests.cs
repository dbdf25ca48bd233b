/*
 * Builds the whole wizard on the UI thread, moves through its pages and clicks its buttons, while
 * the worker thread started in Sheet runs the commands the pages post. Ui's timer reads and
 * answers each message box the wizard opens, so tests assert on the texts gathered in ui.Messages
 * and set ui.Answer before the call that asks. Tests either step the sheet with MoveNextPage,
 * where the number of calls depends on the page order, or jump to a page with Stand.Show after
 * Stand.Analyzed has filled Globals.exchangeConfiguration. xUnit builds a new instance for each
 * test, and Dispose tears down the sheet, the worker and the timer after every one.
 */
using System;
using System.IO;
using System.Linq;
using System.Drawing;
using System.Windows.Forms;
using Xunit;

namespace VelteTo.Tests
{
    /// <summary>
    /// The pages as WizardSheet builds them, shown under Xvfb; the worker runs the commands they
    /// post against the stand-ins, and the wizard's message boxes are answered by Ui.
    /// </summary>
    public class PageTests : IDisposable
    {
        /// <summary>
        /// Created with the test instance, so its timer already answers boxes before any page opens
        /// one.
        /// </summary>
        Ui ui = new Ui();
        WizardSheet sheet;

        /// <summary>
        /// Images and the worker thread are set up before the sheet is built; tests compare page
        /// images by reference with Globals.greenCheck and the other Globals images.
        /// </summary>
        WizardSheet Sheet()
        {
            Globals.InitializeImages();
            Globals.InitializeWorkerThread();
            sheet = new WizardSheet();
            sheet.Show();
            return sheet;
        }

        /// <summary>
        /// The wizard's buttons are children of the sheet itself, found by control name.
        /// </summary>
        Button SheetButton(string name)
        {
            return (Button)sheet.Controls[name];
        }

        /// <summary>
        /// The sheet is disposed before the worker stops, and the timer goes last so boxes are
        /// still answered while pages close.
        /// </summary>
        public void Dispose()
        {
            if (sheet != null)
                sheet.Dispose();
            Globals.StopWorkerThread();
            ui.Dispose();
        }

        [Fact]
        public void WelcomeGoesOnOnlyWithASupportedExchange()
        {
            // The registry entry Stand writes makes DetermineExchangeVersion report Exchange 2010,
            // so the welcome text names it and Next reaches the license page without any message.
            Stand.Organization();
            WelcomePage welcome = Stand.Page<WelcomePage>(Sheet());
            Assert.Contains("Exchange 2010", welcome.Controls["welcomeMessage"].Text);
            SheetButton("nextButton").PerformClick();
            Assert.True(Stand.Page<EULAPage>(sheet).Visible);
            Assert.Empty(ui.Messages);

            // Forcing Unknown and then NotSupported makes OnNextButton refuse both times, each
            // with its own message, in that order.
            Globals.exchangeConfiguration.exchangeVersion = ExchangeConfiguration.ExchangeVersions.Unknown;
            Assert.False(welcome.OnNextButton());
            Globals.exchangeConfiguration.exchangeVersion = ExchangeConfiguration.ExchangeVersions.NotSupported;
            Assert.False(welcome.OnNextButton());
            Assert.Equal(new[] { Properties.Resources.ErrorStringWelcomeExchangeNotFound, Properties.Resources.ErrorStringWelcomeExhangeNotSupported }, ui.Messages);
        }

        [Fact]
        public void LicenseAgreementMustBeAcceptedToGoOn()
        {
            Stand.Organization();
            EULAPage eula = Stand.Page<EULAPage>(Sheet());
            sheet.MoveNextPage();
            Assert.Equal(Properties.Resources.EULA, eula.Controls["eulaText"].Text);
            // Next stays disabled and OnNextButton refuses until the license is accepted.
            Assert.False(SheetButton("nextButton").Enabled);
            Assert.False(eula.OnNextButton());

            ((RadioButton)eula.Controls["acceptButton"]).Checked = true;
            Assert.True(SheetButton("nextButton").Enabled);
            // Going back and forward activates the page again; the acceptance and the enabled Next
            // button must survive it.
            sheet.MovePrevPage();
            sheet.MoveNextPage();
            Assert.True(SheetButton("nextButton").Enabled);
            Assert.True(eula.OnNextButton());

            ((RadioButton)eula.Controls["declineButton"]).Checked = true;
            Assert.False(SheetButton("nextButton").Enabled);
        }

        [Fact]
        public void AnalyzeConnectsThenStopsAtThePermissionCheckOffWindows()
        {
            Stand.Organization();
            AnalyzePage analyze = Stand.Page<AnalyzePage>(Sheet());
            // Three steps from the welcome page reach the analysis page, which posts its commands;
            // WaitFor pumps the message loop until the first box appears.
            sheet.MoveNextPage();
            sheet.MoveNextPage();
            sheet.MoveNextPage();
            ui.WaitFor(() => ui.Messages.Count > 0);

            Assert.Equal(new[] { Properties.Resources.ErrorStringCurrentUserDNNotFound }, ui.Messages);
            // Connect succeeded and the permission check failed, so the analysis stops there: the
            // remaining read labels are shown but Next and Back stay disabled and only Cancel is
            // left.
            Assert.Same(Globals.greenCheck, ((PictureBox)analyze.Controls["exchangeConnectionImage"]).Image);
            Assert.Same(Globals.redLight, ((PictureBox)analyze.Controls["verifyPermissionsImage"]).Image);
            Assert.Contains(analyze.Controls.OfType<Label>(), label => label.Text == "Read OWAVirtualDirectory settings");
            Assert.False(SheetButton("nextButton").Enabled);
            Assert.False(SheetButton("backButton").Enabled);
            Assert.True(SheetButton("cancelButton").Enabled);
        }

        [Fact]
        public void ConfigureSettingsChecksTheNewHostnameAndBuildsTheScripts()
        {
            Stand.Organization();
            ExchangeConfiguration configuration = Stand.Analyzed();
            ConfigureSettingsPage page = Stand.Page<ConfigureSettingsPage>(Sheet());
            Stand.Show(sheet, page);
            ComboBox hostname = (ComboBox)page.Controls["hostnameComboBox"];
            ListView settings = (ListView)page.Controls["settingListView"];
            // The combo box offers the certificate's hostnames, and the list holds twelve rows for
            // the two servers' settings.
            Assert.Equal(new[] { "mail.corp.local", "localhost", "*.corp.local" }, hostname.Items.Cast<string>());
            Assert.Equal(12, settings.Items.Count);

            // An empty name, a wildcard and the current hostname are each refused, the last
            // because no setting would change; the three messages arrive in that order.
            foreach (string name in new[] { "", "*.corp.local", "mail.corp.local" })
            {
                hostname.Text = name;
                Assert.False(page.OnNextButton());
            }
            Assert.Equal(new[] { Properties.Resources.ErrorStringNoNeHostnameEntered, Properties.Resources.WarningStringWildcardNotAllowed,
                                 Properties.Resources.ErrorStringNoSettingsChanging }, ui.Messages);

            ui.Messages.Clear();
            // Yes answers the warning that the new hostname differs from the CAS array's FQDN;
            // typing localhost already updates the new-URL column of the rows.
            ui.Answer = DialogResult.Yes;
            hostname.Text = "localhost";
            Assert.Equal("https://localhost/owa", settings.Items[4].SubItems[3].Text);
            Assert.True(page.OnNextButton());
            Assert.Equal(new[] { string.Format(Properties.Resources.WarningStringNewHostnameCASArrayMismatch, "outlook.corp.local", "localhost") }, ui.Messages);
            // After acceptance both scripts exist: the update script uses the new URLs and the
            // rollback script the old ones, with quotes escaped by backticks.
            Assert.Contains("-InternalUrl `\"https://localhost/ecp`\"", configuration.updateScript);
            Assert.Contains("-InternalUrl `\"https://mail.corp.local/ecp`\"", configuration.rollbackScript);

            // No to the same warning keeps the page; unchecking every row turns off all updates,
            // and Next then reports that no setting is selected.
            ui.Answer = DialogResult.No;
            Assert.False(page.OnNextButton());
            foreach (ListViewItem item in settings.Items)
                item.Checked = false;
            Assert.False(configuration.IsCommandUpdateEnabled("ClientAccessServer"));
            Assert.False(page.OnNextButton());
            Assert.Equal(Properties.Resources.ErrorStringNoSettingSelectForUpdate, ui.Messages.Last());

            // CAS2's OAB URL is already the new one, so the page warns that it skips it (listing
            // server and command), turns off its update, unchecks its row and leaves it out of the
            // update script.
            Stand.Organization(text => text.Replace("CAS2\\OAB (Default Web Site)\" Server=\"CAS2\" InternalUrl=\"https://mail.corp.local/OAB\"",
                                                    "CAS2\\OAB (Default Web Site)\" Server=\"CAS2\" InternalUrl=\"https://localhost/OAB\""));
            configuration = Stand.Analyzed();
            Stand.Show(sheet, page);
            ui.Messages.Clear();
            ui.Answer = DialogResult.Yes;
            Assert.True(page.OnNextButton());
            Assert.Equal(string.Format(Properties.Resources.WarningStringSkippingUnchaningSettings, "\r\n    CAS2: OABVirtualDirectory"), ui.Messages[0]);
            Assert.False(configuration.serverList["CAS2"]["OABVirtualDirectory"].UpdateEnabled);
            Assert.False(settings.Items.Cast<ListViewItem>().Single(item => item.SubItems[2].Text == "https://localhost/OAB").Checked);
            Assert.DoesNotContain("CAS2\\OAB", configuration.updateScript);
        }

        [Fact]
        public void RunOptionsDefaultFollowsTheServerCount()
        {
            Stand.Organization();
            Stand.Analyzed();
            ExecuteOptionsPage options = Stand.Page<ExecuteOptionsPage>(Sheet());
            Stand.Show(sheet, options);
            // With two servers read, the default option is saving the scripts only; choosing to
            // update the system gives All.
            Assert.True(options.OnNextButton());
            Assert.Equal(Globals.ExecuteType.SaveScriptsOnly, Globals.executeType);
            ((RadioButton)options.Controls["updateOptionUpdateSystem"]).Checked = true;
            Assert.True(options.OnNextButton());
            Assert.Equal(Globals.ExecuteType.All, Globals.executeType);

            // A new configuration has read no servers, and activating a page for it defaults to
            // updating the system.
            Globals.exchangeConfiguration = new ExchangeConfiguration();
            ExecuteOptionsPage single = new ExecuteOptionsPage();
            single.ActivatingPage(true);
            Assert.True(((RadioButton)single.Controls["updateOptionUpdateSystem"]).Checked);
        }

        /// <summary>
        /// Prepares a run: new hostname, both scripts and the execute type, then shows the update
        /// page; Next reads Execute and the first press returns false, so the page stays put while
        /// the posted commands run.
        /// </summary>
        UpdatePage Update(Globals.ExecuteType executeType)
        {
            ExchangeConfiguration configuration = Globals.exchangeConfiguration;
            Assert.True(configuration.SetNewHostname("localhost"));
            Assert.True(configuration.CreateUpdateScript() && configuration.CreateRollbackScript());
            Globals.executeType = executeType;
            UpdatePage update = Stand.Page<UpdatePage>(Sheet());
            Stand.Show(sheet, update);
            Assert.Equal("Execute", SheetButton("nextButton").Text);
            Assert.False(update.OnNextButton());
            return update;
        }

        [Fact]
        public void UpdateSavesTheScriptsOnlyAndCompletes()
        {
            Stand.Organization();
            ExchangeConfiguration configuration = Stand.Analyzed();
            UpdatePage update = Update(Globals.ExecuteType.SaveScriptsOnly);
            Assert.Equal(Properties.Resources.InfoStringUpdateIntroMessageScriptOnly, update.Controls["introMessage"].Text);
            // Save-only finishes when Next is enabled again and labelled Next; it shows three
            // green checks and writes files identical to the two scripts.
            ui.WaitFor(() => SheetButton("nextButton").Enabled);

            Assert.Equal("Next >", SheetButton("nextButton").Text);
            Assert.Equal(3, update.Controls.OfType<PictureBox>().Count(image => image.Image == Globals.greenCheck));
            Assert.Equal(configuration.updateScript, File.ReadAllText(Globals.updateScriptFileName));
            Assert.Equal(configuration.rollbackScript, File.ReadAllText(Globals.rollbackScriptFileName));
            Assert.True(update.OnNextButton());
            Stand.Show(sheet, Stand.Page<CompletedPage>(sheet));
            Assert.Equal(string.Format(Properties.Resources.InfoStringExecuteComleteScriptOnly, Globals.updateScriptFileName, "localhost",
                                       Globals.rollbackScriptFileName, Globals.LogFile.FileName), Stand.Page<CompletedPage>(sheet).Controls["completedMessage"].Text);
            Assert.Empty(ui.Messages);

            // A second sheet in the same folder finds the script files already there; answering No
            // to the overwrite warning stops the run and leaves Next enabled.
            sheet.Dispose();
            ui.Answer = DialogResult.No;
            update = Stand.Page<UpdatePage>(Sheet());
            Stand.Show(sheet, update);
            Assert.False(update.OnNextButton());
            Assert.Equal(new[] { Properties.Resources.WarningStringScriptFileAlreadyExist }, ui.Messages);
            Assert.True(SheetButton("nextButton").Enabled);
        }

        [Fact]
        public void UpdateAppliesTheSettingsAndRecyclesWhereItCan()
        {
            // CAS2's pool record is moved before the analysis, so the settings are applied on both
            // servers but only the first pool is recycled: a warning rather than an error, ten
            // green checks, one yellow light, and Next still goes on.
            string data = Stand.Organization(text => text.Replace("IISAppPool Server=\"CAS2\"", "IISAppPool Server=\"CAS4\""));
            Stand.Analyzed();
            UpdatePage update = Update(Globals.ExecuteType.All);
            ui.WaitFor(() => SheetButton("nextButton").Enabled);

            Assert.Equal(new[] { Properties.Resources.WarningStringRecycleAppPools }, ui.Messages);
            Assert.Equal(new[] { "https://localhost/ecp", "https://localhost/ecp" }, Stand.Data(data, "ECPVirtualDirectory", "InternalUrl"));
            Assert.Equal(new[] { "1", "0" }, Stand.Data(data, "IISAppPool", "Recycles"));
            Assert.Equal(10, update.Controls.OfType<PictureBox>().Count(image => image.Image == Globals.greenCheck));
            Assert.Single(update.Controls.OfType<PictureBox>(), image => image.Image == Globals.yellowLight);
            Assert.True(update.OnNextButton());
        }

        [Fact]
        public void UpdateStopsAtAFailedSettingAndAsksForTheRollback()
        {
            string data = Stand.Organization();
            Stand.Analyzed();
            // The data is edited after the analysis, so updating OWA fails; the error and the
            // rollback warning are the only two boxes.
            File.WriteAllText(data, File.ReadAllText(data).Replace("CAS2\\owa", "CAS4\\owa"));
            UpdatePage update = Update(Globals.ExecuteType.All);
            ui.WaitFor(() => ui.Messages.Count == 2);

            Assert.StartsWith(string.Format(Properties.Resources.ErrorStringUpdateCommandSetting, "OWAVirtualDirectory"), ui.Messages[0]);
            Assert.Equal(Properties.Resources.WarningStringRollbackNeeded, ui.Messages[1]);
            Assert.Same(Globals.redLight, update.Controls.OfType<PictureBox>().Single(image => image.Image == Globals.redLight).Image);
            Assert.False(SheetButton("nextButton").Enabled);
            Assert.True(SheetButton("cancelButton").Enabled);
            // The run stops at the failed setting, one red light is shown, only Cancel is enabled,
            // and no pool is recycled.
            Assert.Equal(new[] { "0", "0" }, Stand.Data(data, "IISAppPool", "Recycles"));
        }

        [Fact]
        public void UpsaleWindowStaysBesideTheWizardAndNamesTheIssuer()
        {
            Stand.Organization();
            // The upsale window opens at the wizard's top-right corner, names the given issuer,
            // and follows the wizard when it moves.
            Sheet().Location = new Point(10, 10);
            sheet.ShowUpsaleWindow("CN=Corp Root CA");
            UpsaleForm upsale = Application.OpenForms.OfType<UpsaleForm>().Single();
            Assert.Contains("CN=Corp Root CA", upsale.Controls["upsaleMessage"].Text);
            Assert.Equal(new Point(sheet.Right, sheet.Top), upsale.Location);

            sheet.Location = new Point(40, 30);
            Assert.Equal(new Point(sheet.Right, sheet.Top), upsale.Location);
        }

        [Fact]
        public void CancelClosesTheWizard()
        {
            Stand.Organization();
            Sheet();
            // Cancel after one step closes and disposes the sheet.
            sheet.MoveNextPage();
            SheetButton("cancelButton").PerformClick();
            Assert.True(sheet.IsDisposed);
        }
    }
}
