using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Windows;
using System.Windows.Media.Animation;

namespace SymeTra.Animation
{
    /// <summary>
    /// Plays a FrameCollection: at each frame's KeyTime its Setters are applied to the named
    /// elements. The animation repeats forever.
    /// </summary>
    public class FrameBasedAnimation : FrameworkElement
    {
        private Storyboard storyboard;

        public FrameBasedAnimation()
        {
            Frames = new FrameCollection();
            Visibility = Visibility.Collapsed;
        }

        /// <summary>
        /// The length of one cycle.
        /// </summary>
        public Duration Duration { get; set; }

        public FrameCollection Frames { get; set; }

        /// <summary>
        /// Builds one discrete key-frame animation per target object and property from the
        /// frames, then starts them, in a storyboard, relative to this element's name scope.
        /// </summary>
        public void Render()
        {
            if (storyboard != null)
            {
                storyboard.Stop(this);
            }
            var animations = new Dictionary<ObjectPropertyPair, ObjectAnimationUsingKeyFrames>();
            storyboard = new Storyboard();
            storyboard.Duration = Duration;
            storyboard.RepeatBehavior = RepeatBehavior.Forever;

            foreach (Frame frame in Frames)
            {
                foreach (Setter setter in frame)
                {
                    ObjectPropertyPair pair = new ObjectPropertyPair(setter.TargetName, setter.Property);
                    ObjectAnimationUsingKeyFrames animation;
                    if (!animations.TryGetValue(pair, out animation))
                    {
                        animation = new ObjectAnimationUsingKeyFrames();
                        Storyboard.SetTargetName(animation, setter.TargetName);
                        Storyboard.SetTargetProperty(animation, new PropertyPath(setter.Property));
                        animations.Add(pair, animation);
                        storyboard.Children.Add(animation);
                    }
                    animation.KeyFrames.Add(new DiscreteObjectKeyFrame(ConvertValue(setter), frame.KeyTime));
                }
            }

            storyboard.Begin(this, true);
        }

        /// <summary>
        /// Setter values written as text ("0.2") are converted to the property's type.
        /// </summary>
        private static object ConvertValue(Setter setter)
        {
            string text = setter.Value as string;
            if (text == null || setter.Property.PropertyType == typeof(string))
            {
                return setter.Value;
            }
            TypeConverter converter = TypeDescriptor.GetConverter(setter.Property.PropertyType);
            return converter.ConvertFrom(null, CultureInfo.InvariantCulture, text);
        }
    }
}
