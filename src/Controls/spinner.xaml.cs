/*
 * Builds a frame animation over the canvas's lines so that, one second per frame, each line in
 * turn is set to full opacity while the next line and the line four places back are set to 0.2.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using SymeTra.Animation;
using System.Windows.Media.Animation;
using System.Windows.Markup;
using System.Windows.Shapes;

namespace SymeTra.Controls
{
    /// <summary>
    /// Interaction logic for Spinner.xaml
    /// </summary>
    public partial class Spinner : UserControl
    {
        public Spinner()
        {
            InitializeComponent();

            KeyTime kt = KeyTime.FromTimeSpan(TimeSpan.FromSeconds(0));
            int lineCount = canvas.Children.Count;

            // One second per line, so the frames laid out below fill the whole duration.
            frameAnim.Duration = new Duration(TimeSpan.FromSeconds(lineCount));

            for (int i = 0; i < lineCount; i++)
            {
                SymeTra.Animation.Frame f = new SymeTra.Animation.Frame();
                frameAnim.Frames.Add(f);

                f.KeyTime = kt;

                kt = KeyTime.FromTimeSpan(kt.TimeSpan + TimeSpan.FromSeconds(1));

                // Adding lineCount before the modulo keeps the index from going negative for early
                // frames; with 8 lines, frame 1 dims line (1+8-4)%8 = 5.
                f.Add(new Setter(UIElement.OpacityProperty, "0.2", ((Line)canvas.Children[(i + lineCount - 4) % lineCount]).Name));
                f.Add(new Setter(UIElement.OpacityProperty, "1",   ((Line)canvas.Children[(i + 0)             % lineCount]).Name));
                f.Add(new Setter(UIElement.OpacityProperty, "0.2", ((Line)canvas.Children[(i + 1)             % lineCount]).Name));
            }

            frameAnim.Render();
        }
    }
}
