using System;

using Autodesk.AutoCAD.Internal;

namespace Autodesk.AutoCAD.Windows.Features
{

    class TitleRenamedEventArgs : EventArgs
    {
        /// <summary>
        /// Gets name of the drawing before title rename
        /// </summary>
        public string PrevName { get; private set; }

        /// <summary>
        /// Gets new name of the drawing 
        /// </summary>
        public string NewName { get; private set; }

        /// <summary>
        /// Constructor of TitleRenamedEventArgs
        /// </summary>
        /// <param name="prevDrawingName"></param>
        /// <param name="newDrawingName"></param>
        public TitleRenamedEventArgs(string prevDrawingName, string newDrawingName)
        {
            // Null or empty names are not stored, so the property stays null rather than empty.
            if (!string.IsNullOrEmpty(prevDrawingName))
            {
                PrevName = prevDrawingName;
            }

            if (!string.IsNullOrEmpty(newDrawingName))
            {
                NewName = newDrawingName;
            }
        }
    }
}
