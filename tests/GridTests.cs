// The grids, signed in, posting JSON as the Essential JS 1 grid's URL adaptor does.
using System.Net;
using System.Text;
using System.Text.Json;
using Xunit;

namespace SelviLix.Tests
{
    public class GridTests
    {
        /// <summary>
        /// Signs a fresh client with its own cookie jar in as admin. The 302 Found is how a good
        /// sign-in answers, and after it the client carries the session cookie for the grid calls.
        /// </summary>
        static async Task<HttpClient> SignedIn()
        {
            var browser = SiteTests.Browser();
            Assert.Equal(HttpStatusCode.Found, (await SiteTests.SignIn(browser, "admin")).StatusCode);
            return browser;
        }

        /// <summary>
        /// Sends the anonymous object as a JSON body and checks nothing, for steps whose effect is
        /// proved later or whose error status is the point.
        /// </summary>
        static Task<HttpResponseMessage> Post(HttpClient browser, string url, object body) =>
            browser.PostAsync(url, new StringContent(JsonSerializer.Serialize(body), Encoding.UTF8, "application/json"));

        /// <summary>
        /// Fails the test unless the answer is 200, then parses the body so callers can read its
        /// properties.
        /// </summary>
        static async Task<JsonElement> PostJson(HttpClient browser, string url, object body)
        {
            var response = await Post(browser, url, body);
            Assert.Equal(HttpStatusCode.OK, response.StatusCode);
            return JsonDocument.Parse(await response.Content.ReadAsStringAsync()).RootElement;
        }

        /// <summary>
        /// Reads the whole group list, with requiresCounts and no paging, from the answer's result
        /// array. It returns "name|description" for the one group with this ID, or null when none
        /// has it; two matching rows would make SingleOrDefault throw.
        /// </summary>
        static async Task<string> Group(HttpClient browser, int id)
        {
            var list = await PostJson(browser, "/SecUserGroup/DataSource", new { requiresCounts = true });
            return list.GetProperty("result").EnumerateArray()
                .Where(g => g.GetProperty("SecGroupID").GetInt32() == id)
                .Select(g => g.GetProperty("SecGroupName").GetString() + "|" + g.GetProperty("SecGroupDescription").GetString())
                .SingleOrDefault();
        }

        [Fact]
        public async Task SecurityGroupsAreAddedEditedAndDeleted()
        {
            var browser = await SignedIn();
            // The group insert answers with the new row itself, not wrapped in a result array, and
            // its SecGroupID is the key the later steps use.
            var added = await PostJson(browser, "/SecUserGroup/jdPerformInsert",
                new { value = new { SecGroupName = "Clerks", SecGroupDescription = "Court clerks" }, action = "insert" });
            int id = added.GetProperty("SecGroupID").GetInt32();
            Assert.Equal("Clerks|Court clerks", await Group(browser, id));

            // An update posts the whole row plus keyColumn and key, as the grid does.
            await PostJson(browser, "/SecUserGroup/jdPerformUpdate", new
            {
                value = new { SecGroupID = id, SecGroupName = "Senior clerks", SecGroupDescription = "Senior court clerks" },
                action = "update", keyColumn = "SecGroupID", key = id
            });
            Assert.Equal("Senior clerks|Senior court clerks", await Group(browser, id));

            // The delete's own answer is not checked; the lookup afterwards must find no group
            // with this ID.
            await Post(browser, "/SecUserGroup/jdPerformDelete", new { key = id, keyColumn = "SecGroupID", action = "remove" });
            Assert.Null(await Group(browser, id));
        }

        /// <summary>
        /// Posts skip and take as the grid's pager does; requiresCounts asks for the total count
        /// next to the page of rows.
        /// </summary>
        static Task<JsonElement> EventTypes(HttpClient browser, int skip, int take) =>
            PostJson(browser, "/EventTypes/DataSource", new { skip, take, requiresCounts = true });

        /// <summary>
        /// Builds an event type with a fixed case type, duration and flags. ID 0 is sent on inserts
        /// and the real ID on updates.
        /// </summary>
        static object EventType(int id, string desc, string code) => new
        {
            EventTypeID = id, EventTypeDesc = desc, CaseTypeID = 2, EventCode = code, ProgressEvent = true, MinuteDuration = 30, ShowCourt = false
        };

        [Fact]
        public async Task EventTypesArePagedAddedEditedAndDeleted()
        {
            var browser = await SignedIn();
            // Only the count is used here. Because the Hearing row is never deleted, each run
            // leaves one more row, so positions are taken relative to this count rather than
            // assumed.
            int before = (await EventTypes(browser, 0, 0)).GetProperty("count").GetInt32();
            await PostJson(browser, "/EventTypes/jdPerformInsert", new { value = EventType(0, "Hearing", "HR"), action = "insert" });
            // Unlike the group insert, this answer wraps the new row in a result array.
            var second = (await PostJson(browser, "/EventTypes/jdPerformInsert", new { value = EventType(0, "Trial", "TR"), action = "insert" }))
                .GetProperty("result")[0];
            int id = second.GetProperty("EventTypeID").GetInt32();
            Assert.True(second.GetProperty("ProgressEvent").GetBoolean());

            // This assumes the two new rows land at the end of the paging order. With 5 rows
            // before, Hearing is at index 5 and Trial at 6, so skip 6, take 1 must give only
            // Trial, with a total of 7.
            var page = await EventTypes(browser, before + 1, 1);
            Assert.Equal(before + 2, page.GetProperty("count").GetInt32());
            var row = Assert.Single(page.GetProperty("result").EnumerateArray());
            Assert.Equal(id, row.GetProperty("EventTypeID").GetInt32());
            Assert.Equal("Trial", row.GetProperty("EventTypeDesc").GetString());
            Assert.False(row.GetProperty("ShowCourt").GetBoolean());
            // InsertedDate is not in the posted row, so a non-empty value shows the server filled
            // it in.
            Assert.NotEqual("", row.GetProperty("InsertedDate").GetString());

            await PostJson(browser, "/EventTypes/jdPerformUpdate",
                new { value = EventType(id, "Jury trial", "JT"), action = "update", keyColumn = "EventTypeID", key = id });
            // The same page is read again, so the edited row must keep its place in the order.
            row = (await EventTypes(browser, before + 1, 1)).GetProperty("result")[0];
            Assert.Equal("Jury trial", row.GetProperty("EventTypeDesc").GetString());
            Assert.Equal("JT", row.GetProperty("EventCode").GetString());

            await Post(browser, "/EventTypes/jdPerformDelete", new { key = id, keyColumn = "EventTypeID", action = "remove" });
            // Takes N+2 rows from the start, which would cover every row had the delete left Trial
            // in place. The count must drop to N+1 because Hearing stays.
            page = await EventTypes(browser, 0, before + 2);
            Assert.Equal(before + 1, page.GetProperty("count").GetInt32());
            Assert.DoesNotContain(page.GetProperty("result").EnumerateArray(), e => e.GetProperty("EventTypeID").GetInt32() == id);
        }

        [Fact]
        public async Task AnInsertThatTheProcedureRefusesAnswersBadRequest()
        {
            var browser = await SignedIn();
            // The 26-letter event code is meant to make the insert procedure refuse the row; the
            // test expects that refusal as 400, not as a server error.
            var response = await Post(browser, "/EventTypes/jdPerformInsert",
                new { value = EventType(0, "Too long", "ABCDEFGHIJKLMNOPQRSTUVWXYZ"), action = "insert" });
            Assert.Equal(HttpStatusCode.BadRequest, response.StatusCode);
        }
    }
}
