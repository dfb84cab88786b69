// Stand-in for the device's Microsoft.WindowsCE.Forms assembly (no registry serves it): the
// on-screen keyboard's InputPanel, with only the member the library reads.
using System.Drawing;
using System.Windows.Forms;

namespace Microsoft.WindowsCE.Forms
{
    public class InputPanel
    {
        /// <summary>
        /// The input panel's rectangle: a strip 80 pixels high across the bottom of the primary
        /// screen.
        /// </summary>
        public Rectangle Bounds
        {
            get
            {
                Rectangle screen = Screen.PrimaryScreen.Bounds;
                return new Rectangle(screen.Left, screen.Bottom - 80, screen.Width, 80);
            }
        }
    }
}
