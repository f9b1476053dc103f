/*
 * These methods fetch customer data for a resource: the customer list, the freeze entries for a
 * given year and month, and the favorite tasks for a selected date. Each one awaits a static call
 * on CustomerListRetrieve and returns a single list property of the result. No state is shared
 * between them apart from Navigation.
 */
using System;
using System.Threading.Tasks;
using System.Net.Http;
using System.Collections.Generic;
using ESAnywhere.MVVM;
using Xamarin.Forms;
using ESAnywhere.Consumer;
using ESAnywhere.UserDialogs;
using Plugin.Connectivity;
using ESAnywhere.Controls;
namespace ESAnywhere.ViewModels
{
    public class CustomerViewModel : ViewModel
    {
        public Xamarin.Forms.INavigation Navigation { get; set; }


        public async Task<IList<CustomerListRetrieve.Customer>> GetCustomerFinalList(string resourceID)
        {
            // If the retrieval gives back null, reading Customers throws a NullReferenceException
            // rather than returning an empty list.
            CustomerListRetrieve.CustomerList cl = await ESAnywhere.Consumer.CustomerListRetrieve.GetCustomerList(resourceID);
            return cl.Customers;
        }
        /** Get Customer freeze customer IDs */

        public async Task<IList<CustomerListRetrieve.CustomerFreeze>> GetCustomerFreezeList(int Year, int Month, int ResourceID)
        {

            // Year, Month and ResourceID are passed on unchanged as integers, unlike the string
            // resource ID used by the other two methods.
            CustomerListRetrieve.CustomerListFreeze cl = await CustomerListRetrieve.GetCustomerListFreeze(Year, Month, ResourceID);
            return cl.CustomerFreezeID;
        }

        //**Get list of customer's favorite tasks//
        public async Task<IList<CustomerListRetrieve.Favorite>> GetFavoriteTaskList(string ResourceID, DateTime selectedDate)
        {

            CustomerListRetrieve.FavoriteTaskList fl = await CustomerListRetrieve.GetFavoriteTasksList(ResourceID, selectedDate);
            return fl.Favorites;
        }
    }
}
