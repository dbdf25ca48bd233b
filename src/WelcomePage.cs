using System.Windows.Forms;

namespace VelteTo
{
    public partial class WelcomePage : WizardPage
    {
        public WelcomePage()
        {
            InitializeComponent();
            actionText = "Welcome";
            logoImage.Image = Properties.Resources.Logo48x48;
        }

        /// <summary>
        /// Names the Exchange version that was found in the registry.
        /// </summary>
        public override void ActivatingPage(bool bNextButton)
        {
            welcomeMessage.Text = string.Format(Properties.Resources.InfoStringWelcomeMessage,
                ExchangeConfiguration.GetExchangeVersionName(Globals.exchangeConfiguration.exchangeVersion));
        }

        /// <summary>
        /// The wizard goes on only on a server with a supported version of Exchange.
        /// </summary>
        public override bool OnNextButton()
        {
            if (Globals.exchangeConfiguration.exchangeVersion == ExchangeConfiguration.ExchangeVersions.Unknown)
            {
                ShowErrorMessageBox(Properties.Resources.ErrorStringWelcomeExchangeNotFound);
                return false;
            }

            if (Globals.exchangeConfiguration.exchangeVersion == ExchangeConfiguration.ExchangeVersions.NotSupported)
            {
                ShowErrorMessageBox(Properties.Resources.ErrorStringWelcomeExhangeNotSupported);
                return false;
            }

            return true;
        }
    }
}
