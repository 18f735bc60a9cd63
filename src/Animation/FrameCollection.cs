using System.Collections.ObjectModel;

namespace SymeTra.Animation
{

    /// <summary>
    /// A collection of animation Frames which describes the evolution of visual
    /// property states over time.
    /// </summary>
    public class FrameCollection : ObservableCollection<Frame>
    {
    }
}
