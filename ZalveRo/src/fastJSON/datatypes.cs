using System;

namespace fastJSON
{
    // prototypes for the delegate hydrator : Reflection on the JSON "compiled into code"
    public delegate object Deserialize(string data);
    /// <summary>
    /// Delegate types for converting between objects and JSON text.
    /// </summary>
    public delegate string Serialize(object data);

    /// <summary>
    /// Holds one member's name, getter delegate and declared type for serialisation.
    /// </summary>
    internal struct Getters
    {
        public string Name;
        public Reflection.GenericGetter Getter;
        public Type propertyType;
    }
}
