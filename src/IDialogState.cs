using XELibrary;

namespace Motoblast
{
    /// <summary>
    /// State that runs a single dialog; ResetStateAndExit also pops it off the state stack.
    /// </summary>
    public interface IDialogState : IGameState
    {
        /// <summary>
        /// Starts a dialog.
        /// </summary>
        /// <param name="dialogID">The dialog's id in the dialogs file.</param>
        void StartDialog(int dialogID);

        /// <summary>
        /// Stops the dialog, restores the volumes and pops the top state.
        /// </summary>
        void ResetStateAndExit();
    }
}
