using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace Autodesk.AutoCAD.ViewModel.CommandLine
{
    /// <summary>
    /// This class is the base class for a dwg content hint item.
    /// A content hint item is a command line item that can have a thumbnail preview.
    /// </summary>
    internal abstract class DwgContentHintItem : LazyLoadHintItem
    {
        /// <summary>
        /// Returning null is allowed and leaves the preview image out of the tooltip.
        /// </summary>
        protected abstract System.Windows.Media.ImageSource GetObjectThumbnail();

        public DwgContentHintItem()
        {
            // Every content entry and every subclass is tagged as drawing content, whatever the
            // subclass sets later.
            Type = HintCategoryType.DwgContent;
        }

        protected override object CreateTooltip()
        {
            // A new tooltip and panel are built on each call, so no visual element is shared
            // between tooltips.
            var toolTip = new RibbonToolTip();
            var panel = new StackPanel
            {
                MinWidth = 80,
                MaxWidth = 240,
                Orientation = System.Windows.Controls.Orientation.Vertical
            };

            // Create tooltip title at the top
            var title = new TextBlock()
            {
                Text = ToolTipTitle,
                Margin = new Thickness(0, 4, 0, 6),
                FontWeight = FontWeights.Bold,
                TextWrapping = TextWrapping.Wrap,
                VerticalAlignment = VerticalAlignment.Center,
            };
            // The title always comes first; the image and footer are added below it in that order.
            panel.Children.Add(title);

            // Create preview image
            var image = GetObjectThumbnail();
            if (image != null)
            {
                Image previewImage = new Image()
                {
                    Margin = new Thickness(0, 4, 0, 11),
                    Source = image,
                    Stretch = System.Windows.Media.Stretch.Uniform,
                    MaxWidth = 120
                };
                panel.Children.Add(previewImage);
            }

            // Create two rectangles for a separator and the tooltip footer text
            if (!string.IsNullOrEmpty(ToolTipFooter))
            {
                // The negative side margins of -11 stretch the separator past the panel padding to
                // the tooltip edges.
                var rect1 = new Rectangle()
                {
                    Margin = new Thickness(-11, 0, -11, 0),
                    Height = 1,
                    Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(188, 188, 188)),
                };
                panel.Children.Add(rect1);

                // The darker line (188) followed by the lighter line (247) forms a two-tone
                // separator, so the order of these two rectangles matters.
                var rect2 = new Rectangle()
                {
                    Margin = new Thickness(-11, 0, -11, 0),
                    Height = 1,
                    Fill = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Color.FromRgb(247, 247, 247)),
                };
                panel.Children.Add(rect2);

                var footer = new TextBlock()
                {
                    Text = ToolTipFooter,
                    Margin = new Thickness(0, 4, 0, -4),
                    FontWeight = FontWeights.Bold,
                    TextWrapping = TextWrapping.Wrap,
                };
                // Aligns the title to the bottom only when a footer is shown; otherwise it stays
                // centred.
                title.VerticalAlignment = VerticalAlignment.Bottom;
                panel.Children.Add(footer);
            }
            toolTip.CustomContent = panel;
            // Help is turned off because the tooltip shows only custom content.
            toolTip.IsHelpEnabled = false; 

            return toolTip;
        }

        /// <summary>
        /// Gets the title displayed in the tooltip
        /// </summary>
        protected virtual string ToolTipTitle
        {
            get
            {
                // The title defaults to the entry's value, which is the unprefixed content name.
                return Value;
            }
        }

        /// <summary>
        /// Gets the footer displayed in the tooltip
        /// </summary>
        protected virtual string ToolTipFooter
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Gets the prefix to be used in the name generation
        /// </summary>
        protected virtual string NamePrefix
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// Generates the full name by formatting the prefix and content name
        /// </summary>
        protected virtual string GenerateName(string contentName)
        {
            // With an empty prefix the name is the bare content name; with prefix "Layer" and name
            // "0" it becomes "Layer: 0".
            if (string.IsNullOrEmpty(NamePrefix))
            {
                return contentName;
            }
            return string.Format("{0}: {1}", NamePrefix, contentName);
        }
    }

    /// <summary>
    /// This class is the base class for a BOL content hint item
    /// </summary>
    internal abstract class BOLHintItem : DwgContentHintItem
    {
        public INamedValue ContentData { get; set; }

        public BOLHintItem(INamedValue contentData)
        {
            // With null data the entry keeps its default Name and Value, and ContentData stays
            // null.
            if (contentData != null)
            {
                ContentData = contentData;
                // GenerateName is virtual and runs inside the base constructor, so a subclass
                // override runs before the subclass's own constructor body.
                Name = GenerateName(contentData.Name);
                Value = contentData.Name;
            }
        }
    }
}
