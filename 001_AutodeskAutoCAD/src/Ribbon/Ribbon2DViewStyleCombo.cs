/*
 * Ribbon combo for 2D view styles that checks, whenever its drop-down closes, whether
 * Views2DCommands is vetoing a change of the current section or detail view style. On a veto it
 * invalidates the matching effective property so bound UI re-reads it, reassigns the Current value
 * read at the start of the handler, and shows the veto warning. Section is checked before detail,
 * so at most one branch runs per close.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Customization;
using Autodesk.AutoCAD.Internal;
using Autodesk.Windows;
using RibbonCombo = Autodesk.Windows.RibbonCombo;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon
{
    public class Ribbon2DViewStyleCombo : RibbonCombo
    {

        public Ribbon2DViewStyleCombo()
        {
            // The handler is attached once, in the constructor.
            this.DropDownClosed += new EventHandler<EventArgs>(OpenViewStyleList_Closed);
        }

        void OpenViewStyleList_Closed(object sender, EventArgs e)
        {
            //VetoSetCurrentViewStyles
            object currentValue = this.Current;
            if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Views2DCommands.isVetoSetCurrentSectionViewStyle())
            {
                // Invalidation is skipped when there are no effective properties or none named
                // SectionViewStyle, but Current is still reassigned and the warning still shown.
                if (Application.UIBindings.EffectivePropertySource.EffectiveProperties != null && Application.UIBindings.EffectivePropertySource.EffectiveProperties["SectionViewStyle"] != null)
                {
                    //to notify the effective property source that the property changed, so that the UI effective property can be restore to the correct value
                    Application.UIBindings.EffectivePropertySource.EffectiveProperties.InvalidateProperty("SectionViewStyle");
                    //to notify the combo property source that the property changed, so that it can restore the combo selection index
                    Application.UIBindings.EffectivePropertySource.EffectiveProperties.Invalidate("SectionViewStyle");
                }
                this.Current = currentValue;
                Application.UIBindings.Views2DCommands.showVetoWarning();
            }
            else if (Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Views2DCommands.isVetoSetCurrentDetailViewStyle())
            {
                // Same pattern as the section branch, applied to DetailViewStyle.
                if (Application.UIBindings.EffectivePropertySource.EffectiveProperties != null && Application.UIBindings.EffectivePropertySource.EffectiveProperties["DetailViewStyle"] != null)
                {
                    Application.UIBindings.EffectivePropertySource.EffectiveProperties.InvalidateProperty("DetailViewStyle");
                    Application.UIBindings.EffectivePropertySource.EffectiveProperties.Invalidate("DetailViewStyle");
                }
                this.Current = currentValue;
                Application.UIBindings.Views2DCommands.showVetoWarning();
            }
        }
    }
}
