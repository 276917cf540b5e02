using Autodesk.AutoCAD.ApplicationServices;
using Autodesk.AutoCAD.Windows.Data;
using System;
using QUADATOR = Autodesk.AutoCAD.ApplicationServices.Core.Application;

namespace Autodesk.AutoCAD.Windows.BlockStream
{
    /// <summary>
    /// Displays a warning message when the document is idle.
    /// </summary>
    internal class BlockSnapshotConfigureErrorReporter : IDisposable
    {
        #region Data
        private bool disposedValue;
        #endregion

        #region Properties
        /// <summary>
        /// Defines the warning message to display.
        /// </summary>
        public string ErrorMessage { private get; set; }
        private string BackuppedInput { get; set; }
        private InputBuffer CurInputBuffer
        {
            get
            {
                CommandEditorManager commandEditorManager = Application.UIBindings.CommandEditorManager;
                // Any missing link in the chain yields null, and the caller then keeps the message
                // pending.
                if (commandEditorManager == null || commandEditorManager.ActiveEditor == null || commandEditorManager.ActiveEditor.PromptAndInput == null || commandEditorManager.ActiveEditor.PromptAndInput.InputBuffer == null)
                {
                    return null;
                }

                return commandEditorManager.ActiveEditor.PromptAndInput.InputBuffer;
            }
        }
        #endregion

        #region Constructor
        /// <summary>
        /// Constructor to initialize object
        /// </summary>
        public BlockSnapshotConfigureErrorReporter()
        {
            // The handler stays attached until Dispose, and ErrorMessage is reset only after a
            // write, so a message set later is shown on a later idle.
            QUADATOR.Idle += OnApplicationIdle;
        }
        #endregion

        #region Methods
        private void flushWarningMessage()
        {
            // Error message must be defined.
            if (string.IsNullOrEmpty(ErrorMessage))
            {
                return;
            }

            // Active document should exist, and editor should be in its quiescent state.
            // Other documents might be active then, so, check the document before showing the tooltip.
            Document document = QUADATOR.DocumentManager.MdiActiveDocument;
            // Idle also fires while a command is running or with no document open; the message
            // stays pending until the editor is quiescent.
            if (document == null || document.Editor == null || !document.Editor.IsQuiescent)
            {
                return;
            }

            // Avoid interaction with a potential 'ABPause' command by checking if the CLI input is empty.
            // Backup any potential input.
            InputBuffer inputBuffer = CurInputBuffer;
            if (inputBuffer == null)
            {
                return;
            }

            // When the command line holds typed text, it is stashed in BackuppedInput and cleared,
            // and the message waits for a later idle pass; the next pass sees an empty buffer,
            // writes the message and puts the stashed text back.
            if (CLIWillBeCleaned(inputBuffer))
            {
                return;
            }

            // Write the error message.
            document.Editor.WriteMessage(ErrorMessage);

            // Eventually restore the input.
            RestoreCLIInput(inputBuffer);

            // Forget the error.
            ErrorMessage = null;
        }

        private bool CLIWillBeCleaned(InputBuffer inputBuffer)
        {
            // Empty input needs no backup, so the message can be written at once.
            if (string.IsNullOrEmpty(inputBuffer.Text))
            {
                return false;
            }

            // Backup any potential input, but keep this last one reference.
            BackuppedInput = inputBuffer.Text;
            // Clearing the buffer is what lets the next idle call go past this check, so the
            // message is never written over typed text.
            inputBuffer.ReplaceInputQueue(string.Empty);

            return true;
        }

        private void RestoreCLIInput(InputBuffer inputBuffer)
        {
            if (string.IsNullOrEmpty(BackuppedInput))
            {
                return;
            }

            // Restore any potential string
            inputBuffer.ReplaceInputQueue(BackuppedInput);
            // Cleared so a later message does not restore the same text a second time.
            BackuppedInput = null;
        }

        private void OnApplicationIdle(object sender, EventArgs e)
        {
            // Try to flush the warning message.
            flushWarningMessage();
        }

        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                // Unsubscribing only on explicit disposal; there is no finalizer, so an undisposed
                // instance keeps receiving idle events.
                if (disposing)
                    QUADATOR.Idle -= OnApplicationIdle;

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            Dispose(disposing: true);
        }
        #endregion
    }
}
