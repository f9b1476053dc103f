// Stand-in for the Xamarin.Insights package (crash and error reporting): a report is written to
// standard error.
using System;

namespace Xamarin
{
    public static class Insights
    {
        public enum Severity
        {
            Warning,
            Error,
            Critical
        }

        public static void Report(Exception ex)
        {
            Report(ex, Severity.Error);
        }

        public static void Report(Exception ex, Severity severity)
        {
            Console.Error.WriteLine("INSIGHTS " + severity + ": " + ex);
        }
    }
}
