/*
 * Declares a disposable progress dialog with a title, a percentage, a determinate flag, a cancel
 * action with default text "Cancel", and show and hide calls. The same file also defines
 * ActionSheetButtonType with Default and Destructive values.
 */
using System;		

namespace ESAnywhere.UserDialogs
{
    public interface IProgressDialog : IDisposable
    {
        string Title { get; set; }

        int PercentComplete { get; set; }

        bool IsDeterministic { get; set; }

        bool IsShowing { get; }

        void SetCancel(Action onCancel, string cancelText = "Cancel");

        void Show();

        void Hide();
    }

    public enum ActionSheetButtonType
    {
        Default,
        Destructive
    }
}
