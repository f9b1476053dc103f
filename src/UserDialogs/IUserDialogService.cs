/*
 * Declares the dialogs the view models are given: an alert left running, an awaitable alert, and a
 * two-button confirmation.
 */
using System.Threading.Tasks;

namespace ESAnywhere.UserDialogs
{
    public interface IUserDialogService
    {
        void Alert(string message, string title, string okText);

        Task AlertAsync(string message, string title, string okText);

        Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText);
    }
}
