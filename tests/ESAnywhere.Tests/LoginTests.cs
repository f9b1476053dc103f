using System;
using System.IO;
using System.Linq;
using ESAnywhere.Controls;
using ESAnywhere.Host;
using ESAnywhere.Views;
using Xamarin.Forms;
using Xunit;

namespace ESAnywhere.Tests
{
    public class LoginTests : AppTest
    {
        /// <summary>
        /// The user-name field is found by its placeholder text.
        /// </summary>
        static Entry UserName => Find<Entry>(e => e.Placeholder == "Username");

        [Fact]
        public void LogInOpensTheDashboardWithNamePhotoAndEntryStatuses()
        {
            LogIn("alice", "alice123");

            Assert.IsType<WelcomePageView>(Page);
            Assert.True(Find<CalendarView>().IsEnabled);
            Assert.Contains("Alice Mathew", Shown);
            // Logging in writes the user's photo into the data folder, and the dashboard shows it
            // from a stream.
            Assert.True(File.Exists(Path.Combine(HeadlessHost.DataFolder, "1001.png")));
            Assert.IsType<StreamImageSource>(Find<CircleImage>().Source);
            Assert.Contains(Find<CalendarView>().ESLogStatus, s => s.MapValue == 1 && s.MappingDate < DateTime.Today);

            // A user name holding a character that means something in a URL goes out as typed.
            StartServer(seed => seed.Replace("\"alice\"", "\"alice+es\""));
            LogIn("alice+es", "alice123");
            Assert.IsType<WelcomePageView>(Page);
        }

        [Fact]
        public void WrongPasswordStaysOnTheLoginPageWithTheMessage()
        {
            LogIn("alice", "wrong");

            Assert.IsType<LoginPage>(Page);
            // The message is shown on the page and as an alert.
            Assert.Contains("Please enter valid credentials", Shown);
            Assert.Contains("ES Anywhere: Please enter valid credentials", Alerts);
        }

        [Fact]
        public void RememberedLoginGoesStraightToTheDashboard()
        {
            LogIn("alice", "alice123");

            // Starting again with the saved login skips the login page and loads the calendar's
            // statuses.
            HeadlessHost.Start();

            Assert.IsType<WelcomePageView>(Page);
            Assert.NotEmpty(Find<CalendarView>().ESLogStatus);
        }

        [Fact]
        public void WithoutRememberMeTheNextStartShowsTheLoginPageWithTheUserName()
        {
            // A company whose name holds Beta Works' does not stop picking Beta Works.
            StartServer(seed => seed.Replace("\"CompanyB\" }", "\"CompanyB\" }, { \"CompanyID\": 3, \"CompanyName\": \"Beta Works Pune\", \"PhotoFolder\": \"CompanyC\" }"));
            LogIn("bob", "bob123", "Beta Works", remember: false);
            Assert.IsType<WelcomePageView>(Page);

            // Starting again after a login without remember-me must show the login page with the
            // user name filled in.
            HeadlessHost.Start();

            Assert.IsType<LoginPage>(Page);
            Assert.Equal("bob", UserName.Text);
        }

        [Fact]
        public void SavedLoginThatTheServerNowRefusesIsForgottenAndTheLoginPageShows()
        {
            LogIn("alice", "alice123");
            // The server now has a different password, so the saved login fails at the next start.
            StartServer(seed => seed.Replace("\"alice123\"", "\"changed\""));

            HeadlessHost.Start();

            Assert.IsType<LoginPage>(Page);
            // The refused login leaves the field holding Alice, with a capital A, not the alice
            // that was typed.
            Assert.Equal("Alice", UserName.Text);
            HeadlessHost.Start();
            // After one more start, the third value GetRemember returns must read false.
            Assert.Equal("false", App.Locator.Login.GetRemember()[2]);
        }

        [Fact]
        public void ALogicalVersionOf999ShowsTheStoreRedirect()
        {
            StartServer(seed => seed.Replace("\"LogicalVersion\": 2", "\"LogicalVersion\": 999"));

            HeadlessHost.Start();

            Assert.IsType<RedirectStore>(Page);
        }

        [Fact]
        public void TheEyeShowsAndHidesThePassword()
        {
            HeadlessHost.Start();
            var password = Find<Entry>(e => e.Placeholder == "Password");

            Tap(Image("CloseEye"));
            Assert.False(password.IsPassword);
            Tap(Image("OpenEye"));
            Assert.True(password.IsPassword);
        }

        [Fact]
        public void ErrorPageRetriesUntilTheServerAnswersAndCloseEndsTheApp()
        {
            StopServer();
            HeadlessHost.Start();
            // With the server still down, Retry keeps the error page.
            Click("Retry");
            Assert.IsType<ErrorPage>(Page);
            Click("Close");
            Assert.True(HeadlessHost.Closed);

            StartServer();
            // Once the server is back, Retry goes on to the login page.
            Click("Retry");

            Assert.IsType<LoginPage>(Page);
        }

        [Fact]
        public void LogOutAsksAndYesForgetsTheLoginWhileNoStays()
        {
            LogIn("alice", "alice123");
            HeadlessHost.Answers.Enqueue("No");
            // On No, the logout question's alert has an empty title and the dashboard stays.
            Menu("Logout");
            Assert.IsType<WelcomePageView>(Page);
            Assert.Contains(": Are you sure you want to logout?", Alerts);

            HeadlessHost.Answers.Enqueue("Yes");
            Menu("Logout");

            Assert.IsType<LoginPage>(Page);
            // A start after logging out stays on the login page, so logout also removed the saved
            // login.
            HeadlessHost.Start();
            Assert.IsType<LoginPage>(Page);
        }

        [Fact]
        public void ResumingOnTheDashboardRunsTheStartChecksAgain()
        {
            LogIn("alice", "alice123");
            StopServer();

            // Resuming with the server down fails the start checks and shows the error page.
            HeadlessHost.Run(() => Application.Current.SendResume());

            Assert.IsType<ErrorPage>(Page);
        }

        [Fact]
        public void BackOnTheLoginPageAndTheDashboardAsksToExitAndYesEndsTheApp()
        {
            HeadlessHost.Start();
            HeadlessHost.Answers.Enqueue("Yes");
            Back();
            Assert.True(HeadlessHost.Closed);
            // On the login page the exit question has an empty title; on the dashboard it has the
            // ES Anywhere title.
            Assert.Contains(": Do you want to exit the application?", Alerts);

            LogIn("alice", "alice123");
            HeadlessHost.Answers.Enqueue("Yes");
            Back();
            Assert.True(HeadlessHost.Closed);
            Assert.Contains("ES Anywhere: Do you want to exit the application?", Alerts);
        }
    }
}
