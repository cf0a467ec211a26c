using System;

namespace AKT3.Classes.Extensions
{
    /// <summary>
    /// Caption (Name) and tooltip (Description) of a column that shows the property.
    /// </summary>
    [AttributeUsage(AttributeTargets.Property)]
    public class DispAttribute : Attribute
    {
        public string Name { get; set; }
        public string Description { get; set; }
    }
}
