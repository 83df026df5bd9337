// Stand-in for Rewired's Rewired.Dev.ActionIdFieldInfoAttribute: marks a constant with the
// category and name of the action whose id it holds. No behaviour.
using System;

namespace Rewired.Dev
{
    [AttributeUsage(AttributeTargets.Field)]
    public sealed partial class ActionIdFieldInfoAttribute : Attribute
    {
        public string categoryName { get; set; }
        public string friendlyName { get; set; }
    }
}
