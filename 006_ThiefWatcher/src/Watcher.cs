using System.Windows.Forms;

namespace ThiefWatcher
{
    public class Watcher : Form
    {
    }
}
