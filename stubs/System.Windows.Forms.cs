// Stand-in for Windows Forms (MessageBox, Control, Form), holding only the members the game calls.
// Windows Forms does not exist on .NET 10 under Linux, where the game runs on MonoGame DesktopGL:
// MessageBox writes its text to standard error; the Form found for the game window only keeps the
// minimum size it is given (the window itself is not touched).
using System;

namespace System.Windows.Forms
{
    public static class MessageBox
    {
        public static void Show(string text)
        {
            Console.Error.WriteLine(text);
        }
    }

    public class Control
    {
        public static Control FromHandle(IntPtr handle)
        {
            return new Form();
        }
    }

    public class Form : Control
    {
        public System.Drawing.Size MinimumSize { get; set; }
    }
}
