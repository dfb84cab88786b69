using System;
using System.Windows.Forms;

namespace Zentevo.Tools.PDA
{
    public class ControlUtility
    {
        /// <summary>
        /// Sets the input mode of a TextBox control. Does not work for TouchScreen
        /// Keyboard input! Use this to force a user to insert digits only. The
        /// structure of code does not need to be rigid.
        /// </summary>
        /// <param name="control">InputBox control</param>
        /// <param name="mode">Mode x09</param>
        public static void SetInputMode(Control control, InputMode mode)
        {
            // The handle comes from the focused window, so the control must take focus first or
            // another window gets the message.
            control.Focus();
            IntPtr ptr = NativeMethods.GetFocus();
            NativeMethods.SendMessage(ptr, NativeMethods.EM_SETINPUTMODE, 0, (int)mode);
        }

        /// <summary>
        /// Sets the character to be displayed in place of the actual text, 
        /// as when entering a password. This provides a much better user experience then 
        /// setting Password by explicitly setting the font to WingDings(ugly changes).
        /// </summary>
        /// <param name="textBox"></param>
        /// <param name="passwordChar"></param>
        public static void SetPasswordChar(TextBox textBox, char passwordChar)
        {
            // Focus is saved because toggling Enabled below drops it.
            bool focused = textBox.Focused;

            textBox.PasswordChar = passwordChar;

            bool enabled = textBox.Enabled;
            // Flipping Enabled off and back forces the native edit box to use the new password
            // character; Refresh alone is not enough.
            textBox.Enabled = !enabled;
            textBox.Enabled = enabled;
            textBox.Refresh();
            if (focused)
                textBox.Focus();
        }

        /// <summary>
        /// The Windows CE .NET TextBox control Select() method does not move the 
        /// cursor to the end of the selection like in the desktop environment. You 
        /// have to call the SelectionStart and SelectionLength methods of the TextBox 
        /// control.
        /// </summary>
        /// <param name="textBox"></param>
        public static void SetCursorToEnd(TextBox textBox)
        {
            // Selecting the last character first scrolls the caret there; the empty selection then
            // puts it after the text.
            if (textBox.Text.Length > 0)
                textBox.Select(textBox.Text.Length - 1, 1);
            textBox.Select(textBox.Text.Length, 0);
        }
    }
}
