/*
 * Class-only attribute, allowed at most once per class, that keeps the plugin name passed to its
 * constructor and returns it unchanged from GetName.
 */
using System;

namespace JalriTro.Plugins
{
    [AttributeUsage(AttributeTargets.Class)]
    public class Name : Attribute
    {
        private readonly string pluginName;
        public Name(string pluginName)
        {
            this.pluginName = pluginName;
        }
        public string GetName()
        {
            return this.pluginName;
        }
    }
}
