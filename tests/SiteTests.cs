// Talks HTTP to the site that ./run.sh test has started, as a browser does.
using System.Net;
using System.Text.RegularExpressions;
using Xunit;

namespace SelviLix.Tests
{
    public class SiteTests
    {
        /// <summary>
        /// Each call makes a new client with its own cookie jar, so each test starts with no
        /// session. Redirects are not followed, so tests can check the 302 and its Location.
        /// </summary>
        internal static HttpClient Browser() =>
            new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() })
            {
                BaseAddress = new Uri("http://127.0.0.1:8080")
            };

        static async Task<string> OpenShippedConfig(HttpClient browser)
        {
            string list = await browser.GetStringAsync("/Login/ListConfig");
            // Captures the href of the listed link whose config ends in SelviLix.jdconfig. It is
            // HTML-encoded in the page, so it is decoded, for example &amp; back to &, before the
            // request.
            string link = Regex.Match(list, "href=\"(/Login\\?config=[^\"]*SelviLix\\.jdconfig)\"").Groups[1].Value;
            // Groups[1].Value is empty when nothing matched, so a missing link fails here instead
            // of becoming a request to an empty URL.
            Assert.NotEqual("", link);
            return await browser.GetStringAsync(WebUtility.HtmlDecode(link));
        }

        /// <summary>
        /// Opens the shipped config, then posts the login form for admin with the given password
        /// and leaves the answer for the caller to check.
        /// </summary>
        internal static async Task<HttpResponseMessage> SignIn(HttpClient browser, string password)
        {
            await OpenShippedConfig(browser);
            return await browser.PostAsync("/Login", new FormUrlEncodedContent(new Dictionary<string, string>
            {
                ["SecUserLogin"] = "admin",
                ["Password"] = password
            }));
        }

        [Fact]
        public async Task LoginWithoutConfigShowsHowToOpen()
        {
            // No config has been opened on this fresh client, so the login page is expected to
            // explain how to open one.
            string page = await Browser().GetStringAsync("/Login");
            Assert.Contains("How to open SelviLix", page);
            Assert.Contains("/Login?config=", page);
        }

        [Fact]
        public async Task ListConfigListsTheShippedConfig()
        {
            string page = await Browser().GetStringAsync("/Login/ListConfig");
            Assert.Matches("jdConfig: found<", page);
            Assert.Matches("<a href=\"/Login\\?config=[^\"]*SelviLix\\.jdconfig\">", page);
        }

        [Fact]
        public async Task OpeningAConfigShowsTheLoginFormWithServerAndDatabase()
        {
            string page = await OpenShippedConfig(Browser());
            Assert.Contains("Server: 127.0.0.1,1433 | Database: SelviLix", page);
            Assert.Contains("name=\"SecUserLogin\"", page);
        }

        [Fact]
        public async Task ConfigWithoutConnectionStringShowsTheErrorView()
        {
            // The site reads this file from the path in the query, so the test assumes the site
            // and the tests share one file system and temp folder.
            string config = Path.Combine(Path.GetTempPath(), "NoConnection.jdconfig");
            File.WriteAllText(config, "<?xml version=\"1.0\"?>\n<appSettings>\n  <add key=\"Other\" value=\"z\" />\n</appSettings>\n");
            var response = await Browser().GetAsync("/Login?config=" + Uri.EscapeDataString(config));
            // The missing connection string is expected as a 500 carrying the error view's
            // message.
            Assert.Equal(HttpStatusCode.InternalServerError, response.StatusCode);
            Assert.Contains("config file does not contain connection string", await response.Content.ReadAsStringAsync());
        }

        [Fact]
        public async Task SignInChecksThePasswordAndLeadsToTheTools()
        {
            var browser = Browser();
            // A wrong password gives the form back with an error and keeps the typed user name.
            var wrong = await SignIn(browser, "wrong");
            string page = await wrong.Content.ReadAsStringAsync();
            Assert.Contains("Invalid User Name or Password", page);
            Assert.Contains("value=\"admin\"", page);

            // The same client then signs in correctly, so the cookie from the failed attempt must
            // not get in the way.
            var right = await SignIn(browser, "admin");
            Assert.Equal(HttpStatusCode.Found, right.StatusCode);
            Assert.Equal("/Tools", right.Headers.Location.OriginalString);
            string tools = await browser.GetStringAsync("/Tools");
            Assert.Contains("href=\"/Tools/LaunchSecUserGroup\"", tools);
            Assert.Contains("href=\"/Tools/LaunchEventTypeTool\"", tools);
            // Each launch link is only a redirect to its tool's view, read from Location without
            // following it.
            Assert.Equal("/SecUserGroup/SecUserGroupView", (await browser.GetAsync("/Tools/LaunchSecUserGroup")).Headers.Location.OriginalString);
            Assert.Equal("/EventTypes/EventTypesView", (await browser.GetAsync("/Tools/LaunchEventTypeTool")).Headers.Location.OriginalString);
        }
    }
}
