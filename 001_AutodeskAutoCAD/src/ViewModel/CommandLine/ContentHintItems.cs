/*
 * Builds the drop-down's suggestions for commands, system variables and drawing content, and the
 * text each one sends to the command line when chosen, which CommandLineViewModel passes to
 * SendStringToExecute. A command item takes its text from a CommandLineItem. Each named-object
 * kind gives only its prefix and a command template, and NamedObjectHintItem formats the item's
 * Value into that template. A hatch pattern builds its own HATCH command line.
 */
using System.Windows.Media;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// A command or system variable; choosing it types its name.
    /// </summary>
    internal class CommandSysvarHintItem : AcHintItem
    {
        public CommandSysvarHintItem(CommandLineItem item)
        {
            Type = HintCategoryType.Command;
            // A null item leaves Name and Value as the base class sets them; only Type is
            // assigned.
            if (item != null)
            {
                // Name and Value both hold the item's text, so the text shown and the text sent
                // are the same.
                Name = item.Value;
                Value = item.Value;
            }
        }
    }

    /// <summary>
    /// A named object of the drawing, shown as "Prefix: name"; choosing it runs the command
    /// line that makes it current (or, for a block, inserts it). Named objects have no icon or
    /// thumbnail here.
    /// </summary>
    internal abstract class NamedObjectHintItem : BOLHintItem
    {
        protected NamedObjectHintItem(INamedValue contentData) : base(contentData)
        {
        }

        /// <summary>
        /// A composite format string whose {0} takes the object's Value; each kind below supplies
        /// one.
        /// </summary>
        protected abstract string CommandFormat { get; }

        public override string GetCommandExecutableString()
        {
            // For a LayerContentHintItem whose Value is Walls, this gives CLAYER "Walls" followed
            // by a trailing space. The name sits in double quotes.
            return string.Format(CommandFormat, Value);
        }

        protected override ImageSource CreateItemIcon()
        {
            return null;
        }

        protected override ImageSource GetObjectThumbnail()
        {
            return null;
        }
    }

    internal class BlockContentHintItem : NamedObjectHintItem
    {
        public BlockContentHintItem(INamedValue contentData) : base(contentData) { }
        protected override string NamePrefix => "Block";
        /// <summary>
        /// Unlike the other kinds, a block is inserted rather than made current.
        /// </summary>
        protected override string CommandFormat => "-INSERT \"{0}\" ";
    }

    internal class LayerContentHintItem : NamedObjectHintItem
    {
        public LayerContentHintItem(INamedValue contentData) : base(contentData) { }
        protected override string NamePrefix => "Layer";
        protected override string CommandFormat => "CLAYER \"{0}\" ";
    }

    internal class TextStyleContentHintItem : NamedObjectHintItem
    {
        public TextStyleContentHintItem(INamedValue contentData) : base(contentData) { }
        protected override string NamePrefix => "Text Style";
        protected override string CommandFormat => "TEXTSTYLE \"{0}\" ";
    }

    internal class VisualStyleContentHintItem : NamedObjectHintItem
    {
        public VisualStyleContentHintItem(INamedValue contentData) : base(contentData) { }
        protected override string NamePrefix => "Visual Style";
        protected override string CommandFormat => "VSCURRENT \"{0}\" ";
    }

    internal class DimStyleContentHintItem : NamedObjectHintItem
    {
        public DimStyleContentHintItem(INamedValue contentData) : base(contentData) { }
        protected override string NamePrefix => "Dimension Style";
        protected override string CommandFormat => "DIMSTYLE _R \"{0}\" ";
    }

    /// <summary>
    /// A hatch pattern; choosing it starts HATCH with that pattern.
    /// </summary>
    internal class HatchContentHintItem : DwgContentHintItem
    {
        public HatchContentHintItem(string pattern)
        {
            // The shown Name comes from GenerateName, while Value keeps the bare pattern that the
            // command string uses.
            Name = GenerateName(pattern);
            Value = pattern;
        }

        protected override string NamePrefix => "Hatch";

        public override string GetCommandExecutableString()
        {
            // A pattern ANSI31 gives -HATCH _P "ANSI31" followed by a trailing space.
            return string.Format("-HATCH _P \"{0}\" ", Value);
        }

        protected override ImageSource CreateItemIcon()
        {
            return null;
        }

        protected override ImageSource GetObjectThumbnail()
        {
            return null;
        }
    }
}
