/*
 * Requests pages from the running host with plain and signed-in clients and checks the returned
 * HTML or redirect: the login title, the not-found view inside the layout, anonymous redirects,
 * route-based page access and the marked module sub-menu.
 */
using System.Net;

namespace Tests;

/// <summary>
/// The started host: its router, views and access rule.
/// </summary>
[Collection("host")]
public class StartTests(HostFixture host)
{
    [Fact]
    public async Task LoginPageIsServedUnderTheBasePath()
    {
        var html = await host.Client().GetStringAsync("login");
        // The title is decoded because its characters may be served as HTML entities.
        Assert.Contains("<title>星辰管理系统 - 登录</title>", WebUtility.HtmlDecode(html));
    }

    [Fact]
    public async Task UnknownAddressShowsTheNotFoundViewInsideTheLayout()
    {
        // GetStringAsync throws on a non-success status, so an unknown address must still answer
        // 200 with the layout and a back-home button.
        var html = await host.Client().GetStringAsync("xyz");
        Assert.Contains("m-app-bar", html);
        Assert.Contains("返回首页", html);
    }

    [Fact]
    public async Task AnonymousVisitorIsSentToLoginWithTheReturnAddress()
    {
        var answer = await host.Client().GetAsync("config");
        Assert.Equal(HttpStatusCode.Redirect, answer.StatusCode);
        // The return address is URL-encoded in rt.
        Assert.EndsWith("/ms/login?rt=%2Fms%2Fconfig", answer.Headers.Location.ToString());
    }

    [Fact]
    public async Task PageNeedsOneOfItsRoutesAmongTheMembersRoutes()
    {
        var editor = await host.SignedIn(2);
        // Editor lacks the config route and gets the view with a back-to-login button, still with
        // status 200; material is among its routes.
        Assert.Contains("返回登录", await editor.GetStringAsync("config"));
        Assert.DoesNotContain("返回登录", await editor.GetStringAsync("material"));
        var admin = await host.SignedIn(1);
        Assert.Contains("系统配置管理", WebUtility.HtmlDecode(await admin.GetStringAsync("config")));
    }

    [Fact]
    public async Task ArrivingAtAPageShowsItsModuleSubMenuWithThePageMarked()
    {
        foreach (var (member, page, module) in new[] { (1L, "config", "系统"), (2L, "material", "素材") })
        {
            var html = WebUtility.HtmlDecode(await (await host.SignedIn(member)).GetStringAsync(page));
            Assert.Contains($"m-subheader\">{module}<", html);
            // The active wrapper must hold an active list link whose href is the page.
            Assert.Matches($"m-border--active[^>]*><a class=\"m-list-item m-list-item--active[^>]*href=\"{page}\"", html);
        }
    }
}
