/*
 * Runs a wizard page that checks an existing server configuration through a fixed chain of
 * asynchronous PowerShell commands and shows one status icon per step. On first activation the
 * page builds its step rows, then StartNextStep advances the commandState enum and posts the
 * command for that state. Worker notifications arrive through AsyncCommandNotification, which uses
 * GetDisplayInfo to find the row for the current state and sets its icon. Each completed step
 * starts the next one, until the chain ends. At the end the page either reports a fatal error or
 * logs the configuration and re-enables navigation, so the commandState order and the row list
 * must stay in step.
 */
using System;
using System.Collections.Generic;
using System.Management.Automation.Runspaces;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing;
using System.Data;

namespace VelteTo
{
     public class AnalyzePage : WizardPage
    {
        /// <summary>
        /// Ties one analysis step to its label and status icon, so a notification can be routed to
        /// the row it should update.
        /// </summary>
        private class StepDisplayInfo
        {
            public string commandName;
            public Label commandLabel;
            public PictureBox commandImage;
            /// <summary>
            /// State during which this row is active. Several rows can share ReadCommandSettings,
            /// and for those commandName tells them apart.
            /// </summary>
            public CommandState commandStateType;
            public StepDisplayInfo(string cmdName, Label labelCtrl, PictureBox imageCtrl, CommandState stateType)
            {
                commandName = cmdName;
                commandLabel = labelCtrl;
                commandImage = imageCtrl;
                commandStateType = stateType;
            }
        }

        /// <summary>
        /// Declaration order is the execution order, because StartNextStep moves forward with ++.
        /// Reordering members changes which command runs next, and Completed must stay last.
        /// </summary>
        private enum CommandState
        {
            None,
            Connect,
            VerifyUserPermissions,
            ReadCommandSettings,
            ReadCertificateSettings,
            ReadCASArraySettings,
            Completed
        }

        /// <summary>
        /// Starts at None, the default, which is what lets ActivatingPage and OnNextButton start
        /// the chain. Once it has advanced, the analysis does not restart on this page instance.
        /// </summary>
        private CommandState commandState;
        /// <summary>
        /// Keeps CreateCommandDisplayList from running twice, which would add duplicate dynamic
        /// controls and rows.
        /// </summary>
        private bool displayIntialized;

        /// <summary>
        /// Rows in on-screen order. GetDisplayInfo returns the first row matching the current
        /// state, so order matters for rows that share a state.
        /// </summary>
        private List<StepDisplayInfo> stepDisplayList;

        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label exchangeConnection;
        private System.Windows.Forms.Label certificateSettings;
        private System.Windows.Forms.Label casAarraySettings;
        private System.Windows.Forms.PictureBox exchangeConnectionImage;
        private System.Windows.Forms.PictureBox casAarraySettingsImage;
        private System.Windows.Forms.PictureBox certificateSettingsImage;
        private System.Windows.Forms.Label introMessage;
        private System.Windows.Forms.Label postAnalyzeMessage;
        private System.Windows.Forms.PictureBox verifyPermissionsImage;
        private System.Windows.Forms.Label verifyPermissions;

        public AnalyzePage()
        {
            InitializeComponent();

            // Text the wizard shows for this page.
            this.actionText = "Analyze Exchange";
            this.introMessage.Text = Properties.Resources.InfoStringAnalyzeIntroMessage;
        }

        /// <summary>
        /// Stacks the step rows top to bottom starting from exchangeConnection's designer position,
        /// and puts each icon 20 pixels to the left of its label. One row per entry in commandList
        /// is created at run time. The CAS array row is added only for
        /// ExchangeVersions.Exchange2010; for other versions it is hidden, matching the state
        /// StartNextStep skips.
        /// </summary>
        private void CreateCommandDisplayList()
        {
            this.stepDisplayList = new List<StepDisplayInfo>();
            int xPos;
            int yPos;

            Label commandLabel;
            PictureBox commandImage;

            xPos = this.exchangeConnection.Location.X;
            yPos = this.exchangeConnection.Location.Y;
            this.exchangeConnectionImage.Location = new Point(xPos - 20, yPos);
            this.exchangeConnectionImage.Image = Globals.blankLight;
            // With the designer label at Y 58 and height 13, the next row starts at 58 + 13 + 13 =
            // 84.
            yPos += this.exchangeConnection.Size.Height + 13;
            this.stepDisplayList.Add(new StepDisplayInfo("ExchangeConnect", this.exchangeConnection,
                                                         this.exchangeConnectionImage, CommandState.Connect));

            this.verifyPermissions.Location = new Point(xPos, yPos);
            this.verifyPermissions.Size = this.exchangeConnection.Size;
            this.verifyPermissionsImage.Location = new Point(xPos - 20, yPos);
            this.verifyPermissionsImage.Size = this.exchangeConnectionImage.Size;
            this.verifyPermissionsImage.Image = Globals.blankLight;
            this.stepDisplayList.Add(new StepDisplayInfo("ExchangeVerifyUserPermissions", this.verifyPermissions,
                                                         this.verifyPermissionsImage, CommandState.VerifyUserPermissions));
            // From Y 84 this gives 84 + 13 + 13 = 110, where the first dynamic command row goes.
            yPos += this.verifyPermissions.Size.Height + 13;

            // An empty commandList adds no rows here. The ReadCommandSettings state is still
            // posted by StartNextStep.
            for (int i = 0; i < Globals.exchangeConfiguration.commandList.Count; i++)
            {
                commandLabel = new Label();
                commandLabel.AutoSize = true;
                commandLabel.Location = new Point(xPos, yPos);
                // The label Name is the command name, and GetDisplayInfo matches notifier.step
                // against the commandName stored in the row, not against this Name.
                commandLabel.Name = Globals.exchangeConfiguration.commandList[i].commandName;
                commandLabel.Size = this.exchangeConnection.Size;
                commandLabel.TabStop = false;
                commandLabel.Text = "Read " + Globals.exchangeConfiguration.commandList[i].displayName + " settings";
                this.Controls.Add(commandLabel);

                commandImage = new PictureBox();
                commandImage.BackColor = System.Drawing.Color.Transparent;
                commandImage.Location = new Point(xPos - 20, yPos);
                commandImage.Name = Globals.exchangeConfiguration.commandList[i].commandName + "Image";
                commandImage.Size = this.exchangeConnectionImage.Size;
                commandImage.TabStop = false;
                commandImage.Image = Globals.blankLight;
                this.Controls.Add(commandImage);

                this.stepDisplayList.Add(new StepDisplayInfo(Globals.exchangeConfiguration.commandList[i].commandName,
                                                             commandLabel, commandImage, CommandState.ReadCommandSettings));
                // Dynamic rows use a 15-pixel gap, so with height 13 rows land at 110, 138, 166
                // and so on.
                yPos += commandLabel.Size.Height + 15;
            }

            this.certificateSettings.Location = new Point(xPos, yPos);
            this.certificateSettings.Size = this.exchangeConnection.Size;
            this.certificateSettingsImage.Location = new Point(xPos - 20, yPos);
            this.certificateSettingsImage.Size = this.exchangeConnectionImage.Size;
            this.certificateSettingsImage.Image = Globals.blankLight;
            this.stepDisplayList.Add(new StepDisplayInfo("ExchangeReadCertificateSettings", this.certificateSettings,
                                                         this.certificateSettingsImage, CommandState.ReadCertificateSettings));
            yPos += this.certificateSettings.Size.Height + 13;

            // This check must agree with the skip in StartNextStep. Otherwise a row would exist
            // with no command, or a command would run with no row.
            if (Globals.exchangeConfiguration.exchangeVersion == ExchangeConfiguration.ExchangeVersions.Exchange2010)
            {
                this.casAarraySettings.Location = new Point(xPos, yPos);
                this.casAarraySettings.Size = this.exchangeConnection.Size;
                this.casAarraySettingsImage.Location = new Point(xPos - 20, yPos);
                this.casAarraySettingsImage.Size = this.exchangeConnectionImage.Size;
                this.casAarraySettingsImage.Image = Globals.blankLight;
                this.stepDisplayList.Add(new StepDisplayInfo("ExchangeReadCASArraySettings", this.casAarraySettings,
                                                             this.casAarraySettingsImage, CommandState.ReadCASArraySettings));
                yPos += this.casAarraySettings.Size.Height + 13;
            }
            else
            {
                this.casAarraySettings.Visible = false;
                this.casAarraySettingsImage.Visible = false;
            }
        }

        /// <summary>
        /// Builds the rows on the first activation, whichever direction it came from. Analysis
        /// starts only while commandState is None, and all buttons are disabled first so the user
        /// cannot leave mid-run.
        /// </summary>
        public override void ActivatingPage(bool bNextButton)
        {
            if (!this.displayIntialized)
            {
                this.CreateCommandDisplayList();
                this.displayIntialized = true;
            }

            if (this.commandState == CommandState.None)
            {
                EnableBackButton(false);
                EnableNextButton(false);
                EnableCancelButton(false);

                StartNextStep();
            }
        }

        /// <summary>
        /// While the analysis has not started, Next starts it and returns false so the wizard stays
        /// on this page. After that, Next is allowed.
        /// </summary>
        public override bool OnNextButton()
        {
            if (this.commandState == CommandState.None)
            {
                EnableBackButton(false);
                EnableNextButton(false);
                EnableCancelButton(false);

                StartNextStep();
                return false;
            }

            return true;
        }

        /// <summary>
        /// Finds the row for the current state. For ReadCommandSettings, the row must also match
        /// notifier.step, ignoring case. Returns null when nothing matches.
        /// </summary>
        private StepDisplayInfo GetDisplayInfo(PSWorkerCommandNotifier commandNotifier)
        {
            foreach (StepDisplayInfo displayInfo in stepDisplayList)
            {
                if ((this.commandState == displayInfo.commandStateType) &&
                    ((this.commandState != CommandState.ReadCommandSettings) ||
                     displayInfo.commandName.Equals(commandNotifier.step, StringComparison.OrdinalIgnoreCase)))
                {
                    return displayInfo;
                }
            }
            return null;
        }

        protected override void AsyncCommandNotification(PSWorkerCommandNotifier commandNotifier)
        {
            StepDisplayInfo stepDisplay = GetDisplayInfo(commandNotifier);

            // A failure turns the row red and stops the chain. StartNextStep is not called, so the
            // state stays on the failed step.
            if (commandNotifier.CommandFailed)
            {
                stepDisplay.commandImage.Image = Globals.redLight;
                HandleFatalError(commandNotifier);
            }
            else if (commandNotifier.startingStep)
            {
                stepDisplay.commandImage.Image = Properties.Resources.Waiting;
            }
            else
            {
                // Runs on every successful certificate-step notification, before the icon is
                // chosen.
                if (this.commandState == CommandState.ReadCertificateSettings)
                {
                    // We need to recored certificate issuer no matter right color
                    CheckCertificateIssuer();
                }

                // The certificate row shows a warning instead of a green check whenever
                // certificateStatus is anything but OK. Other steps always turn green on success.
                if ((this.commandState == CommandState.ReadCertificateSettings) &&
                    (Globals.exchangeConfiguration.certificateStatus != ExchangeConfiguration.CertificateStatus.OK))
                {
                    stepDisplay.commandImage.Image = Globals.warning16x16;
                }
                else
                {
                    stepDisplay.commandImage.Image = Globals.greenCheck;
                }

                // Notifications that are neither failures, starts nor completions only refresh the
                // icon. The chain advances only on completed.
                if (commandNotifier.completed)
                {
                    // StartNextStep returns false once the state reaches Completed, so this block
                    // runs once, after the last step.
                    if (!StartNextStep())
                    {
                        Globals.LogFile.AppendEvent(string.Format("CAS check: {0}-{1}",
                            Globals.exchangeConfiguration.serverList.Count,
                            Globals.exchangeConfiguration.casServerList.Count));

                        // For example, 3 servers with 2 in casServerList is treated as a fatal
                        // mixed-environment error. Equal counts let the wizard continue.
                        if ((Globals.exchangeConfiguration.serverList.Count != Globals.exchangeConfiguration.casServerList.Count))
                        {
                            HandleFatalError(new ErrorInfo(Properties.Resources.ErrorStringMixedExchangeEnvironments));
                        }
                        else
                        {
                            LogCurrentConfiguration();
                            this.postAnalyzeMessage.Text = Properties.Resources.InfoStringPostAnalyzeMessage;
                            this.postAnalyzeMessage.Visible = true;
                            if (Globals.exchangeConfiguration.certificateStatus != ExchangeConfiguration.CertificateStatus.OK)
                            {
                                CreateAndDisplayCertificateWarningMessage();
                            }

                            // Navigation turned off in ActivatingPage or OnNextButton is turned
                            // back on only on this success path.
                            SetNextButtonText("Next >");
                            EnableBackButton(true);
                            EnableNextButton(true);
                            EnableCancelButton(true);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Advances one state and posts the matching command with this page as the receiver of its
        /// notifications. Returns false when no step is left. For versions other than
        /// ExchangeVersions.Exchange2010, ReadCertificateSettings goes directly to Completed.
        /// </summary>
        private bool StartNextStep()
        {
            commandState++;

            if ((Globals.exchangeConfiguration.exchangeVersion != ExchangeConfiguration.ExchangeVersions.Exchange2010) &&
                (commandState == CommandState.ReadCASArraySettings))
                commandState++;

            // Completed posts nothing. The caller uses false to run the end-of-analysis checks.
            if (commandState == CommandState.Completed)
            {
                return false;
            }
            else
            {
                switch (commandState)
                {
                    case CommandState.Connect :
                        Globals.PostAsyncPSCommand("ExchangeConnect", this);
                        break;

                    case CommandState.VerifyUserPermissions:
                        Globals.PostAsyncPSCommand("ExchangeVerifyUserPermissions", this);
                        break;

                    case CommandState.ReadCommandSettings:
                        Globals.PostAsyncPSCommand("ExchangeReadCommandSettings", this);
                        break;

                    case CommandState.ReadCertificateSettings:
                        Globals.PostAsyncPSCommand("ExchangeReadCertificateSettings", this);
                        break;

                    case CommandState.ReadCASArraySettings:
                        Globals.PostAsyncPSCommand("ExchangeReadCASArraySettings", this);
                        break;
                }
            }

            return true;
        }

        private void HandleFatalError(PSWorkerCommandNotifier commandNotifier)
        {
            HandleFatalError(commandNotifier.errorInfo);
        }

        /// <summary>
        /// Logs whatever configuration was collected, then leaves only Cancel enabled, so the user
        /// can close the wizard but cannot go forward or back.
        /// </summary>
        private void HandleFatalError(ErrorInfo errorInfo)
        {
            LogCurrentConfiguration();

            EnableBackButton(false);
            EnableNextButton(false);
            EnableCancelButton(true);

            ShowErrorMessageBox(errorInfo);
        }

        /// <summary>
        /// Puts a link just right of the certificate label's current size. It then calls the click
        /// handler directly, so the warning appears at once and can be shown again from the link.
        /// </summary>
        private void CreateAndDisplayCertificateWarningMessage()
        {
            LinkLabel warningLink;

            // Create the actual link control
            warningLink = new LinkLabel();
            warningLink.AutoSize = true;
            warningLink.Location = new Point(certificateSettings.Location.X + certificateSettings.Size.Width + 5,
                                             certificateSettings.Location.Y);
            warningLink.Name = "certWarningLink";
            warningLink.TabStop = true;
            warningLink.Text = "moreinfo...";
            warningLink.LinkClicked += new LinkLabelLinkClickedEventHandler(this.CertWarningLink_LinkClicked);
            this.Controls.Add(warningLink);

            // Trigger the event to show msg box right away
            CertWarningLink_LinkClicked(null, null);
        }

        /// <summary>
        /// Shows the warning text for the certificate status. OK, or any status not listed here,
        /// shows nothing. The sender and event arguments are not used, which is why the direct call
        /// with nulls works.
        /// </summary>
        private void CertWarningLink_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            if (Globals.exchangeConfiguration.certificateStatus == ExchangeConfiguration.CertificateStatus.Unknown)
            {
                ShowWarningMessage(Properties.Resources.WarningStringCertificateStatusUnknown);
            }
            else if (Globals.exchangeConfiguration.certificateStatus == ExchangeConfiguration.CertificateStatus.NotConfigured)
            {
                ShowWarningMessage(Properties.Resources.WarningStringCertificateStatusNotConfigured);
            }
            else if (Globals.exchangeConfiguration.certificateStatus == ExchangeConfiguration.CertificateStatus.Mismatch)
            {
                ShowWarningMessage(Properties.Resources.WarningStringCertificateStatusMismatch);
            }
            else if (Globals.exchangeConfiguration.certificateStatus == ExchangeConfiguration.CertificateStatus.Exchange2007Warning)
            {
                ShowWarningMessage(Properties.Resources.WarningStringCertificateExchange2007Warning);
            }
        }

        /// <summary>
        /// Counts servers whose certificate has a thumbprint and returns early as soon as an issuer
        /// contains the fixed text, ignoring case. Otherwise it opens the wizard's upsale window,
        /// passing the issuer last read in the loop.
        /// </summary>
        private void CheckCertificateIssuer()
        {
            string issuerName = String.Empty;
            int certificateCount = 0;

            foreach (ExchangeServerInfo serverInfo in Globals.exchangeConfiguration.serverList)
            {
                if (serverInfo.Certificate.Thumbprint.Length > 0)
                    certificateCount++;

                issuerName = serverInfo.Certificate.IssuerName;
                // An empty issuer never matches and does not end the loop.
                if (issuerName.Length > 0 && issuerName.ToUpper().IndexOf("SYVITEC") >= 0)
                {
                    return;
                }
            }

            // Show up sale message only when there is at least certificate set in Exchange server
            if (certificateCount > 0)
                this.wizardSheet.ShowUpsaleWindow(issuerName);

        }

        /// <summary>
        /// Writes one log section with certificates for every server, then every server's settings,
        /// then the client access arrays, each with an eight-space indent.
        /// </summary>
        private void LogCurrentConfiguration()
        {
            Globals.LogFile.StartSection("CurrentConfiguartionDump");

            Globals.LogFile.AppendLine("    Certificates:");
            foreach (ExchangeServerInfo serverInfo in Globals.exchangeConfiguration.serverList)
            {
                serverInfo.Certificate.LogCertificateInfo(serverInfo.Name, "        ");
            }

            Globals.LogFile.AppendLine("    Settings:");
            foreach (ExchangeServerInfo serverInfo in Globals.exchangeConfiguration.serverList)
            {
                foreach (ExchangeSettingInfo settingInfo in serverInfo.SettingsList)
                {
                    settingInfo.LogSettingInfo("        ");
                }
            }

            if (Globals.exchangeConfiguration.casArrayList.Count == 0)
            {
                Globals.LogFile.AppendLine("    ClientAccessArrays: <none>");
            }
            else
            {
                Globals.LogFile.AppendLine("    ClientAccessArrays:");
                foreach (ExchangeCASArrayInfo arrayInfo in Globals.exchangeConfiguration.casArrayList)
                {
                    arrayInfo.LogArrayInfo("        ");
                    // When the list holds more than one entry, a blank line is appended after each
                    // entry except the first in the list.
                    if ((Globals.exchangeConfiguration.casArrayList.Count > 1) &&
                        (Globals.exchangeConfiguration.casArrayList[0] != arrayInfo))
                    {
                        Globals.LogFile.AppendLine("");
                    }
                }
            }

            Globals.LogFile.EndSection();
        }

        /// <summary>
        /// Releases designer components along with the base control. Dynamically added row controls
        /// are in Controls and are disposed by the base.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Designer layout. CreateCommandDisplayList later moves every row except
        /// exchangeConnection, so these positions matter only for that first row.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(AnalyzePage));
            this.exchangeConnection = new System.Windows.Forms.Label();
            this.certificateSettings = new System.Windows.Forms.Label();
            this.casAarraySettings = new System.Windows.Forms.Label();
            this.exchangeConnectionImage = new System.Windows.Forms.PictureBox();
            this.casAarraySettingsImage = new System.Windows.Forms.PictureBox();
            this.certificateSettingsImage = new System.Windows.Forms.PictureBox();
            this.introMessage = new System.Windows.Forms.Label();
            this.postAnalyzeMessage = new System.Windows.Forms.Label();
            this.verifyPermissionsImage = new System.Windows.Forms.PictureBox();
            this.verifyPermissions = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.exchangeConnectionImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.casAarraySettingsImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.certificateSettingsImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.verifyPermissionsImage)).BeginInit();
            this.SuspendLayout();
            // 
            // exchangeConnection
            // 
            this.exchangeConnection.AutoSize = true;
            this.exchangeConnection.Location = new System.Drawing.Point(124, 58);
            this.exchangeConnection.Name = "exchangeConnection";
            this.exchangeConnection.Size = new System.Drawing.Size(110, 13);
            this.exchangeConnection.TabIndex = 0;
            this.exchangeConnection.Text = "Connect to Exchange";
            // 
            // certificateSettings
            // 
            this.certificateSettings.AutoSize = true;
            this.certificateSettings.Location = new System.Drawing.Point(133, 187);
            this.certificateSettings.Name = "certificateSettings";
            this.certificateSettings.Size = new System.Drawing.Size(170, 13);
            this.certificateSettings.TabIndex = 1;
            this.certificateSettings.Text = "Read ExchangeCertificate settings";
            // 
            // casAarraySettings
            // 
            this.casAarraySettings.AutoSize = true;
            this.casAarraySettings.Location = new System.Drawing.Point(124, 136);
            this.casAarraySettings.Name = "casAarraySettings";
            this.casAarraySettings.Size = new System.Drawing.Size(160, 13);
            this.casAarraySettings.TabIndex = 2;
            this.casAarraySettings.Text = "Read ClientAccessArray settings";
            // 
            // exchangeConnectionImage
            // 
            this.exchangeConnectionImage.BackColor = System.Drawing.Color.Transparent;
            this.exchangeConnectionImage.Location = new System.Drawing.Point(100, 58);
            this.exchangeConnectionImage.Name = "exchangeConnectionImage";
            this.exchangeConnectionImage.Size = new System.Drawing.Size(16, 15);
            this.exchangeConnectionImage.TabIndex = 3;
            this.exchangeConnectionImage.TabStop = false;
            // 
            // casAarraySettingsImage
            // 
            this.casAarraySettingsImage.BackColor = System.Drawing.Color.Transparent;
            this.casAarraySettingsImage.Location = new System.Drawing.Point(100, 136);
            this.casAarraySettingsImage.Name = "casAarraySettingsImage";
            this.casAarraySettingsImage.Size = new System.Drawing.Size(16, 15);
            this.casAarraySettingsImage.TabIndex = 4;
            this.casAarraySettingsImage.TabStop = false;
            // 
            // certificateSettingsImage
            // 
            this.certificateSettingsImage.BackColor = System.Drawing.Color.Transparent;
            this.certificateSettingsImage.Location = new System.Drawing.Point(100, 185);
            this.certificateSettingsImage.Name = "certificateSettingsImage";
            this.certificateSettingsImage.Size = new System.Drawing.Size(16, 15);
            this.certificateSettingsImage.TabIndex = 5;
            this.certificateSettingsImage.TabStop = false;
            // 
            // introMessage
            // 
            this.introMessage.Location = new System.Drawing.Point(-1, -1);
            this.introMessage.Name = "introMessage";
            this.introMessage.Size = new System.Drawing.Size(445, 53);
            this.introMessage.TabIndex = 6;
            this.introMessage.Text = resources.GetString("introMessage.Text");
            // 
            // postAnalyzeMessage
            // 
            this.postAnalyzeMessage.Location = new System.Drawing.Point(-1, 328);
            this.postAnalyzeMessage.Name = "postAnalyzeMessage";
            this.postAnalyzeMessage.Size = new System.Drawing.Size(445, 31);
            this.postAnalyzeMessage.TabIndex = 7;
            this.postAnalyzeMessage.Text = "The analysis of your current configuration is complete.  Press Next to view your " +
                "current configuration and to select the domain name you will want to use from yo" +
                "ur certificate.";
            this.postAnalyzeMessage.Visible = false;
            // 
            // verifyPermissionsImage
            // 
            this.verifyPermissionsImage.BackColor = System.Drawing.Color.Transparent;
            this.verifyPermissionsImage.Location = new System.Drawing.Point(100, 83);
            this.verifyPermissionsImage.Name = "verifyPermissionsImage";
            this.verifyPermissionsImage.Size = new System.Drawing.Size(16, 15);
            this.verifyPermissionsImage.TabIndex = 9;
            this.verifyPermissionsImage.TabStop = false;
            // 
            // verifyPermissions
            // 
            this.verifyPermissions.AutoSize = true;
            this.verifyPermissions.Location = new System.Drawing.Point(124, 83);
            this.verifyPermissions.Name = "verifyPermissions";
            this.verifyPermissions.Size = new System.Drawing.Size(129, 13);
            this.verifyPermissions.TabIndex = 8;
            this.verifyPermissions.Text = "Verify Access Permissions";
            // 
            // AnalyzePage
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.Transparent;
            this.Controls.Add(this.verifyPermissionsImage);
            this.Controls.Add(this.verifyPermissions);
            this.Controls.Add(this.postAnalyzeMessage);
            this.Controls.Add(this.introMessage);
            this.Controls.Add(this.certificateSettingsImage);
            this.Controls.Add(this.casAarraySettingsImage);
            this.Controls.Add(this.exchangeConnectionImage);
            this.Controls.Add(this.casAarraySettings);
            this.Controls.Add(this.certificateSettings);
            this.Controls.Add(this.exchangeConnection);
            this.Name = "AnalyzePage";
            this.Size = new System.Drawing.Size(445, 360);
            ((System.ComponentModel.ISupportInitialize)(this.exchangeConnectionImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.casAarraySettingsImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.certificateSettingsImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.verifyPermissionsImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }
}
