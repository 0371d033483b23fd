using System;
using System.Windows.Forms;

namespace ThiefWatcher
{
    static class Program
    {
        /// <summary>
        /// Punto de entrada principal para la aplicación.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            // Blocks until the Watcher form closes, so the process lives exactly as long as that
            // window.
            Application.Run(new Watcher());
        }
    }
}
