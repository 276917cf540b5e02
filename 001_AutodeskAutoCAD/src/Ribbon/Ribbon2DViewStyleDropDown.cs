/*
 * Drop-down that, once initialized, registers itself as Views2DCommands.StyleObject, so the 2D
 * view commands hold a reference to this control; base initialization runs first.
 */
using System;

using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows.Data;

namespace Autodesk.AutoCAD.Ribbon {
    public class Ribbon2DViewStyleDropDown : RibbonDataBoundDropDown
    {
        public Ribbon2DViewStyleDropDown() { }

        protected override void OnInitialized(object sender, EventArgs e)
        {
            base.OnInitialized(sender, e);
            Autodesk.AutoCAD.ApplicationServices.Application.UIBindings.Views2DCommands.StyleObject = this;
        }
    }
}
