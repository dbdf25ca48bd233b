/*
 * Runs a fixed-order setup wizard: eight page controls sit at the same spot on the form, only one
 * is shown at a time, and a sidebar light and label for each page mark how far the user has got.
 * Back, Next, Cancel and closing the window first ask the active page, and the action stops if the
 * page returns false. A second class queues command names under a lock and counts them with a
 * semaphore, so that whatever thread calls Run takes them one by one in arrival order and passes
 * each to Globals.exchangeConfiguration. Progress goes back to the page that queued a command
 * through PSThreadCommand.SendNotification, which calls the page directly on the calling thread.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using System.Linq;
using System.ComponentModel;
using Microsoft.Win32;
using System.Security.Principal;
using System.Threading;
using System.Management.Automation;
using System.Management.Automation.Runspaces;


namespace VelteTo
{
	public class WizardSheet : System.Windows.Forms.Form
	{
		/// <summary>
		/// InitializeComponent must run first, because the header text, the page setup and
		/// MoveNextPage all use labels and picture boxes it creates. The final MoveNextPage moves
		/// the index from -1 to 0, which shows the welcome page.
		/// </summary>
		public WizardSheet()
		{
			//
			// Required for Windows Form Designer support
			//
			InitializeComponent();

			// These replace the designer's placeholder window title and header text at run time.
			this.Text = "SyviTec Internal Name Tool";
            this.appHeaderName.Text = "SyviTec Internal Name Tool for Microsoft Exchange";

            this.BackgroundImage = Properties.Resources.WizardBackground;

			// Major version 6 or higher gets one icon resource and lower versions get the other.
			if (Environment.OSVersion.Version.Major >= 6)
			{
                Icon = Properties.Resources.SyviTecIcon;
			}
			else
			{
                Icon = Properties.Resources.SyviTecIconBmp;
			}

			// The pages must exist before MoveNextPage, because it indexes pageList.
			InitializePages();
			MoveNextPage();
		}

        /// <summary>
        /// Each page gets a reference back to this sheet and its own sidebar picture box and label,
        /// so the navigation code can change that page's light and font without knowing which page
        /// it is.
        /// </summary>
        private void InitializePages()
        {
            welcomePage = new WelcomePage();
            welcomePage.wizardSheet = this;
            welcomePage.actionImage = actionImage0;
            welcomePage.actionLabel = actionText0;

            eulaPage = new EULAPage();
            eulaPage.wizardSheet = this;
            eulaPage.actionImage = actionImage1;
            eulaPage.actionLabel = actionText1;

            prerequisitesPage = new PrerequisitesPage();
            prerequisitesPage.wizardSheet = this;
            prerequisitesPage.actionImage = actionImage2;
            prerequisitesPage.actionLabel = actionText2;

            analyzePage = new AnalyzePage();
            analyzePage.wizardSheet = this;
            analyzePage.actionImage = actionImage3;
            analyzePage.actionLabel = actionText3;

            configureSettingsPage = new ConfigureSettingsPage();
            configureSettingsPage.wizardSheet = this;
            configureSettingsPage.actionImage = actionImage4;
            configureSettingsPage.actionLabel = actionText4;

            backupPage = new ExecuteOptionsPage();
            backupPage.wizardSheet = this;
            backupPage.actionImage = actionImage5;
            backupPage.actionLabel = actionText5;

            updatePage = new UpdatePage();
            updatePage.wizardSheet = this;
            updatePage.actionImage = actionImage6;
            updatePage.actionLabel = actionText6;

            completedPage = new CompletedPage();
            completedPage.wizardSheet = this;
            completedPage.actionImage = actionCompletedImage;
            completedPage.actionLabel = actionCompletedLabel;


            // The order of this list is the navigation order, and activePageIndex is a position in
            // it. With eight entries, index 7 (completedPage) is the last page, where Next is
            // disabled.
            pageList = new List<WizardPage>();
            pageList.Add(welcomePage);
            pageList.Add(eulaPage);
            pageList.Add(prerequisitesPage);
            pageList.Add(analyzePage);
            pageList.Add(configureSettingsPage);
            pageList.Add(backupPage);
            pageList.Add(updatePage);
            pageList.Add(completedPage);

            // Every page starts hidden at the same client position with a blank light. Its sidebar
            // label takes the page's own actionText, which replaces the designer's label text.
            foreach (WizardPage page in pageList)
            {
                page.Visible = false;
                page.actionLabel.Text = page.actionText;
                page.actionImage.Image = Globals.blankLight;
                page.Location = new Point(195, 128);
                this.Controls.Add(page);
            }
        }


        /// <summary>
        /// Returns false and changes nothing when the last page is already active. Otherwise the
        /// page being left gets the green light and regular font, and the next page is shown with
        /// the blue light and bold font.
        /// </summary>
        public bool MoveNextPage()
        {
            if (activePageIndex >= pageList.Count - 1)
                return false;


            // On the first call the index is -1, so this block is skipped and the call only
            // activates page 0.
            if (activePageIndex >= 0 && activePageIndex < pageList.Count)
            {
                // The page is told it is about to be deactivated while it is still visible, and
                // told it has been deactivated after it is hidden.
                pageList[activePageIndex].DeactivatingPage(false);
                pageList[activePageIndex].Visible = false;
                pageList[activePageIndex].PageDeactivated(false);

                pageList[activePageIndex].actionImage.Image = Globals.greenLight;
                pageList[activePageIndex].actionLabel.Font = new Font(pageList[activePageIndex].actionLabel.Font, FontStyle.Regular);
            }

            ++activePageIndex;

           // Resets any button labels a page changed through the SetXButtonText methods, so every
           // page starts with the default labels.
           backButton.Text = "< Back";
           nextButton.Text = "Next >";
           cancelButton.Text = "Cancel";

           // For example, at index 0 Back is disabled, and at index 7 Next is disabled. Cancel is
           // turned back on because the previous page may have disabled it.
           backButton.Enabled = (activePageIndex == 0) ? false : true;
           nextButton.Enabled = (activePageIndex == pageList.Count - 1) ? false : true;
           cancelButton.Enabled = true;

           // Mirrors the deactivation order: ActivatingPage before the page is shown and
           // PageActivated after, then the page's sidebar entry is marked current.
           pageList[activePageIndex].ActivatingPage(false);
           pageList[activePageIndex].Visible = true;
           pageList[activePageIndex].PageActivated(false);
           pageList[activePageIndex].actionImage.Image = Globals.blueLight;
           pageList[activePageIndex].actionLabel.Font = new Font(pageList[activePageIndex].actionLabel.Font, FontStyle.Bold);

           return true;
        }

        /// <summary>
        /// Returns false at index 0 or below. The page being left gets the blank light, not the
        /// green one, because the user has not finished it yet.
        /// </summary>
        public bool MovePrevPage()
        {
            if (activePageIndex <= 0)
                return false;


            if (activePageIndex >= 0 && activePageIndex < pageList.Count)
            {
                pageList[activePageIndex].DeactivatingPage(false);
                pageList[activePageIndex].Visible = false;
                pageList[activePageIndex].PageDeactivated(false);

                pageList[activePageIndex].actionImage.Image = Globals.blankLight;
                pageList[activePageIndex].actionLabel.Font = new Font(pageList[activePageIndex].actionLabel.Font, FontStyle.Regular);
            }
            --activePageIndex;

            backButton.Text = "< Back";
            nextButton.Text = "Next >";
            cancelButton.Text = "Cancel";

            backButton.Enabled = (activePageIndex == 0) ? false : true;
            nextButton.Enabled = (activePageIndex == pageList.Count - 1) ? false : true;
            cancelButton.Enabled = true;

            pageList[activePageIndex].ActivatingPage(false);
            pageList[activePageIndex].Visible = true;
            pageList[activePageIndex].PageActivated(false);
            pageList[activePageIndex].actionImage.Image = Globals.blueLight;
            pageList[activePageIndex].actionLabel.Font = new Font(pageList[activePageIndex].actionLabel.Font, FontStyle.Bold);

            return true;
        }

        /// <summary>
        /// If the active page returns false from OnBackButton, the wizard stays on that page.
        /// </summary>
        private void backButton_Click(object sender, System.EventArgs e)
        {
            if (activePageIndex >= 0 && activePageIndex < pageList.Count)
            {
                if (pageList[activePageIndex].OnBackButton() == false)
                    return;
            }

            MovePrevPage();
        }
		/// <summary>
		/// MoveNextPage runs only when the active page's OnNextButton returns true, so a page can
		/// check its input and block the move.
		/// </summary>
		private void nextButton_Click(object sender, System.EventArgs e)
		{
            if (activePageIndex >= 0 && activePageIndex < pageList.Count)
            {
                if (pageList[activePageIndex].OnNextButton() == false)
                    return;
            }

            MoveNextPage();
		}

		/// <summary>
		/// Nothing happens while Cancel is disabled or hidden. If the page agrees, Close raises
		/// FormClosing, whose handler asks OnCancelButton again while Cancel is still enabled, so
		/// on this path a page is asked twice.
		/// </summary>
		private void cancelButton_Click(object sender, System.EventArgs e)
		{
            if (cancelButton.Enabled == false || cancelButton.Visible == false)
                return;

            if (activePageIndex >= 0 && activePageIndex < pageList.Count)
            {
                if (pageList[activePageIndex].OnCancelButton() == false)
                    return;
            }

            this.Close();
		}

        /// <summary>
        /// Pages call these setters to relabel, enable or disable the shared buttons. The next move
        /// between pages restores the default labels and the default enabled states.
        /// </summary>
        public void SetBackButtonText(string displayText)
        {
            backButton.Text = displayText;
        }

        public void SetNextButtonText(string displayText)
        {
            nextButton.Text = displayText;
        }

        public void SetCanelButtonText(string displayText)
        {
            cancelButton.Text = displayText;
        }

        public void EnableBackButton(bool enable)
        {
            backButton.Enabled = enable;
        }

        public void EnableNextButton(bool enable)
        {
            nextButton.Enabled = enable;
        }

        public void EnableCancelButton(bool enable)
        {
            cancelButton.Enabled = enable;
        }

        /// <summary>
        /// When Cancel is disabled or hidden, the window closes without asking the page. Otherwise
        /// a false from OnCancelButton sets e.Cancel and keeps the form open.
        /// </summary>
        void WizardSheet_FormClosing(object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            if (cancelButton.Enabled == false || cancelButton.Visible == false)
            {
                return;
            }

            if (activePageIndex >= 0 && activePageIndex < pageList.Count)
            {
                if (pageList[activePageIndex].OnCancelButton() == false)
                {
                    e.Cancel = true;
                    return;
                }
            }
        }

        /// <summary>
        /// The window is created only once and is owned by this form. Later calls, whatever
        /// issuerName they pass, do nothing while the field still holds a form.
        /// </summary>
        public void ShowUpsaleWindow(string issuerName)
        {
            if (upsaleWindow == null)
            {
                upsaleWindow = new UpsaleForm(issuerName);
                upsaleWindow.Show(this);
            }
            
        }

        /// <summary>
        /// Keeps the owned window placed relative to this form when it moves. The check compares
        /// exact types, so an instance of a subclass would not be repositioned.
        /// </summary>
        private void WizardSheet_Move(object sender, EventArgs e)
        {
            if (upsaleWindow != null && upsaleWindow.GetType() == typeof(UpsaleForm))
            {
                upsaleWindow.RepositionForm();
            }
        }



        WelcomePage welcomePage;
        EULAPage eulaPage;
        PrerequisitesPage prerequisitesPage;
        AnalyzePage analyzePage;
        ConfigureSettingsPage configureSettingsPage;
        ExecuteOptionsPage backupPage;
        UpdatePage updatePage;
        CompletedPage completedPage;
        UpsaleForm upsaleWindow;

        List<WizardPage> pageList;
        /// <summary>
        /// -1 means no page has been shown yet. The first MoveNextPage depends on this value to
        /// land on index 0.
        /// </summary>
        int activePageIndex = -1;

		#region Windows Form Designer generated code

		private System.Windows.Forms.Button nextButton;
		private System.Windows.Forms.Button backButton;
		private System.Windows.Forms.Button cancelButton;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;
        private System.Windows.Forms.Label actionText0;
        private System.Windows.Forms.Label actionText3;
        private System.Windows.Forms.Label actionText2;
        private System.Windows.Forms.Label actionText1;
        private System.Windows.Forms.Label actionCompletedLabel;
        private System.Windows.Forms.Label actionText6;
        private System.Windows.Forms.Label actionText4;
        private System.Windows.Forms.Label appHeaderName;
        private System.Windows.Forms.PictureBox actionImage0;
        private System.Windows.Forms.PictureBox actionImage1;
        private System.Windows.Forms.PictureBox actionImage2;
        private System.Windows.Forms.PictureBox actionImage3;
        private System.Windows.Forms.PictureBox actionImage4;
        private System.Windows.Forms.PictureBox actionImage6;
        private System.Windows.Forms.PictureBox actionCompletedImage;
        private System.Windows.Forms.PictureBox actionImage5;
        private System.Windows.Forms.Label actionText5;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
				if (components != null) 
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            this.actionText0 = new System.Windows.Forms.Label();
            this.actionText1 = new System.Windows.Forms.Label();
            this.actionText2 = new System.Windows.Forms.Label();
            this.actionText3 = new System.Windows.Forms.Label();
            this.actionText4 = new System.Windows.Forms.Label();
            this.actionText6 = new System.Windows.Forms.Label();
            this.actionCompletedLabel = new System.Windows.Forms.Label();
            this.appHeaderName = new System.Windows.Forms.Label();
            this.nextButton = new System.Windows.Forms.Button();
            this.backButton = new System.Windows.Forms.Button();
            this.cancelButton = new System.Windows.Forms.Button();
            this.actionCompletedImage = new System.Windows.Forms.PictureBox();
            this.actionImage6 = new System.Windows.Forms.PictureBox();
            this.actionImage4 = new System.Windows.Forms.PictureBox();
            this.actionImage3 = new System.Windows.Forms.PictureBox();
            this.actionImage2 = new System.Windows.Forms.PictureBox();
            this.actionImage1 = new System.Windows.Forms.PictureBox();
            this.actionImage0 = new System.Windows.Forms.PictureBox();
            this.actionImage5 = new System.Windows.Forms.PictureBox();
            this.actionText5 = new System.Windows.Forms.Label();
            ((System.ComponentModel.ISupportInitialize)(this.actionCompletedImage)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage6)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage4)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage3)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage2)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage1)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage0)).BeginInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage5)).BeginInit();
            this.SuspendLayout();
            // 
            // actionText0
            // 
            this.actionText0.AutoSize = true;
            this.actionText0.BackColor = System.Drawing.Color.Transparent;
            this.actionText0.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionText0.Location = new System.Drawing.Point(32, 127);
            this.actionText0.Name = "actionText0";
            this.actionText0.Size = new System.Drawing.Size(63, 16);
            this.actionText0.TabIndex = 0;
            this.actionText0.Text = "Welcome";
            // 
            // actionText1
            // 
            this.actionText1.AutoSize = true;
            this.actionText1.BackColor = System.Drawing.Color.Transparent;
            this.actionText1.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionText1.Location = new System.Drawing.Point(32, 153);
            this.actionText1.Name = "actionText1";
            this.actionText1.Size = new System.Drawing.Size(119, 16);
            this.actionText1.TabIndex = 1;
            this.actionText1.Text = "License Agreement";
            // 
            // actionText2
            // 
            this.actionText2.AutoSize = true;
            this.actionText2.BackColor = System.Drawing.Color.Transparent;
            this.actionText2.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionText2.Location = new System.Drawing.Point(32, 179);
            this.actionText2.Name = "actionText2";
            this.actionText2.Size = new System.Drawing.Size(84, 16);
            this.actionText2.TabIndex = 2;
            this.actionText2.Text = "Prerequisites";
            // 
            // actionText3
            // 
            this.actionText3.AutoSize = true;
            this.actionText3.BackColor = System.Drawing.Color.Transparent;
            this.actionText3.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionText3.Location = new System.Drawing.Point(32, 205);
            this.actionText3.Name = "actionText3";
            this.actionText3.Size = new System.Drawing.Size(104, 16);
            this.actionText3.TabIndex = 3;
            this.actionText3.Text = "Analyze System";
            // 
            // actionText4
            // 
            this.actionText4.AutoSize = true;
            this.actionText4.BackColor = System.Drawing.Color.Transparent;
            this.actionText4.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionText4.Location = new System.Drawing.Point(32, 231);
            this.actionText4.Name = "actionText4";
            this.actionText4.Size = new System.Drawing.Size(114, 16);
            this.actionText4.TabIndex = 4;
            this.actionText4.Text = "Configure Settings";
            // 
            // actionText6
            // 
            this.actionText6.AutoSize = true;
            this.actionText6.BackColor = System.Drawing.Color.Transparent;
            this.actionText6.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionText6.Location = new System.Drawing.Point(32, 283);
            this.actionText6.Name = "actionText6";
            this.actionText6.Size = new System.Drawing.Size(111, 16);
            this.actionText6.TabIndex = 5;
            this.actionText6.Text = "Update Exchange";
            // 
            // actionCompletedLabel
            // 
            this.actionCompletedLabel.AutoSize = true;
            this.actionCompletedLabel.BackColor = System.Drawing.Color.Transparent;
            this.actionCompletedLabel.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionCompletedLabel.Location = new System.Drawing.Point(32, 310);
            this.actionCompletedLabel.Name = "actionCompletedLabel";
            this.actionCompletedLabel.Size = new System.Drawing.Size(73, 16);
            this.actionCompletedLabel.TabIndex = 6;
            this.actionCompletedLabel.Text = "Completion";
            // 
            // appHeaderName
            // 
            this.appHeaderName.BackColor = System.Drawing.Color.Transparent;
            this.appHeaderName.Font = new System.Drawing.Font("Arial", 18F, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.appHeaderName.Location = new System.Drawing.Point(233, 16);
            this.appHeaderName.Name = "appHeaderName";
            this.appHeaderName.Size = new System.Drawing.Size(407, 74);
            this.appHeaderName.TabIndex = 7;
            this.appHeaderName.Text = "SyviTec Configuration Tool for Microsoft Exchange";
            // 
            // nextButton
            // 
            this.nextButton.BackColor = System.Drawing.SystemColors.Control;
            this.nextButton.Location = new System.Drawing.Point(465, 510);
            this.nextButton.Name = "nextButton";
            this.nextButton.Size = new System.Drawing.Size(75, 22);
            this.nextButton.TabIndex = 15;
            this.nextButton.Text = "&Next >";
            this.nextButton.UseVisualStyleBackColor = false;
            this.nextButton.Click += new System.EventHandler(this.nextButton_Click);
            // 
            // backButton
            // 
            this.backButton.Enabled = false;
            this.backButton.Location = new System.Drawing.Point(384, 510);
            this.backButton.Name = "backButton";
            this.backButton.Size = new System.Drawing.Size(75, 22);
            this.backButton.TabIndex = 16;
            this.backButton.Text = "< &Back";
            this.backButton.UseVisualStyleBackColor = true;
            this.backButton.Click += new System.EventHandler(this.backButton_Click);
            // 
            // cancelButton
            // 
            this.cancelButton.Location = new System.Drawing.Point(560, 510);
            this.cancelButton.Name = "cancelButton";
            this.cancelButton.Size = new System.Drawing.Size(75, 22);
            this.cancelButton.TabIndex = 17;
            this.cancelButton.Text = "Cancel";
            this.cancelButton.UseVisualStyleBackColor = true;
            this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
            // 
            // actionCompletedImage
            // 
            this.actionCompletedImage.BackColor = System.Drawing.Color.Transparent;
            this.actionCompletedImage.Location = new System.Drawing.Point(12, 310);
            this.actionCompletedImage.Name = "actionCompletedImage";
            this.actionCompletedImage.Size = new System.Drawing.Size(13, 13);
            this.actionCompletedImage.TabIndex = 14;
            this.actionCompletedImage.TabStop = false;
            // 
            // actionImage6
            // 
            this.actionImage6.BackColor = System.Drawing.Color.Transparent;
            this.actionImage6.Location = new System.Drawing.Point(12, 283);
            this.actionImage6.Name = "actionImage6";
            this.actionImage6.Size = new System.Drawing.Size(13, 13);
            this.actionImage6.TabIndex = 13;
            this.actionImage6.TabStop = false;
            // 
            // actionImage4
            // 
            this.actionImage4.BackColor = System.Drawing.Color.Transparent;
            this.actionImage4.Location = new System.Drawing.Point(12, 231);
            this.actionImage4.Name = "actionImage4";
            this.actionImage4.Size = new System.Drawing.Size(13, 13);
            this.actionImage4.TabIndex = 12;
            this.actionImage4.TabStop = false;
            // 
            // actionImage3
            // 
            this.actionImage3.BackColor = System.Drawing.Color.Transparent;
            this.actionImage3.Location = new System.Drawing.Point(12, 205);
            this.actionImage3.Name = "actionImage3";
            this.actionImage3.Size = new System.Drawing.Size(13, 13);
            this.actionImage3.TabIndex = 11;
            this.actionImage3.TabStop = false;
            // 
            // actionImage2
            // 
            this.actionImage2.BackColor = System.Drawing.Color.Transparent;
            this.actionImage2.Location = new System.Drawing.Point(12, 179);
            this.actionImage2.Name = "actionImage2";
            this.actionImage2.Size = new System.Drawing.Size(13, 13);
            this.actionImage2.TabIndex = 10;
            this.actionImage2.TabStop = false;
            // 
            // actionImage1
            // 
            this.actionImage1.BackColor = System.Drawing.Color.Transparent;
            this.actionImage1.Location = new System.Drawing.Point(12, 153);
            this.actionImage1.Name = "actionImage1";
            this.actionImage1.Size = new System.Drawing.Size(13, 13);
            this.actionImage1.TabIndex = 9;
            this.actionImage1.TabStop = false;
            // 
            // actionImage0
            // 
            this.actionImage0.BackColor = System.Drawing.Color.Transparent;
            this.actionImage0.Location = new System.Drawing.Point(12, 127);
            this.actionImage0.Name = "actionImage0";
            this.actionImage0.Size = new System.Drawing.Size(13, 13);
            this.actionImage0.TabIndex = 8;
            this.actionImage0.TabStop = false;
            // 
            // actionImage5
            // 
            this.actionImage5.BackColor = System.Drawing.Color.Transparent;
            this.actionImage5.Location = new System.Drawing.Point(12, 257);
            this.actionImage5.Name = "actionImage5";
            this.actionImage5.Size = new System.Drawing.Size(13, 13);
            this.actionImage5.TabIndex = 19;
            this.actionImage5.TabStop = false;
            // 
            // actionText5
            // 
            this.actionText5.AutoSize = true;
            this.actionText5.BackColor = System.Drawing.Color.Transparent;
            this.actionText5.Font = new System.Drawing.Font("Arial", 9.75F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.actionText5.Location = new System.Drawing.Point(32, 257);
            this.actionText5.Name = "actionText5";
            this.actionText5.Size = new System.Drawing.Size(110, 16);
            this.actionText5.TabIndex = 18;
            this.actionText5.Text = "Conifgure Backup";
            // 
            // WizardSheet
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.ClientSize = new System.Drawing.Size(652, 539);
            this.Controls.Add(this.actionImage5);
            this.Controls.Add(this.actionText5);
            this.Controls.Add(this.cancelButton);
            this.Controls.Add(this.backButton);
            this.Controls.Add(this.nextButton);
            this.Controls.Add(this.actionCompletedImage);
            this.Controls.Add(this.actionImage6);
            this.Controls.Add(this.actionImage4);
            this.Controls.Add(this.actionImage3);
            this.Controls.Add(this.actionImage2);
            this.Controls.Add(this.actionImage1);
            this.Controls.Add(this.actionImage0);
            this.Controls.Add(this.appHeaderName);
            this.Controls.Add(this.actionCompletedLabel);
            this.Controls.Add(this.actionText6);
            this.Controls.Add(this.actionText4);
            this.Controls.Add(this.actionText3);
            this.Controls.Add(this.actionText2);
            this.Controls.Add(this.actionText1);
            this.Controls.Add(this.actionText0);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.Name = "WizardSheet";
            this.Text = "Form1";
            this.Move += new System.EventHandler(this.WizardSheet_Move);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.WizardSheet_FormClosing);
            ((System.ComponentModel.ISupportInitialize)(this.actionCompletedImage)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage6)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage4)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage3)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage2)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage1)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage0)).EndInit();
            ((System.ComponentModel.ISupportInitialize)(this.actionImage5)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

		}
		#endregion
	}

	/// <summary>
	/// A one-consumer command queue: producers append under listLock and release the semaphore once
	/// per item, and Run waits on the semaphore and removes one item each time it wakes.
	/// </summary>
	class PSWorkerThread
	{
        List<PSThreadCommand> commandList = new List<PSThreadCommand>();
        Object listLock = new Object();
        /// <summary>
        /// Starts at 0 with no practical maximum, so its count equals the number of releases not
        /// yet consumed: queued commands plus any shutdown release.
        /// </summary>
        Semaphore listAddEvent = new Semaphore(0, int.MaxValue);

        /// <summary>
        /// Volatile, so the loop in Run sees a value set from another thread.
        /// </summary>
        volatile bool stopThread;
        /// <summary>
        /// The extra release wakes Run if it is blocked in WaitOne. Run then sees the flag and
        /// exits, and any commands still queued are left unprocessed.
        /// </summary>
        public void InitiateShutdown()
        {
            stopThread = true;
            listAddEvent.Release();
        }

        /// <summary>
        /// The command is added to the list before the semaphore is released, so the item is
        /// already in the list when Run wakes.
        /// </summary>
        public void AddCommandToQueue(string command, WizardPage notifierCallback)
        {
            PSThreadCommand newCommand = new PSThreadCommand();
            newCommand.command = command;
            newCommand.notifierCallback = notifierCallback;

            lock (listLock)
            {
                commandList.Add(newCommand);
            }

            // Signal the PowerShell thread
            listAddEvent.Release();
        }


        /// <summary>
        /// Blocks its caller until shutdown and handles one command per wake-up. A name that
        /// matches no branch is removed from the queue with no call and no notification.
        /// </summary>
        public void Run()
        {
            while (!stopThread)
            {
                // Wait till we get signalled with work available
                listAddEvent.WaitOne();

                // If receiving the stop signal then break out
                if (stopThread == true)
                    break;

                PSThreadCommand command = GetNextCommand();
                // The list can be empty even though the semaphore was signalled, so an empty
                // wake-up just loops back to wait.
                if (command == null)
                    continue;

                // Names are matched exactly and case-sensitively against the string given to
                // AddCommandToQueue.
                if (command.command == "ExchangeConnect")
                {
                    Globals.exchangeConfiguration.Connect(command);
                }
                else if (command.command == "ExchangeReConnect")
                {
                    Globals.exchangeConfiguration.ReConnect(command);
                }
                else if (command.command == "ExchangeVerifyUserPermissions")
                {
                    Globals.exchangeConfiguration.VerifyUserPermissions(command);
                }
                else if (command.command == "ExchangeReadCommandSettings")
                {
                    Globals.exchangeConfiguration.ReadCommandSettings(command);
                }
                else if (command.command == "ExchangeReadCertificateSettings")
                {
                    Globals.exchangeConfiguration.ReadCertificateSettings(command);
                }
                else if (command.command == "ExchangeReadCASArraySettings")
                {
                    Globals.exchangeConfiguration.ReadCASArraySettings(command);
                }
                else if (command.command == "SaveUpdateScript")
                {
                    Globals.exchangeConfiguration.SaveUpdateScript(command);
                }
                else if (command.command == "SaveRollbackScript")
                {
                    Globals.exchangeConfiguration.SaveRollbackScript(command);
                }
                else if (command.command == "ExchangeUpdateCommandSettings")
                {
                    Globals.exchangeConfiguration.UpdateCommandSettings(command);
                }
                else if (command.command == "RecycleIISAppPools")
                {
                    Globals.exchangeConfiguration.RecycleIISAppPools(command);
                }
                else if (command.command == "VerifyNewHostnameDNSRecord")
                {
                    Globals.exchangeConfiguration.VerifyNewHostnameDNSRecord(command);
                }
            }
        }

        /// <summary>
        /// Takes from index 0, so commands run first in, first out. The lock keeps this consistent
        /// with concurrent AddCommandToQueue calls.
        /// </summary>
        PSThreadCommand GetNextCommand()
        {
            PSThreadCommand command = null;
            lock (listLock)
            {
                if (commandList.Count > 0)
                {
                    command = commandList[0];
                    commandList.RemoveAt(0);
                }
            }
            return command;
        }
	}

    /// <summary>
    /// Carries one progress report from the worker back to a page. The step field holds either a
    /// sub-step name or the command name.
    /// </summary>
    public class PSWorkerCommandNotifier
    {
        public string command;
        public string step;
        public bool startingStep;
        public bool completed;
        public ErrorInfo errorInfo;

        /// <summary>
        /// A failure only when errorInfo is present and its Message is non-empty. An ErrorInfo with
        /// an empty message counts as success.
        /// </summary>
        public bool CommandFailed
        {
            get
            {
                if (errorInfo != null && errorInfo.Message.Length > 0)
                    return true;

                return false;
            }
        }
    }

    /// <summary>
    /// Pairs a queued command name with the page that receives its progress reports.
    /// </summary>
    class PSThreadCommand
    {
        public string command;
        public WizardPage notifierCallback;

        /// <summary>
        /// Overloads that take no step use the command name as the step. Both error overloads mark
        /// the report as completed; with a step, startingStep is true, and without one it is false.
        /// </summary>
        public void SendNotification(bool starting)
        {
            SendNotification(command, starting, null, false);
        }

        public void SendNotification(bool starting, bool completed)
        {
            SendNotification(command, starting, null, completed);
        }

        public void SendNotification(string step, bool starting)
        {
            SendNotification(step, starting, null, false);
        }

        public void SendNotification(string step, bool starting, bool completed)
        {
            SendNotification(step, starting, null, completed);
        }

        public void SendNotification(ErrorInfo errorInfo)
        {
            SendNotification(command, false, errorInfo, true);
        }

        public void SendNotification(string step, ErrorInfo errorInfo)
        {
            SendNotification(step, true, errorInfo, true);
        }

        /// <summary>
        /// Builds the report and calls the page's callback synchronously on the current thread,
        /// which is the worker's thread when called from Run.
        /// </summary>
        public void SendNotification(string step, bool startingStep, ErrorInfo errorInfo, bool completed)
        {
            PSWorkerCommandNotifier notify = new PSWorkerCommandNotifier();
            notify.command = this.command;
            notify.step = step;
            notify.startingStep = startingStep;
            notify.errorInfo = errorInfo;
            notify.completed = completed;
            notifierCallback.ThreadCommandNotificationCallback(notify);
        }
    }

}
