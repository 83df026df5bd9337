// Stand-in for Odin Inspector's attributes (Sirenix.OdinInspector, the ones the game uses):
// inspector drawing hints; they hold their arguments and do nothing.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes
    {
        Small = 0,
        Medium = 22,
        Large = 31,
        Gigantic = 62,
    }

    /// <summary>Shows a method as a button in the inspector.</summary>
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false, Inherited = true)]
    public partial class ButtonAttribute : Attribute
    {
        public ButtonAttribute() { }

        public ButtonAttribute(ButtonSizes size)
        {
            ButtonHeight = (int)size;
        }

        public int ButtonHeight { get; set; }
    }

    /// <summary>Shows the member in the inspector only while the condition holds.</summary>
    [AttributeUsage(AttributeTargets.All, AllowMultiple = true, Inherited = true)]
    public partial class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string condition, bool animate = true)
        {
            Condition = condition;
            Animate = animate;
        }

        public string Condition { get; set; }

        public bool Animate { get; set; }
    }
}
