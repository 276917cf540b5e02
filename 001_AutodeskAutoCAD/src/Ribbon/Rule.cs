/*
 * Holds one contextual tab rule read from XAML: an id, display text, theme, the tab ids it adds
 * and a condition expression kept as the XAML content string. Trigger flags say which kind of
 * change the rule is evaluated on.
 */
using System;
using System.Collections.Generic;
using System.Windows.Markup;
namespace Autodesk.AutoCAD.Ribbon
{
    [ContentProperty("Content")]
    public class Rule
    {
        [Flags]
        public enum TriggerCondition { 
            Selection = 1,
            SystemVariable = 2,
        }
        public Rule()
        {
            Tabs = new List<string>();
            Activate = false;
            // By default a rule answers to both triggers.
            Trigger = TriggerCondition.Selection | TriggerCondition.SystemVariable;
        }
        
        public Rule(string uid, string displayName, bool activate, string theme, int trigger)
        {
            Tabs = new List<string>();
            Uid = uid;
            DisplayName = displayName;
            Activate = activate;
            Theme = theme;
            // The int is cast unchecked, so bits beyond the two flags pass through as given.
            Trigger = (TriggerCondition)trigger;
        }
        
        public string DisplayName { get; set; }
        public List<string> Tabs { get; private set; }
        public string Content { get; set; }

        public string Uid { get; set; }
        public TriggerCondition Trigger { get; set; }
        public bool Activate { get; set; }
        public string Theme { get; set; }
    }
}
