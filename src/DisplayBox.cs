using System.Windows.Forms;

namespace VelteTo
{
    /// <summary>
    /// The wizard's message box. A detail that is not empty is shown below the message.
    /// </summary>
    class DisplayBox
    {
        public static DialogResult Show(IWin32Window owner, string text, string caption, MessageBoxButtons buttons, MessageBoxIcon icon, string detailedMessage)
        {
            if (!string.IsNullOrEmpty(detailedMessage))
                text = text + "\r\n\r\n" + detailedMessage;

            return MessageBox.Show(owner, text, caption, buttons, icon);
        }
    }
}
