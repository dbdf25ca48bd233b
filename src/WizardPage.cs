/*
 * Base class for wizard pages. The hosting wizardSheet calls the virtual hooks for navigation and
 * activation, and derived pages override them. Worker threads report progress through
 * ThreadCommandNotificationCallback, which passes each call to the UI thread before running the
 * page's AsyncCommandNotification. The button and message helpers all forward to wizardSheet, so
 * it must be set before any of them is used.
 */
using System.Management.Automation.Runspaces;
using System.Windows.Forms;

namespace VelteTo
{
    public class WizardPage : UserControl
    {
        /// <summary>
        /// Page label text. Derived pages set it in their constructors.
        /// </summary>
        public string actionText = string.Empty;

        public PictureBox actionImage;
        public Label actionLabel;

        /// <summary>
        /// Owning wizard. It stays null until set from outside, and every helper below dereferences
        /// it.
        /// </summary>
        public WizardSheet wizardSheet;

        protected WizardPage()
        {
        }

        /// <summary>
        /// Safe to call from any thread. Off the UI thread, it queues a call to itself with
        /// BeginInvoke and returns at once, and the queued call runs the override on the UI thread.
        /// </summary>
        public void ThreadCommandNotificationCallback(PSWorkerCommandNotifier commandNotifier)
        {
            if (this.InvokeRequired)
            {
                MethodInvoker d = (() => ThreadCommandNotificationCallback(commandNotifier));
                this.BeginInvoke(d);
            }
            else
            {
                AsyncCommandNotification(commandNotifier);
            }
        }

        protected virtual void AsyncCommandNotification(PSWorkerCommandNotifier commandNotifier)
        {
        }

        /// <summary>
        /// Returning false keeps the wizard on this page. The default allows navigation, and the
        /// Back and Cancel hooks follow the same rule.
        /// </summary>
        public virtual bool OnNextButton()
        {
            return true;
        }

        public virtual bool OnBackButton()
        {
            return true;
        }

        public virtual bool OnCancelButton()
        {
            return true;
        }

        /// <summary>
        /// Activation hook with an empty default. bNextButton tells the page which direction the
        /// user came from.
        /// </summary>
        public virtual void ActivatingPage(bool bNextButton)
        {
        }

        public virtual void PageActivated(bool bNextButton)
        {
        }

        public virtual void DeactivatingPage(bool bNextButton)
        {
        }

        public virtual void PageDeactivated(bool bNextButton)
        {
        }

        public void SetBackButtonText(string displayText)
        {
            wizardSheet.SetBackButtonText(displayText);
        }

        public void SetNextButtonText(string displayText)
        {
            wizardSheet.SetNextButtonText(displayText);
        }

        public void SetCanelButtonText(string displayText)
        {
            wizardSheet.SetCanelButtonText(displayText);
        }

        /// <summary>
        /// Forwards to wizardSheet. Passing false disables the button until some page enables it
        /// again.
        /// </summary>
        public void EnableBackButton(bool enable)
        {
            wizardSheet.EnableBackButton(enable);
        }

        public void EnableNextButton(bool enable)
        {
            wizardSheet.EnableNextButton(enable);
        }

        public void EnableCancelButton(bool enable)
        {
            wizardSheet.EnableCancelButton(enable);
        }

        /// <summary>
        /// Shows the short message, and the error's detailed text is passed to DisplayBox as an
        /// extra argument.
        /// </summary>
        protected void ShowErrorMessageBox(ErrorInfo errorInfo)
        {
            DisplayBox.Show(this.wizardSheet, errorInfo.Message, "SyviTec Internal Name Tool", MessageBoxButtons.OK, MessageBoxIcon.Error, errorInfo.DetailedMessage);
        }

        protected void ShowErrorMessageBox(string message)
        {
            DisplayBox.Show(this.wizardSheet, message, "SyviTec Internal Name Tool", MessageBoxButtons.OK, MessageBoxIcon.Error, string.Empty);
        }

        protected void ShowWarningMessage(string message)
        {
            DisplayBox.Show(this.wizardSheet, message, "SyviTec Internal Name Tool", MessageBoxButtons.OK, MessageBoxIcon.Warning, string.Empty);
        }

        /// <summary>
        /// True only when the user picks Yes. Closing the box any other way counts as No.
        /// </summary>
        protected bool ShowYesNoWarningMessage(string message)
        {
            if (DisplayBox.Show(this.wizardSheet, message, "SyviTec Internal Name Tool",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Warning, string.Empty) == DialogResult.Yes)
            {
                return true;
            }
            return false;
        }

        protected bool ShowQuestionMessage(string message)
        {
            if (DisplayBox.Show(this.wizardSheet, message, "SyviTec Internal Name Tool",
                                MessageBoxButtons.YesNo, MessageBoxIcon.Question, string.Empty) == DialogResult.Yes)
            {
                return true;
            }
            return false;
        }

        protected void StartWaitCursor()
        {
            this.wizardSheet.UseWaitCursor = true;
        }

        protected void StopWaitCursor()
        {
            this.wizardSheet.UseWaitCursor = false;
        }
    }
}
