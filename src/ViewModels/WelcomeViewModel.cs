/*
 * Holds the values shown on the welcome screen and builds the side menu entries. Each bindable
 * property passes its own name to SetProperty from the ViewModel base when set, and its field
 * default shows until a caller sets it.
 */
using GalaSoft.MvvmLight.Command;

using Xamarin.Forms;
using System.Collections.Generic;
using ESAnywhere.Models;

namespace ESAnywhere.ViewModels
{
    public class WelcomeViewModel : ESAnywhere.MVVM.ViewModel
    {
        #region Public Properties

        public INavigation Navigation { get; set; }

        /// <summary>
        /// Copied once from the global authentication data when the view model is created.
        /// Authentication must already be set at that point, and later changes to ResourceName are
        /// not picked up.
        /// </summary>
        private string employeeName = ESGlobalSettings.authentication.ResourceName;
        public string EmployeeName
        {
            get
            {
                return employeeName;
            }
            set
            {
                SetProperty(ref employeeName, value, "EmployeeName");
            }
        }

        private string employeeImagePath = "icon.png";
        public string EmployeeImagePath
        {
            get
            {
                return employeeImagePath;
            }
            set
            {
                SetProperty(ref employeeImagePath, value, "EmployeeImagePath");
            }
        }
        
        private int pendingEntriesDays = 12;
        private int saveDraftOverDueDays = 0;

        public int SaveDraftOverDueDays
        {
            get { return saveDraftOverDueDays; }
            set { SetProperty(ref saveDraftOverDueDays, value, "SaveDraftOverDueDays"); }
        }


        public int PendingEntriesDays
        {
            get { return pendingEntriesDays; }
            set { SetProperty(ref pendingEntriesDays, value, "PendingEntriesDays"); }
        }

        private string lastSubmissionDate = "10/05/2015";
        public string LastSubmissionDate
        {
            get { return lastSubmissionDate; }
            set { SetProperty(ref lastSubmissionDate, value, "LastSubmissionDate"); }
        }

        private string greeting = "Welcome";
        public string Greeting
        {
            get
            {
                return greeting;
            }
            set
            {
                SetProperty(ref greeting, value, "Greeting");
            }
        }

        /// <summary>
        /// Plain auto-properties: assigning them does not go through SetProperty, so no change
        /// notification is raised.
        /// </summary>
        public List<ESTimeEntryStatus> Status { get; set; }
        public ListView MenuList { get; set; }

        #endregion

        #region Constructors

        #endregion

        #region Public Methods

        /// <summary>
        /// Returns a new list on each call, holding three entries in display order, each carrying
        /// only a page name. Changing the returned list does not affect later calls.
        /// </summary>
        public IList<MenuItems> GetMenuItems()
        {
            List<MenuItems> menuItems = new List<MenuItems>
            {                
                new MenuItems { PageName = "Apply leave"},
                new MenuItems { PageName = "Cancel leave"},
                new MenuItems { PageName = "Logout"}
            };           
            return menuItems;
        }
        #endregion

        #region Private Methods
        #endregion
    }
}
