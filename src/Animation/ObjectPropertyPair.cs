using System.Windows;

namespace SymeTra.Animation
{
    /// <summary>
    /// Represents a combination of an object name and one of its properties.
    /// This type used to organize animations by target object/property.
    /// </summary>
    internal class ObjectPropertyPair
    {
        //Gets or sets the name of the target object this animation will
        //modify.
        public string TargetName { get; set; }

        //Gets or sets the property of the object this animation will modify.
        public DependencyProperty TargetProperty { get; set; }

        //Initializes a new instance of the ObjectPropertyPair class with the 
        //specified object/property
        public ObjectPropertyPair(string targetName, 
             DependencyProperty targetProperty) 
        {
            TargetName = targetName;
            TargetProperty = targetProperty;
        }

        // Replacing Equals also makes it necessary to implement GetHashCode.
        public override bool Equals(object obj)
        {
            ObjectPropertyPair pair = obj as ObjectPropertyPair;
            if (pair == null)
            {
                return false;
            }

            // Names compare by value, but DependencyProperty has no == overload, so properties
            // compare by reference and only the same registered property instance matches.
            return (TargetName == pair.TargetName) && 
                     (TargetProperty == pair.TargetProperty);
        }

        //Provide an override to GetHashCode consistent with our overriden
        //Equals method
        public override int GetHashCode()
        {
            // Both members must be non-null before hashing, or this throws; XOR keeps the hash
            // equal for equal pairs.
            return TargetName.GetHashCode() ^ TargetProperty.GetHashCode();
        }
    }
}
