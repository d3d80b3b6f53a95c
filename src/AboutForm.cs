/*
 * An empty window: the class declares no controls, members or behaviour of its own.
 */
using System.Windows.Forms;

namespace WelneRix
{
    public class AboutForm : Form
    {
    }
}
