/*
 * Shows a standard message box and returns the button the user pressed.
 */
using System.Windows.Forms;

namespace MPhoto.Utilities
{
    public static class CultureSupport
    {
        public static DialogResult ShowMessageBox(string Title, string Text, MessageBoxButtons Buttons)
        {
            return MessageBox.Show(Text, Title, Buttons);
        }
    }
}
