/*
 * Builds the rows for a resource's customer selection list. CustomerItems fetches the customer
 * list and the freeze list for the month of ESGlobalSettings.SelectedDate and pairs them by
 * position. It picks an image for each row from its freeze flag, then stores the result in the
 * static All and also returns it.
 */
using static ESAnywhere.Consumer.CustomerListRetrieve;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace ESAnywhere.Models
{
    public class CustomerItem
    {
        public string radioDisabled { get; set; }
        public string radioSelected { get; set; }
        public string customerName { get; set; }
        public string customerID { get; set; }
        public bool customerSelected { get; set; }
        public int iIndex { get; set; }
        public string freezedcustomer { get; set; }
        public CustomerItem()
        {

        }

        /// <summary>
        /// created to update the customer radio button status.
        /// </summary>
        /// <param name="resourceID"></param>
        public static async Task<List<CustomerItem>> CustomerItems(string resourceID)
        {
            int Year = ESGlobalSettings.SelectedDate.Year;
            int Month = ESGlobalSettings.SelectedDate.Month;

            List<CustomerItem> all = new List<CustomerItem>();
            var CustomerObjects = await App.Locator.CustomerModel.GetCustomerFinalList(resourceID);
            // resourceID must parse as an integer, because Int32.Parse throws otherwise; by then
            // the customer list has already been fetched.
            int ID = Int32.Parse(resourceID);
            var CustomerFreezeObjects = await App.Locator.CustomerModel.GetCustomerFreezeList(Year, Month, ID);

            // Entries are matched by index, so the freeze list must be in the same order as the
            // customer list and at least as long, or indexing throws.
            for (int i = 0; i < CustomerObjects.Count; i++)
            {
                CustomerItem c;
                // Only the exact text "Yes" gets the frozen image, and any other value gets the
                // disabled selection image. Every row starts unselected.
                if (CustomerFreezeObjects[i].CustomerFreezed.ToString() == "Yes")
                {
                    c = new CustomerItem { radioDisabled = "Freezed.png", customerName = CustomerObjects[i].CustomerName, customerSelected = false, iIndex = i, customerID = CustomerObjects[i].CustomerID, freezedcustomer = CustomerFreezeObjects[i].CustomerFreezed.ToString() };
                }
                else
                {
                    c = new CustomerItem { radioDisabled = "SelectionButtonDisabled.png", customerName = CustomerObjects[i].CustomerName, customerSelected = false, iIndex = i, customerID = CustomerObjects[i].CustomerID, freezedcustomer = CustomerFreezeObjects[i].CustomerFreezed.ToString() };
                }
                all.Add(c);
            }
            All = all;
            all.TrimExcess();
            return all;
        }
        /// <summary>
        /// Holds the same list that the last completed CustomerItems call returned, and stays null
        /// until a call completes.
        /// </summary>
        public static List<CustomerItem> All { get; private set; }

    }
}
