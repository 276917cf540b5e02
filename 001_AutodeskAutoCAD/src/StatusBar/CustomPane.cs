using System.Windows;
using System.Windows.Markup;

namespace Autodesk.AutoCAD.StatusBar
{
/// <summary>
/// Class defining a pane in the status bar that has a client area of a certain size with the DataTemplate specified using the Content property
/// **The class is exposed to XAML that allows the client to specify the pane using the content property and the DataTemplate</summary>
/// <className version="1.0" group="Pane"/>
[ContentProperty("Content")]
public class CustomPane : Pane
{
    public CustomPane()
    {
    }

    /// <summary>
    /// Content stays null until a template is assigned. The ContentProperty attribute on the class
    /// maps a child element written in XAML to this property, so the template can be placed
    /// directly inside the pane.
    /// </summary>
    public static readonly DependencyProperty ContentProperty =
        DependencyProperty.Register("Content", typeof(DataTemplate), typeof(CustomPane),
            new PropertyMetadata(null));

    /// <summary>
    ///Gets or sets the data obejcts for the child controls of this pane
    ///</summary>
    public DataTemplate Content
    {
        get { return (DataTemplate)GetValue(ContentProperty); }
        set { SetValue(ContentProperty, value); }
    }
}
}
