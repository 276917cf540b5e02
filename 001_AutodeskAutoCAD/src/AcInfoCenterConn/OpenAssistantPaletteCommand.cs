using System.Windows.Input;

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>
    /// Opens the assistant palette by running the ASSISTANT command in the active drawing.
    /// </summary>
    public class OpenAssistantPaletteCommand : ICommand
    {
        public static OpenAssistantPaletteCommand Instance { get; } = new OpenAssistantPaletteCommand();

        public event EventHandler CanExecuteChanged { add { } remove { } }

        public bool CanExecute(object parameter) => true;

        public void Execute(object parameter)
        {
            var document = Autodesk.AutoCAD.ApplicationServices.Core.Application.DocumentManager.MdiActiveDocument;
            document?.SendStringToExecute("_ASSISTANT ", true, false, false);
        }
    }
}
