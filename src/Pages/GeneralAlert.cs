using ESAnywhere.UserDialogs;

namespace ESAnywhere.Pages
{
    /// <summary>
    /// An alert for the page on top: either shown at once with AlertMsg, or sent as the
    /// "ShowAlert" message with its Message and Accept text.
    /// </summary>
    public class GeneralAlert
    {
        public string Message { get; set; }

        public string Accept { get; set; }

        public void AlertMsg(string title, string message, string accept)
        {
            UserDialogService.TopPage.DisplayAlert(title, message, accept);
        }
    }
}
