// Stand-in for Odin Inspector: the inspector attributes the scripts use. They only decorate the
// editor's inspector, so they do nothing at run time; ButtonAttribute keeps its name so inspector
// buttons can be found by it.
using System;

namespace Sirenix.OdinInspector
{
    public enum ButtonSizes
    {
        Small
    }

    public enum TitleAlignments
    {
        Left
    }

    /// <summary>
    /// Shows the method as a button in the inspector, labelled with Name.
    /// </summary>
    public class ButtonAttribute : Attribute
    {
        public string Name { get; private set; }

        public ButtonAttribute(string name)
        {
            Name = name;
        }

        public ButtonAttribute(string name, ButtonSizes buttonSize)
        {
            Name = name;
        }
    }

    public class ReadOnlyAttribute : Attribute
    {
    }

    public class TitleGroupAttribute : Attribute
    {
        public TitleGroupAttribute(string title, string subtitle = null, TitleAlignments alignment = TitleAlignments.Left,
            bool horizontalLine = true, bool boldTitle = true, bool indent = false, float order = 0)
        {
        }
    }

    public class DisableInEditorModeAttribute : Attribute
    {
    }

    public class DisableInPlayModeAttribute : Attribute
    {
    }

    /// <summary>
    /// Shows the field only while the named member has the given value.
    /// </summary>
    public class ShowIfAttribute : Attribute
    {
        public ShowIfAttribute(string memberName, object value)
        {
        }
    }
}
