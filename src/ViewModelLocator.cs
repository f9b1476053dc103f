/*
 * Creates each view model on its first get and returns that same instance on every later get, for
 * as long as this locator lives. Login, Planning2 and Leaves share the one UserDialogService made
 * with the locator, while the others are built without arguments.
 */
using ESAnywhere.UserDialogs;
using ESAnywhere.ViewModels;

namespace ESAnywhere
{
    /// <summary>
    /// Hands out the view models. Each is made on first use and then shared, since one page writes
    /// the state that another reads.
    /// </summary>
    public class ViewModelLocator
    {
        /// <summary>
        /// One dialog service, shared by every view model that takes one.
        /// </summary>
        readonly IUserDialogService dialogs = new UserDialogService();
        LoginViewModel login;
        WelcomeViewModel welcome;
        TimeSheetViewModel timeSheet;
        CustomerViewModel customerModel;
        TimeBreakUpViewModel timeBreakUp;
        PlanningViewModel2 planning2;
        LeaveViewModel leaves;

        public LoginViewModel Login
        {
            // The assignment inside ?? stores the new instance, so later gets find the field set
            // and skip creation.
            get { return login ?? (login = new LoginViewModel(dialogs)); }
        }

        public WelcomeViewModel Welcome
        {
            get { return welcome ?? (welcome = new WelcomeViewModel()); }
        }

        public TimeSheetViewModel TimeSheet
        {
            get { return timeSheet ?? (timeSheet = new TimeSheetViewModel()); }
        }

        public CustomerViewModel CustomerModel
        {
            get { return customerModel ?? (customerModel = new CustomerViewModel()); }
        }

        public TimeBreakUpViewModel TimeBreakUp
        {
            get { return timeBreakUp ?? (timeBreakUp = new TimeBreakUpViewModel()); }
        }

        public PlanningViewModel2 Planning2
        {
            get { return planning2 ?? (planning2 = new PlanningViewModel2(dialogs)); }
        }

        public LeaveViewModel Leaves
        {
            get { return leaves ?? (leaves = new LeaveViewModel(dialogs)); }
        }
    }
}
