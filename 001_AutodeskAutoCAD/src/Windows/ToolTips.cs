/*
 * Works out the help source and help topic for a ribbon tooltip or ribbon item, and supplies an
 * image that refreshes its bound picture when the color theme changes. HelpInformation fills both
 * values in its constructor through a chain of fallbacks: the tooltip's own help properties, then
 * attached properties on the tooltip content, then the ribbon item, then a split button's command
 * or an application menu item's macro. Each stage runs only while both values are still empty.
 * Macros are turned into a topic by evaluating them as DIESEL when they start with "$" and then
 * keeping their first word.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using Autodesk.AutoCAD.ApplicationServices.Core;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.Internal.Windows;
using Autodesk.AutoCAD.Ribbon;
using Autodesk.AutoCAD.Windows.Data;
using Autodesk.Windows;

namespace Autodesk.AutoCAD.Windows
{
    internal class HelpInformation
    {
        private string mHelpSource;
        private string mHelpTopic;

        public HelpInformation(object sender)
        {
            Parse(sender);
        }

        public string Source
        {
            get { return mHelpSource; }
        }

        public string Topic
        {
            get { return mHelpTopic; }
        }

        /// <summary>
        /// True when either value is non-empty, so a later fallback stage runs only when both are
        /// empty.
        /// </summary>
        private bool IsValid()
        {
            return (!string.IsNullOrEmpty(mHelpSource) || !string.IsNullOrEmpty(mHelpTopic));
        }

        private void Parse(object sender)
        {
            Autodesk.Windows.RibbonItem rItem = null;
            // The sender may be a ToolTip, whose DataContext supplies the ribbon item, or it may
            // be the ribbon item itself.
            Autodesk.Internal.Windows.ToolTip tooltip = sender as Autodesk.Internal.Windows.ToolTip;
            if (tooltip != null)
            {
                rItem = tooltip.DataContext as Autodesk.Windows.RibbonItem;
            }
            else
            {
                rItem = sender as Autodesk.Windows.RibbonItem; 
            }

            if (tooltip != null)
            {
                // A missing Uri becomes an empty string, so the source is never null after this
                // point and IsValid can test it.
                mHelpSource = tooltip.HelpSource == null ? string.Empty : tooltip.HelpSource.OriginalString;
                mHelpTopic = tooltip.HelpTopic;

                if (!IsValid())
                {
                    if (tooltip.Content is DependencyObject)
                    {
                        Uri helpSource = ((DependencyObject)tooltip.Content).GetValue(ToolTipHelpService.HelpSourceProperty) as Uri;
                        if (helpSource != null)
                        { 
                            mHelpSource = helpSource.OriginalString;
                        }
                        // The topic is overwritten here even when the attached value is null, but
                        // the source keeps its empty string when no attached Uri is found.
                        mHelpTopic = ((DependencyObject)tooltip.Content).GetValue(ToolTipHelpService.HelpTopicProperty) as string;
                    }
                }
            }

            if (!IsValid() && (rItem != null))
            { 
                mHelpSource = rItem.HelpSource == null ? string.Empty : rItem.HelpSource.OriginalString;
                mHelpTopic = rItem.HelpTopic; 
            }

            if (!IsValid())
            {
                // A split button takes its help from its Current entry if that is a
                // RibbonCommandButton, otherwise from its first item. The recursive
                // HelpInformation then runs the whole chain on that command's tooltip.
                if (rItem is Autodesk.Windows.RibbonSplitButton)
                {
                    Autodesk.Windows.RibbonSplitButton splitButton = rItem as Autodesk.Windows.RibbonSplitButton;
                    Autodesk.AutoCAD.Ribbon.RibbonCommandButton command = splitButton.Current == null ? null : splitButton.Current as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;
                    if (command == null && splitButton.Items.Count > 0)
                    {
                        command = splitButton.Items[0] as Autodesk.AutoCAD.Ribbon.RibbonCommandButton;
                    }

                    if ((command != null) && (command.ToolTip != null))
                    {
                        HelpInformation mSplitInfo = new HelpInformation(command.ToolTip);
                        mHelpSource = mSplitInfo.Source;
                        mHelpTopic = mSplitInfo.Topic;
                    }
                }
                else if (rItem is Autodesk.Windows.ApplicationMenuItem)
                {
                    mHelpSource = rItem.HelpSource == null ? string.Empty : rItem.HelpSource.OriginalString;
                    // Application menu items carry no topic of their own here, so the topic is
                    // derived from the item's CommandParameter, read as a macro.
                    mHelpTopic = HelpInformation.GetTopicFromMacro((rItem as Autodesk.Windows.RibbonCommandItem).CommandParameter as string);
                }
            }
        }

        /// <summary>
        /// A null or empty macro takes the else branch and yields null. A "$" macro that does not
        /// evaluate to text starting with "$M=" yields an empty string.
        /// </summary>
        public static string GetTopicFromMacro(string macro)
        {
            string topic = string.Empty;

            if (!string.IsNullOrEmpty(macro) &&
                macro.StartsWith(@"$", StringComparison.Ordinal))
            {
                //the HELP macro is a diesel macro so evaluate it first to get the real macro
                //for example $m=HELP POINTCLOUDATTACH
                string evaluatedmacro = Autodesk.AutoCAD.ApplicationServices.Core.Application.EvaluateDiesel(macro);
                // Substring(3) drops the three-character "$M=" prefix. For example, "$M=HELP X"
                // leaves "HELP X", which gives "HELP".
                if (evaluatedmacro != null && evaluatedmacro.StartsWith(@"$M=", StringComparison.Ordinal))
                {
                    //remove any " ^C^C" part of the macro
                    topic = HelpInformation.ExtractFirstWord(evaluatedmacro.Substring(3));
                }
            }
            else
            {
                //remove any " ^C^C" part of the macro
                topic = HelpInformation.ExtractFirstWord(macro);
            }

            return topic; 
        }

        /// <summary>
        /// Returns the first run of letters, digits, hyphens and underscores. An underscore can
        /// only continue a run, while a hyphen can also start one. For example, "-LAYER " gives
        /// "-LAYER", "_x" gives "x", and "CVADD Name" gives "CVADD".
        /// </summary>
        private static string ExtractFirstWord(string macro)
        {
            if (string.IsNullOrEmpty(macro))
            { 
                return null; 
            }

            int start = -1;
            int end = -1;

            //look for the first group of letters or digits in the string
            //usually it is formatted like "QNEW " or "CVADD Name" or "HELP assist H_Multiple Points Cloud Selection "
            //String must start with a letter or digit and then letters, digits and underscore are allowed
            //This is enough to filter out most other strings like //CMD:
            for (int i = 0; i < macro.Length; i++)
            {
                if (char.IsLetterOrDigit(macro[i]) || (macro[i] == '-') || ((macro[i] == '_') && (start != -1)))
                {
                    if (start == -1)
                    { 
                        start = i; 
                    }
                    end = i + 1;
                }
                else
                {
                    // Leading separators are skipped. The first separator after a run has begun
                    // ends the scan.
                    if (end != -1)
                    {
                        break;
                    }
                }
            }

            //if we didnt find any letter or digits then dont return a topic
            if (start == -1 || end == -1)
            {
                // Both indexes are set together, so this is reached only when no word character
                // exists, as in "  ^ ".
                return null;
            }
            else
            {
                return macro.Substring(start, end - start);
            }
        }
    }

    /// <summary>
    /// Subscribes to the COLORTHEME system variable when it is created, so any theme change
    /// re-applies the Source binding.
    /// </summary>
    internal class ThemedImage : System.Windows.Controls.Image
    {
        public ThemedImage()
        {
            // If the variable is not found, no handler is attached and the image never refreshes
            // on a theme change.
            SystemVariable theme = Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.SystemVariables["COLORTHEME"];
            if(theme != null)
            {
                theme.PropertyChanged += OnThemeChanged;
            }
        }

        private void OnThemeChanged(object obj, System.ComponentModel.PropertyChangedEventArgs args)
        {
            BindingExpression expression = GetBindingExpression(System.Windows.Controls.Image.SourceProperty);
            if(expression != null)
            {
                // Re-reads the bound value into Source so a converter can pick the image for the
                // new theme. An image without a Source binding is left unchanged.
                expression.UpdateTarget();
            }
        }
    }
}
