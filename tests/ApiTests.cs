/*
 * Drives the host's REST endpoints with signed-in HTTP clients, checks their JSON envelope of
 * code, msg and data, and reads the database directly to see what the endpoints stored or removed.
 * Call only requires a transport-level 200, and Data also requires the envelope's code to be 200
 * before unwrapping data. Errors such as a stale update or a missing row therefore come back as
 * HTTP 200 with another code in the body. All tests share one host, so the IP test changes the
 * live settings object and restores it in a finally block.
 */
using System.Net;
using System.Net.Http.Json;
using System.Text;
using System.Text.Json;
using System.Text.Json.Nodes;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using BelraNo.Blazor.MsAppClient.Services;
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Options;
using SqlSugar;

namespace Tests;

/// <summary>
/// The dataviews' REST controllers, the unified results and IP access control.
/// </summary>
[Collection("host")]
public class ApiTests(HostFixture host)
{
    /// <summary>
    /// Content stays null when no body is given, so GET and DELETE go out without a JSON body. Any
    /// HTTP status other than 200 fails here, before parsing; errors the app reports inside the
    /// envelope still pass this check.
    /// </summary>
    private static async Task<JsonNode> Call(HttpClient client, HttpMethod method, string path, object body = null)
    {
        var request = new HttpRequestMessage(method, path) { Content = body == null ? null : JsonContent.Create(body) };
        var answer = await client.SendAsync(request);
        Assert.Equal(HttpStatusCode.OK, answer.StatusCode);
        return JsonNode.Parse(await answer.Content.ReadAsStringAsync());
    }

    private static async Task<JsonNode> Data(HttpClient client, HttpMethod method, string path, object body = null)
    {
        var result = await Call(client, method, path, body);
        // The whole answer is the assertion message, so a failing envelope shows its code and msg.
        Assert.True(200 == (int)result["code"], result.ToJsonString());
        return result["data"];
    }

    [Fact]
    public async Task DataviewsAreCreatedReadAndDeletedWithTheirLists()
    {
        // The sign-in gives the client the cookie these controllers need; without it the call is
        // answered 401, as AnonymousCallsAreRefusedAndErrorsKeepTheShape shows.
        var client = await host.SignedIn(1);
        long role1 = (long)await Data(client, HttpMethod.Post, "api/MsRole", new { name = "审核" });
        long role2 = (long)await Data(client, HttpMethod.Post, "api/MsRole", new { name = "发布" });
        // Routes and permission points are nested in the menu body, so one POST stores three kinds
        // of rows; the read below checks that every route was given the new menu's id.
        long menu = (long)await Data(client, HttpMethod.Post, "api/MsMenu", new
        {
            title = "文章",
            type = 2,
            urlType = 1,
            url = "articles",
            routes = new[] { new { template = "articles", pageName = "ArticlePage" }, new { template = "articles/{id}", pageName = "ArticlePage" } },
            permissionPoints = new[] { new { code = "article.publish", name = "发布文章" } },
        });
        var stored = await Data(client, HttpMethod.Get, $"api/MsMenu/{menu}");
        // Sequence equality is ordered, so the routes must come back in the order they were
        // posted.
        Assert.Equal(["articles", "articles/{id}"], stored["routes"].AsArray().Select(route => (string)route["template"]));
        Assert.All(stored["routes"].AsArray(), route => Assert.Equal(menu, (long)route["menuId"]));
        Assert.Equal("article.publish", (string)stored["permissionPoints"][0]["code"]);

        long member = (long)await Data(client, HttpMethod.Post, "api/MsMember", new { account = "writer", roles = new[] { new { id = role1 }, new { id = role2 } } });
        var members = await Data(client, HttpMethod.Get, "api/MsMember?page=1&size=100");
        var writer = members["items"].AsArray().Single(item => (long)item["id"] == member);
        Assert.Equal(["审核", "发布"], writer["roles"].AsArray().Select(role => (string)role["name"]));
        // The member list must not carry the password field at all.
        Assert.Null(writer["password"]);
        // A page size of 100 is expected to hold every member, so total equals the item count.
        Assert.Equal(members["items"].AsArray().Count, (int)members["total"]);

        // The PUT names only the second role, and the read afterwards shows the role list is
        // replaced rather than added to.
        await Data(client, HttpMethod.Put, "api/MsMember", new { id = member, account = "writer", roles = new[] { new { id = role2 } } });
        Assert.Equal(["发布"], (await Data(client, HttpMethod.Get, $"api/MsMember/{member}"))["roles"].AsArray().Select(role => (string)role["name"]));

        // Deleting the menu must also remove its routes and its permission points; the routes are
        // checked through the API, the points straight in the table.
        await Data(client, HttpMethod.Delete, $"api/MsMenu/{menu}");
        var routes = await Data(client, HttpMethod.Get, "api/MsRoute?size=100");
        Assert.DoesNotContain(routes["items"].AsArray(), route => (long)route["menuId"] == menu);
        Assert.False(host.Get<ISqlSugarClient>().Queryable<MsPermissionPointDefEntity>().Any(point => point.MenuId == menu));
    }

    [Fact]
    public async Task StaleRoleUpdateIsRefused()
    {
        var client = await host.SignedIn(1);
        long role = (long)await Data(client, HttpMethod.Post, "api/MsRole", new { name = "版本" });
        // This read is reused for both PUTs. After the first PUT succeeds, the same JSON is stale,
        // so the second PUT gets code 500 and a message while the HTTP status stays 200, and the
        // stored desc remains "first".
        var read = await Data(client, HttpMethod.Get, $"api/MsRole/{role}");
        read["desc"] = "first";
        await Data(client, HttpMethod.Put, "api/MsRole", read);
        read["desc"] = "second";
        var stale = await Call(client, HttpMethod.Put, "api/MsRole", read);
        Assert.Equal(500, (int)stale["code"]);
        Assert.NotNull(stale["msg"]);
        Assert.Equal("first", (string)(await Data(client, HttpMethod.Get, $"api/MsRole/{role}"))["desc"]);
    }

    [Fact]
    public async Task ConfigListHidesTheValueAndAnUpdateKeepsIt()
    {
        var client = await host.SignedIn(1);
        long config = (long)await Data(client, HttpMethod.Post, "api/MkSysConfig", new { key = "k1", type = "string", value = "secret" });
        // The list leaves every item's value out.
        Assert.All((await Data(client, HttpMethod.Get, "api/MkSysConfig?size=100"))["items"].AsArray(), item => Assert.Null(item["value"]));
        // This PUT omits value, and the stored value must stay as it was created rather than be
        // cleared.
        await Data(client, HttpMethod.Put, "api/MkSysConfig", new { id = config, key = "k1", memo = "changed" });
        Assert.Equal("secret", host.Get<ISqlSugarClient>().Queryable<BelraNo.Database.SystemConfigEntity>().InSingle(config).Value);
    }

    [Fact]
    public async Task ResetPasswordAnswerSignsTheMemberIn()
    {
        var client = await host.SignedIn(1);
        // The data is the new plain password for member 2, proven by logging in as "editor", whose
        // id must be 2. The last line restores the seeded password, because other tests in the
        // shared host sign in as editor with it.
        var password = (string)await Data(client, HttpMethod.Post, "api/MsMember/reset-password/2");
        Assert.Equal(2, host.Get<IMsAppService>().Login("editor", password).Id);
        host.Get<IMsMemberService>().ModifyPassword(host.Get<IMsMemberService>().GetById(2), "editor123");
    }

    [Fact]
    public async Task AnonymousCallsAreRefusedAndErrorsKeepTheShape()
    {
        // An anonymous API call gets a bare 401 status rather than a redirect to login.
        Assert.Equal(HttpStatusCode.Unauthorized, (await host.Client().GetAsync("api/MsRole")).StatusCode);
        var client = await host.SignedIn(1);
        // Malformed JSON is answered with code 400 in the same envelope shape.
        var invalid = await client.PostAsync("api/MsRole", new StringContent("{", Encoding.UTF8, "application/json"));
        Assert.Equal(400, (int)JsonNode.Parse(await invalid.Content.ReadAsStringAsync())["code"]);
        // A missing id is HTTP 200 with code 500 and a message that names the id.
        var missing = await Call(client, HttpMethod.Get, "api/MsRole/999");
        Assert.Equal((500, "数据 999 不存在"), ((int)missing["code"], (string)missing["msg"]));
    }

    [Fact]
    public async Task SwaggerDocumentCallsThroughTheBasePath()
    {
        // The leading slash resolves against the host root, outside the /ms/ base address; the
        // document's first server is /ms, so calls made from it go through the base path.
        var document = JsonNode.Parse(await host.Client().GetStringAsync("/doc/swagger/v1/swagger.json"));
        Assert.Equal("/ms", (string)document["servers"][0]["url"]);
        Assert.NotNull(document["paths"]["/api/MsRole"]);
    }

    [Fact]
    public async Task DenyListAndWhitelistDecideWhoPasses()
    {
        var db = host.Get<ISqlSugarClient>();
        // CurrentValue is the live options object; the test relies on changing UseIpWhitelist on
        // it to change the running host until it is reset.
        var options = host.Get<IOptionsMonitor<MsAppClientSettingsOptions>>().CurrentValue;
        // The fixture's startup filter turns the X-Test-Ip header into the connection's remote
        // address, so each visit appears to come from the given address.
        async Task<string> Visit(string ip, string path = "login")
        {
            var request = new HttpRequestMessage(HttpMethod.Get, path);
            request.Headers.Add("X-Test-Ip", ip);
            return await (await host.Client().SendAsync(request)).Content.ReadAsStringAsync();
        }
        // Both rows are ACCESS type: one address is denied outright, another is put on the
        // whitelist.
        db.Insertable(new DenyAccessIpListEntity { Type = MsSecurityTypeEnum.ACCESS, IpAddress = "198.51.100.7" }).ExecuteCommand();
        db.Insertable(new AccessIpWhitelistEntity { Type = MsSecurityTypeEnum.ACCESS, IpAddress = "198.51.100.8" }).ExecuteCommand();
        // A denied address gets a JSON 403 body even for a page path.
        Assert.Equal("{\"code\":403,\"msg\":\"拒绝访问\"}", await Visit("198.51.100.7"));
        File.WriteAllText(Path.Combine(host.Get<IWebHostEnvironment>().WebRootPath, "uploads", "ip.txt"), "file");
        // Files under uploads are refused too, so the check runs ahead of static file serving.
        Assert.Contains("拒绝访问", await Visit("198.51.100.7", "uploads/ip.txt"));
        // An address on neither list gets the file and the login page while the whitelist is off.
        Assert.Equal("file", await Visit("198.51.100.9", "uploads/ip.txt"));
        Assert.Contains("<html", await Visit("198.51.100.9"));
        try
        {
            // With the whitelist on, an unlisted address is refused, the whitelisted one passes,
            // and so does loopback.
            options.UseIpWhitelist = true;
            Assert.Contains("拒绝访问", await Visit("198.51.100.9"));
            Assert.Contains("<html", await Visit("198.51.100.8"));
            Assert.Contains("<html", await Visit("127.0.0.1"));
        }
        finally
        {
            // Reset in finally, since every later test shares this options object.
            options.UseIpWhitelist = false;
        }
    }
}
