/*
 * Checks app start-up against the test server: with the server running, HeadlessHost.Start lands
 * on LoginPage, with the server's companies in the picker and the assembly version among the shown
 * text; with serverRunning: false passed to AppTest, it lands on ErrorPage with the connection
 * message.
 */
using ESAnywhere.Host;
using ESAnywhere.Views;
using Xamarin.Forms;
using Xunit;

namespace ESAnywhere.Tests
{
    public class StartTests : AppTest
    {
        [Fact]
        public void StartShowsLoginPageWithTheServersCompanies()
        {
            HeadlessHost.Start();

            Assert.IsType<LoginPage>(Page);
            Assert.Equal(new[] { "Alpha Systems", "Beta Works" }, Find<Picker>().Items);
            Assert.Contains("Version No : " + typeof(App).Assembly.GetName().Version, Shown);
        }
    }

    public class StartWithoutServerTests : AppTest
    {
        public StartWithoutServerTests() : base(serverRunning: false)
        {
        }

        [Fact]
        public void StartShowsErrorPageWhenTheServerIsNotReachable()
        {
            HeadlessHost.Start();

            Assert.IsType<ErrorPage>(Page);
            Assert.Contains("We are currently experiencing trouble in connecting to our servers", Shown);
        }
    }
}
