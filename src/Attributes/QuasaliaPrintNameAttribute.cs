/*
 * Marks a data property with the label to print when a template element gives no explicit text.
 */
using System;

namespace GarlaLin.Attributes
{
    public class QuasaliaPrintNameAttribute : Attribute
    {
        public string Name { get;private set ; }

        public QuasaliaPrintNameAttribute(string name)
        {
            this.Name = name;
        }
    }
}
