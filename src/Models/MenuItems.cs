/*
 * Holds the name of one menu page entry.
 */
namespace ESAnywhere.Models
{
    public class MenuItems
    {
        public string PageName { get; set; }
    }
}
