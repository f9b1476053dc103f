/*
 * Holds app-wide settings: a static helper for the current culture's decimal separator and a
 * static server address and port. The colors and font sizes are instance fields, not static, so
 * they can only be read through a Constant instance.
 */
using System.Globalization;
using Xamarin.Forms;

namespace ESAnywhere.ESProperties
{
    ///<Summary>
    ///constant color declarations
    ///</Summary>
    public class Constant
    {

        /// <summary>
        /// Reads the separator at call time, so it follows the culture in effect then: for example
        /// "," under de-DE and "." under en-US.
        /// </summary>
        public static string  Get_Decimal_Separator()
        {
        return CultureInfo.CurrentCulture.NumberFormat.NumberDecimalSeparator;    
        }
        public static string remote = "http://timesheet.example";
        public static int port = 8087;

        /// <summary>
        /// Each color is parsed from its hex string when a Constant is constructed.
        /// </summary>
        public Color navigationColor = Color.FromHex("#DD7979");
        public Color textColor = Color.FromHex("#FFFFFF");

        public Color fore_color = Color.FromHex("#ffebeb");
        public Color bg_color = Color.FromHex("#dd7979");
        public Color buttonOne = Color.FromHex("#DA8290");
        public Color buttonTwo = Color.FromHex("#C05B6B");
        public Color buttonThree = Color.FromHex("#E48686");

        public Color TimeSheet_month_txt = Color.FromHex("#bb7171");
        public Color TimeSheet_month_bg = Color.FromHex("#f6dede");
        public Color TimeSheet_customer_txt = Color.FromHex("#6e3d3d");
        public Color TimeSheet_customer_bg = Color.FromHex("#f6c6b4");


        public Color month_txt = Color.FromHex("#803215");
        public Color month_bg = Color.FromHex("#f6c6b4");
        public Color month_outline = Color.FromHex("#dd7979");

        public Color comment_txt = Color.FromHex("#dd7979");
        public Color grid_bg = Color.FromHex("#dd7979");
        public Color expand_txt = Color.FromHex("#6e3d3d");
        public Color expand_bg = Color.FromHex("#f2ae94");
        

        public int employeeNameFontSize = 18;
        public int greetingFontSize = 16;

    }
}
