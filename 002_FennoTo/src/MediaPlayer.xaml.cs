/*
 * Playback window whose MediaElement and progress bar are filled by ContentManager.LoadMediaData
 * from the list pages. When progress reaches its maximum, the controls are enabled and the start
 * toggle is checked, which starts playback. A dispatcher timer, started once the media opens,
 * moves the position slider and updates the elapsed/total label. Clicking the slider seeks by the
 * click's horizontal fraction, and closing aborts the download and stops the timer.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Shapes;
using FennoTo.Classes;
using System.Windows.Threading;
using System.IO;

namespace FennoTo
{
    /// <summary>
    /// MediaPlayer.xaml の相互作用ロジック
    /// </summary>
    public partial class MediaPlayer : System.Windows.Window
    {
        private DispatcherTimer _Timer = new DispatcherTimer();
        public MediaPlayer()
        {
            InitializeComponent();

            _Timer.Interval = new TimeSpan(5000);
            _Timer.Tick += new EventHandler(_Timer_Tick);
        }

        private void PrgProgress_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if ((sender as ProgressBar).Value >= (sender as ProgressBar).Maximum)
            {
                (sender as ProgressBar).Visibility = Visibility.Hidden;
                this.DocMediaControl.IsEnabled = true;
                // Checking the toggle raises BtnStart_Checked, which calls Start.
                this.BtnStart.IsChecked = true;
            }
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            ContentManager.Content.AbortDownload(false);
            _Timer.Stop();
        }

        private void Window_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == System.Windows.Input.Key.F1)
            {
                String path = System.IO.Path.ChangeExtension(System.Windows.Forms.Application.ExecutablePath, "chm");
                System.Windows.Forms.Help.ShowHelp(null, path);
            }
        }

        private void MetPlayer_MediaOpened(object sender, RoutedEventArgs e)
        {
            // The slider works in milliseconds, the same unit the timer writes from Position.
            this.SldSeconds.Maximum = this.MetPlayer.NaturalDuration.TimeSpan.TotalMilliseconds;
            _Timer.Start();
        }

        void _Timer_Tick(object sender, EventArgs e)
        {
            this.SldSeconds.Value = this.MetPlayer.Position.TotalMilliseconds;
            string format;

            if (this.MetPlayer.NaturalDuration.HasTimeSpan)
            {
                // Hours are shown only for media an hour or longer: a 3:30 clip at 2:05 reads
                // 02:05/03:30, and a 1:10:00 film reads 00:20:00/01:10:00. Adding the span to new
                // DateTime(0), which is midnight, lets a time format render it.
                format = "HH:mm:ss";
                if (this.MetPlayer.NaturalDuration.TimeSpan.TotalHours < 1)
                {
                    //１時間未満時
                    format = "mm:ss";
                }

                LblTime.Content = string.Format("{0}/{1}",
                    new DateTime(0).Add(MetPlayer.Position).ToString(format),
                    new DateTime(0).Add(MetPlayer.NaturalDuration.TimeSpan).ToString(format));
            }
        }

        private void MetPlayer_MediaEnded(object sender, RoutedEventArgs e)
        {
            this.Stop();
        }

        private void BtnStart_Checked(object sender, RoutedEventArgs e)
        {
            this.Start();
        }

        private void BtnStart_Unchecked(object sender, RoutedEventArgs e)
        {
            this.Pause();
        }

        private void BtnStop_Click(object sender, RoutedEventArgs e)
        {
            this.Stop();
        }

        private void SldSeconds_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // Maps the click's X position to a time: on a 300-pixel slider with Maximum 60000, a
            // click at 150 seeks to 30000 ms.
            double milliseconds = e.GetPosition(SldSeconds).X / SldSeconds.ActualWidth * SldSeconds.Maximum;
            MetPlayer.Position = new TimeSpan(0, 0, 0, 0, (int)(milliseconds));
        }

        private void Start()
        {
            this.MetPlayer.Play();
            this.BtnStart.Content = "PAUSE";
        }

        private void Pause()
        {
            this.MetPlayer.Pause();
            this.BtnStart.Content = "START";
        }

        private void Stop()
        {
            this.MetPlayer.Stop();
            this.BtnStart.Content = "START";
            // Unchecking raises BtnStart_Unchecked, so Pause runs after Stop as well.
            this.BtnStart.IsChecked = false;
        }

        private void SldSeconds_MouseMove(object sender, MouseEventArgs e)
        {
            double milliseconds = e.GetPosition(SldSeconds).X / SldSeconds.ActualWidth * SldSeconds.Maximum;
            if (this.MetPlayer.NaturalDuration.HasTimeSpan)
            {
                string format = "HH:mm:ss";
                if (this.MetPlayer.NaturalDuration.TimeSpan.TotalHours < 1)
                {
                    //１時間未満時
                    format = "mm:ss";
                }
                // The tooltip uses the same position-to-time mapping as a click and the same
                // format as the label.
                SldSeconds.ToolTip = new DateTime(0).Add(new TimeSpan(0, 0, 0, 0, (int)(milliseconds))).ToString(format);
            }
        }

    }
}
