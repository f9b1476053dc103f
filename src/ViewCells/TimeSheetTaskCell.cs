/*
 * Makes a list cell for one task: a white label with the task's description, indented 40 units.
 * Tapping the label passes false, the customer ID from ESGlobalSettings, and the task's ID and
 * description to FavoriteTaskCell.OpenTask.
 */
using static ESAnywhere.Consumer.TimeSheetRetrieve;
using ESAnywhere.Models;
using Xamarin.Forms;

namespace ESAnywhere.ViewCells
{
    /// <summary>
    /// A task row under a project; tapping it opens the task's week in LogPlanView, as a recent
    /// task does.
    /// </summary>
    public class TimeSheetTaskCell : ViewCell
    {
        public TimeSheetTaskCell(Tasks task)
        {
            var label = new Label
            {
                Text = task.TaskDesc,
                HeightRequest = 49,
                FontSize = 16,
                TextColor = Color.FromHex("#6e3d3d"),
                BackgroundColor = Color.White,
                Margin = new Thickness(40, 0, 0, 0),
                HorizontalOptions = LayoutOptions.FillAndExpand,
                VerticalTextAlignment = TextAlignment.Center
            };
            // The gesture sits on the label, so only the label's area answers taps.
            var tap = new TapGestureRecognizer();
            tap.Tapped += async (s, ea) =>
            {
                // TaskID is passed as text. Awaiting it keeps any error from OpenTask inside this
                // handler.
                await FavoriteTaskCell.OpenTask(false, ESGlobalSettings.CustomerID, task.TaskID.ToString(), task.TaskDesc);
            };
            label.GestureRecognizers.Add(tap);
            View = label;
        }
    }
}
