/*
 * A media player control with a play/pause toggle, five-second skip buttons, and a position slider
 * that has elapsed and remaining time labels. When the media element loads or reaches its end,
 * playback is paused at one millisecond with scrubbing on, and the timeline is reset. Opening the
 * media sets the slider range in seconds and starts a one-second timer, which pulls the playback
 * position into the slider and labels. isTimerTick stops those timer writes from seeking the media
 * again.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Threading;

namespace SymeTra.Controls
{
    /// <summary>
    /// Interaction logic for VideoPlay.xaml
    /// </summary>
    public partial class VideoPlay : UserControl
    {
        DispatcherTimer timer;
        /// <summary>
        /// True only while Timer_Tick writes the slider value, so SliderPosition_ValueChanged can
        /// ignore that write.
        /// </summary>
        bool isTimerTick = false;

        public VideoPlay()
        {
            InitializeComponent();
            mediaElement.Unloaded += new RoutedEventHandler(MediaElement_Unloaded);
            mediaElement.Loaded += new RoutedEventHandler(MediaElement_Loaded);
            mediaElement.MediaEnded += new RoutedEventHandler(MediaElement_MediaEnded);
        }
        private void MediaElement_MediaEnded(object sender, RoutedEventArgs e)
        {
            // Unchecking the toggle, if it was checked, also runs BtnPlay_Unchecked, which pauses
            // and shows the start image again.
            setButtonStatus(true, false, false);
            mediaElement.ScrubbingEnabled = true;
            mediaElement.Pause();
            // Seeking to one millisecond while paused leaves the player ready at the start for the
            // next play.
            mediaElement.Position = TimeSpan.FromMilliseconds(1);
            resetTimeLime();
        }
        private void MediaElement_Loaded(object sender, RoutedEventArgs e)
        {
            mediaElement.ScrubbingEnabled = true;
            mediaElement.Pause();
            mediaElement.Position = TimeSpan.FromMilliseconds(1);
        }
        private void MediaElement_Unloaded(object sender, RoutedEventArgs e)
        {
            ((MediaElement)sender).Stop();

            if (timer != null)
            {
                timer.Stop();
            }

            resetTimeLime();
        }

        /// <summary>
        /// The arguments are ignored: the method only clears btnPlay's checked state.
        /// </summary>
        public void setButtonStatus(bool play, bool stop, bool pause)
        {
            btnPlay.IsChecked = false;
        }

        private void BtnFastFoward_Click(object sender, RoutedEventArgs e)
        {
            // The slider and labels show the new position at the next timer tick.
            mediaElement.Position += TimeSpan.FromSeconds(5);
        }

        private void BtnFastBack_Click(object sender, RoutedEventArgs e)
        {
            mediaElement.Position -= TimeSpan.FromSeconds(5);
        }

        private void BtnPlay_Checked(object sender, RoutedEventArgs e)
        {
            startImg.Visibility = Visibility.Hidden;
            pauseImg.Visibility = Visibility.Visible;
            mediaElement.Play();
        }

        private void BtnPlay_Unchecked(object sender, RoutedEventArgs e)
        {
            startImg.Visibility = Visibility.Visible;
            pauseImg.Visibility = Visibility.Hidden;
            mediaElement.Pause();
        }

        private void SliderPosition_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // This also runs when resetTimeLime writes Value, so that write seeks the media as
            // well. Timer_Tick's writes only follow the playback and seek nothing.
            if (isTimerTick)
                return;
            mediaElement.Position = TimeSpan.FromSeconds(sliderPosition.Value);
        }

        private void MediaElement_MediaOpened(object sender, RoutedEventArgs e)
        {
            if (mediaElement.NaturalDuration.HasTimeSpan)
            {
                sliderPosition.Maximum = mediaElement.NaturalDuration.TimeSpan.TotalSeconds;
            }
            else
            {
                // Media with no known duration, such as a live stream, gets a zero-length slider.
                sliderPosition.Maximum = 0;
            }
            resetTimeLime();
            timer = new DispatcherTimer();
            timer.Interval = TimeSpan.FromSeconds(1);
            timer.Tick += Timer_Tick;
            timer.Start();
        }

        private void resetTimeLime()
        {
            sliderPosition.Value = 0;
            leftLabel.Content = changeTimeLineToStr(0);
            rightLbel.Content = changeTimeLineToStr((int)sliderPosition.Maximum);
        }
        private void Timer_Tick(object sender, EventArgs e)
        {
            // The seconds are truncated, so a position of 75.9 s shows as 75.
            int elapsedTime = (int)mediaElement.Position.TotalSeconds;
            isTimerTick = true;
            sliderPosition.Value = elapsedTime;
            isTimerTick = false;

            leftLabel.Content = changeTimeLineToStr(elapsedTime); 

            // For example, a Maximum of 600.4 and an elapsed time of 75 give (int)525.4 = 525,
            // shown as "08:45".
            int remainTime = (int)(sliderPosition.Maximum - elapsedTime);
            rightLbel.Content = changeTimeLineToStr(remainTime);
        }

        /// <summary>
        /// Formats whole seconds as mm:ss, or as hh:mm:ss from one hour up. For example, 3725 gives
        /// "01:02:05" and 45 gives "00:45".
        /// </summary>
        private string changeTimeLineToStr(int elapsedTime)
        {
            string timeText = string.Empty;

            if (elapsedTime >= 3600)
            {
                timeText = string.Format("{0:D2}", elapsedTime / 3600) + ":";
                elapsedTime = elapsedTime % 3600;
            }
            // Once an hour part exists, minutes are always written, so 3605 gives "01:00:05"
            // rather than "01:05".
            if (elapsedTime >= 60 || !string.IsNullOrEmpty(timeText))
            {
                timeText += string.Format("{0:D2}", elapsedTime / 60) + ":";
                elapsedTime = elapsedTime % 60;
            }
            if (string.IsNullOrEmpty(timeText))
            {
                timeText = "00:";
            }

            timeText += string.Format("{0:D2}", elapsedTime);

            return timeText;
        }
    }
}
