using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace VelteTo
{
    /// <summary>
    /// Wizard step that checks the new host name in DNS, saves both scripts and, when the user
    /// chose to update Exchange, applies each chosen setting and recycles the Autodiscover app
    /// pools. The steps run one at a time with a status image beside each, as on AnalyzePage.
    /// </summary>
    public partial class UpdatePage : WizardPage
    {
        private class StepDisplayInfo
        {
            public string commandName;
            public Label commandLabel;
            public PictureBox commandImage;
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
        /// The declared order is the order the steps run in; the worker command of each is in
        /// stateCommands. Only an update of Exchange runs the steps after SaveRollbackScript.
        /// </summary>
        private enum CommandState
        {
            None,
            VerifyNewHostnameDNSRecord,
            SaveUpdateScript,
            SaveRollbackScript,
            ReConnect,
            UpdateCommandSettings,
            RecycleIISAppPools,
            Completed
        }

        private static readonly string[] stateCommands = { null, "VerifyNewHostnameDNSRecord", "SaveUpdateScript",
            "SaveRollbackScript", "ExchangeReConnect", "ExchangeUpdateCommandSettings", "RecycleIISAppPools" };

        private CommandState commandState;
        private List<StepDisplayInfo> stepDisplayList = new List<StepDisplayInfo>();

        public UpdatePage()
        {
            InitializeComponent();
            actionText = "Update Exchange";
        }

        /// <summary>
        /// Until the steps start, the rows follow the run option and the settings chosen.
        /// </summary>
        public override void ActivatingPage(bool bNextButton)
        {
            if (Globals.executeType == Globals.ExecuteType.All)
                introMessage.Text = Properties.Resources.InfoStringUpdateIntroMessageAll;
            else
                introMessage.Text = Properties.Resources.InfoStringUpdateIntroMessageScriptOnly;

            if (commandState == CommandState.None)
                CreateCommandDisplayList();

            SetNextButtonText("Execute");
        }

        private void CreateCommandDisplayList()
        {
            foreach (StepDisplayInfo displayInfo in stepDisplayList)
            {
                displayInfo.commandLabel.Dispose();
                displayInfo.commandImage.Dispose();
            }
            stepDisplayList.Clear();

            AddStep("VerifyNewHostnameDNSRecord", "Look up " + Globals.exchangeConfiguration.newHostname + " in DNS", CommandState.VerifyNewHostnameDNSRecord);
            AddStep("SaveUpdateScript", "Save " + Globals.updateScriptFileName, CommandState.SaveUpdateScript);
            AddStep("SaveRollbackScript", "Save " + Globals.rollbackScriptFileName, CommandState.SaveRollbackScript);

            if (Globals.executeType == Globals.ExecuteType.All)
            {
                AddStep("ExchangeReConnect", "Connect to Exchange", CommandState.ReConnect);
                // One row for each command that is changed on any server, matched to the
                // notifier's step by its name.
                foreach (ExchangeCommandInfo commandInfo in Globals.exchangeConfiguration.commandList)
                {
                    if (Globals.exchangeConfiguration.IsCommandUpdateEnabled(commandInfo.commandName))
                        AddStep(commandInfo.commandName, "Update " + commandInfo.displayName + " settings", CommandState.UpdateCommandSettings);
                }
                AddStep("RecycleIISAppPools", "Recycle the Autodiscover application pools", CommandState.RecycleIISAppPools);
            }
        }

        private void AddStep(string commandName, string text, CommandState stateType)
        {
            int yPos = introMessage.Bottom + 10 + stepDisplayList.Count * 24;

            Label commandLabel = new Label();
            commandLabel.AutoSize = true;
            commandLabel.Location = new Point(124, yPos);
            commandLabel.Text = text;
            this.Controls.Add(commandLabel);

            PictureBox commandImage = new PictureBox();
            commandImage.BackColor = Color.Transparent;
            commandImage.Location = new Point(104, yPos);
            commandImage.Size = new Size(16, 15);
            commandImage.Image = Globals.blankLight;
            this.Controls.Add(commandImage);

            stepDisplayList.Add(new StepDisplayInfo(commandName, commandLabel, commandImage, stateType));
        }

        /// <summary>
        /// The first Next asks before replacing script files of an earlier run, then starts the
        /// steps and keeps the page; once all are done Next moves on.
        /// </summary>
        public override bool OnNextButton()
        {
            if (commandState == CommandState.None)
            {
                if ((File.Exists(Globals.updateScriptFileName) || File.Exists(Globals.rollbackScriptFileName)) &&
                    !ShowYesNoWarningMessage(Properties.Resources.WarningStringScriptFileAlreadyExist))
                {
                    return false;
                }

                EnableBackButton(false);
                EnableNextButton(false);
                EnableCancelButton(false);

                StartNextStep();
                return false;
            }

            return commandState == CommandState.Completed;
        }

        private StepDisplayInfo GetDisplayInfo(PSWorkerCommandNotifier commandNotifier)
        {
            foreach (StepDisplayInfo displayInfo in stepDisplayList)
            {
                if ((this.commandState == displayInfo.commandStateType) &&
                    ((this.commandState != CommandState.UpdateCommandSettings) ||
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

            if (commandNotifier.CommandFailed)
            {
                // A recycle that fails only warns; any other failure stops the steps.
                if (this.commandState == CommandState.RecycleIISAppPools)
                {
                    stepDisplay.commandImage.Image = Globals.yellowLight;
                    ShowWarningMessage(Properties.Resources.WarningStringRecycleAppPools);
                    StepCompleted();
                }
                else
                {
                    stepDisplay.commandImage.Image = Globals.redLight;
                    EnableBackButton(false);
                    EnableNextButton(false);
                    EnableCancelButton(true);

                    ShowErrorMessageBox(commandNotifier.errorInfo);
                    if (Globals.exchangeConfiguration.NewUriAppliedCount > 0)
                        ShowWarningMessage(Properties.Resources.WarningStringRollbackNeeded);
                }
            }
            else if (commandNotifier.startingStep)
            {
                stepDisplay.commandImage.Image = Properties.Resources.Waiting;
            }
            else
            {
                stepDisplay.commandImage.Image = Globals.greenCheck;
                if (commandNotifier.completed)
                    StepCompleted();
            }
        }

        private void StepCompleted()
        {
            if (!StartNextStep())
            {
                SetNextButtonText("Next >");
                EnableNextButton(true);
                EnableCancelButton(true);
            }
        }

        /// <summary>
        /// Posts the next step's command; false once all steps are done.
        /// </summary>
        private bool StartNextStep()
        {
            commandState++;

            if ((Globals.executeType != Globals.ExecuteType.All) && (commandState == CommandState.ReConnect))
                commandState = CommandState.Completed;

            if (commandState == CommandState.Completed)
                return false;

            Globals.PostAsyncPSCommand(stateCommands[(int)commandState], this);
            return true;
        }
    }
}
