/*
 * Checks the menus built for members 1 and 2 and for an anonymous user, the MenuNode tree helpers,
 * and where the base path and the error views send the browser. Menus are read through
 * IMsAppClientService in bUnit contexts, while redirects are read from raw HTTP answers.
 */
using System.Net;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.Components;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using BelraNo.Blazor.MsAppClient.DataModels;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Blazor.MsAppClient.Services;
using SqlSugar;

namespace Tests;

/// <summary>
/// The member's menus, the home page and the views' buttons.
/// </summary>
[Collection("host")]
public class MenuTests(HostFixture host)
{
    [Fact]
    public void MenusAreTheMembersMenusAsTreesBySort()
    {
        // Member 1 gets three top-level modules in sort order, each with its own menu type.
        var admin = host.Blazor(1).Services.GetRequiredService<IMsAppClientService>().GetAppMenus();
        Assert.Equal(["素材", "开发", "系统"], admin.Select(menu => menu.Title));
        Assert.Equal([MsMenuEnum.PART, MsMenuEnum.DEV, MsMenuEnum.SYSTEM], admin.Select(menu => menu.Type));
        // The third module holds one item, whose Id is a string and whose Parent is the module
        // node itself.
        var item = Assert.Single(admin[2].Items);
        Assert.Equal(("6", "系统配置", "config", admin[2]), (item.Id, item.Title, item.Url, item.Parent));
        Assert.Equal(["config"], item.RouteTemplates);
        Assert.Equal("mdi-cog", admin[2].Icon);

        var editor = host.Blazor(2).Services.GetRequiredService<IMsAppClientService>().GetAppMenus();
        Assert.Equal("素材管理", Assert.Single(Assert.Single(editor).Items).Title);
        // An anonymous context gets no menus at all.
        Assert.Empty(host.Blazor().Services.GetRequiredService<IMsAppClientService>().GetAppMenus());

        var members = host.Get<IMsMemberService>();
        // Member 1's permission points equal every defined point, in table order.
        Assert.Equal(host.Get<ISqlSugarClient>().Queryable<MsPermissionPointDefEntity>().ToList().Select(point => point.Code), members.GetLoginMemberPermissionPoints(1).Select(point => point.Code));
        Assert.Equal(["material.upload"], members.GetLoginMemberPermissionPoints(2).Select(point => point.Code));
    }

    [Fact]
    public void MenuNodeFindsItsNodesUrlsAndPaths()
    {
        var leaf = new MenuNode { Id = "3", Title = "leaf", Url = "second", RouteTemplates = ["second", "second/{id}"] };
        // The tree is root, then node 2 without a url, a group holding the leaf, and a node with
        // url "third".
        var tree = new MenuNode { Id = "1", Title = "root" }.AppendChildren(new MenuNode { Id = "2" }, new MenuNode { Title = "group" }.AppendChildren(leaf), new MenuNode { Url = "third", RouteTemplates = ["third"] });
        // The search goes depth first: node 2 has no url, so the group is entered and the leaf's
        // "second" wins over the later sibling's "third". A breadth-first search would have found
        // "third".
        Assert.Equal("second", tree.GetFirstNodeUrl());
        // With no url anywhere the result is null.
        Assert.Null(new MenuNode().AppendChildren(new MenuNode()).GetFirstNodeUrl());
        Assert.Same(leaf, tree.FindById("3"));
        Assert.Null(tree.FindById("9"));
        // FindByUrl accepts a full path that carries the base path prefix.
        Assert.Same(leaf, tree.FindByUrl($"/{host.Get<IOptions<MsAppClientSettingsOptions>>().Value.BasePath}/second"));
        Assert.Same(leaf, tree.FindByRouteTemplate("second/{id}"));
        // Each step from root to leaf is paired with the leaf's url.
        Assert.Equal([("root", "second"), ("group", "second"), ("leaf", "second")], leaf.GetBreadcrumbItems());
        Assert.Equal("second|second/*|third", tree.MatchPattern);
    }

    [Fact]
    public async Task BasePathGoesHomeAndHomeIsTheFirstMenuUrlElseLogin()
    {
        var editor = await host.SignedIn(2);
        // Member 2's home is its first menu url, material. Anonymous visitors are sent to login
        // with the encoded return address.
        Assert.EndsWith("/ms/material", (await editor.GetAsync("")).Headers.Location.ToString());
        Assert.EndsWith("/ms/login?rt=%2Fms%2F", (await host.Client().GetAsync("")).Headers.Location.ToString());
    }

    [Fact]
    public void NotFoundLeadsHomeAndNoAccessLeadsToLogin()
    {
        var context = host.Blazor(2);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        // Not-found leads to member 2's home; the unauthorized view leads to login with a return
        // address.
        context.Render<NotFoundViewComponent>().Find("button").Click();
        Assert.EndsWith("/material", navigation.Uri);
        context.Render<UnauthorizedViewComponent>().Find("button").Click();
        Assert.Contains("/ms/login?rt=", navigation.Uri);
    }
}
