// Stand-in for the phone platform: starts the app headless and prints the page it shows.
using System;

namespace ESAnywhere.Host
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            HeadlessHost.Start();
            Console.WriteLine(HeadlessHost.Describe(HeadlessHost.Page));
        }
    }
}
