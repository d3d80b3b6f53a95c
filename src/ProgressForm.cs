/*
 * An empty window class with no controls or members of its own.
 */
using System.Windows.Forms;

namespace WelneRix
{
    public class ProgressForm : Form
    {
    }
}
