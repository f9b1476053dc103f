using System.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace ESAnywhere.UserDialogs
{
    /// <summary>
    /// Shows the dialogs as Xamarin.Forms alerts on the page on top.
    /// </summary>
    public class UserDialogService : IUserDialogService
    {
        /// <summary>
        /// The page the user sees: the last modal page, else the top of the main page's stack.
        /// </summary>
        public static Page TopPage
        {
            get
            {
                var main = Application.Current.MainPage;
                return main.Navigation.ModalStack.LastOrDefault()
                    ?? main.Navigation.NavigationStack.LastOrDefault()
                    ?? main;
            }
        }

        public void Alert(string message, string title, string okText)
        {
            AlertAsync(message, title, okText);
        }

        public Task AlertAsync(string message, string title, string okText)
        {
            return TopPage.DisplayAlert(title, message, okText);
        }

        public Task<bool> ConfirmAsync(string message, string title, string okText, string cancelText)
        {
            return TopPage.DisplayAlert(title, message, okText, cancelText);
        }
    }
}
