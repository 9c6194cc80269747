using System;

namespace NorleZo.Fiscalisation.Storage
{
    /// <summary>
    /// Names a type in a <see cref="JsonFileStorage"/> (file names and allowed types) instead of its
    /// class name.
    /// </summary>
    [AttributeUsage(AttributeTargets.Class, Inherited = false)]
    public class StorageNameAttribute : Attribute
    {
        public StorageNameAttribute(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }
}
