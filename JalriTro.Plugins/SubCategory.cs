/*
 * Class-only attribute, allowed at most once per class, storing a subcategory string given at
 * construction, which GetName returns as passed.
 */
using System;

namespace JalriTro.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class SubCategory : Attribute
    {
        private readonly string name;
        public SubCategory(string name)
        {
            this.name = name;
        }
        public string GetName()
        {
            return this.name;
        }
    }
}
