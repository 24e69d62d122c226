/*
 * Class-only attribute, allowed at most once per class, holding one string fixed at construction
 * and returned unchanged by GetName.
 */
using System;

namespace JalriTro.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class Documentation : Attribute
    {
        private readonly string name;
        public Documentation(string name)
        {
            this.name = name;
        }
        public string GetName()
        {
            return this.name;
        }
    }
}
