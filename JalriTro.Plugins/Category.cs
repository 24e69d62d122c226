/*
 * Class-only attribute, allowed at most once per class, that stores a category string at
 * construction and returns it unchanged from GetName.
 */
using System;

namespace JalriTro.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class Category : Attribute
    {
        private readonly string name;
        public Category(string name)
        {
            this.name = name;
        }
        public string GetName()
        {
            return this.name;
        }
    }
}
