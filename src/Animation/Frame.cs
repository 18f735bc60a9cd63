using System.Collections.ObjectModel;
using System.Windows;
using System.Windows.Media.Animation;

namespace SymeTra.Animation
{
    /// <summary>
    ///	 Defines a collection of Setter objects that set the visual property state 
    ///	 of targeted properties at a specific time in an animation.
    /// </summary>
    public class Frame : ObservableCollection<Setter>
    {
        /// <summary>
        ///	 The time the Setters in this collection should be applied 
        ///	 to the target properties.
        /// </summary>
        public KeyTime KeyTime { get; set; }
    }
}
