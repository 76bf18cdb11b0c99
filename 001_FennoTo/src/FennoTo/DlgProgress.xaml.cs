/*
 * Modal progress dialog. Run shows it over the owner, runs the work off the UI thread and returns
 * once the dialog has closed, so the caller reads the work's results right after. With autoClose
 * the dialog closes when the work returns; without it the work closes it by setting DialogResult
 * through the Dispatcher (as the async callers do when their awaited call ends).
 */
using System;
using System.Threading.Tasks;
using System.Windows;

namespace FennoTo
{
    public partial class DlgProgress : BaseWindow
    {
        private Action<DlgProgress> _Work;
        private bool _AutoClose;

        public DlgProgress()
        {
            InitializeComponent();
        }

        public static void Run(Window owner, Action<DlgProgress> work, bool autoClose = true)
        {
            var dlg = new DlgProgress();
            dlg.Owner = owner;
            dlg._Work = work;
            dlg._AutoClose = autoClose;
            dlg.ShowDialog();
        }

        private void Window_Loaded(object sender, RoutedEventArgs e)
        {
            Task.Run(() =>
            {
                try
                {
                    _Work(this);
                }
                finally
                {
                    if (_AutoClose)
                    {
                        Dispatcher.Invoke(new Action(() => Close()));
                    }
                }
            });
        }
    }
}
