using System.Net;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.Components;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using BelraNo.Blazor.MsAppClient.DataModels;
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.DependencyInjection;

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
        var admin = host.Blazor(1).Services.GetRequiredService<IMsAppClientService>().GetAppMenus();
        Assert.Equal(["素材", "开发", "系统"], admin.Select(menu => menu.Title));
        Assert.Equal([MsMenuEnum.PART, MsMenuEnum.DEV, MsMenuEnum.SYSTEM], admin.Select(menu => menu.Type));
        var item = Assert.Single(admin[2].Items);
        Assert.Equal(("6", "系统配置", "config", admin[2]), (item.Id, item.Title, item.Url, item.Parent));
        Assert.Equal(["config"], item.RouteTemplates);
        Assert.Equal("mdi-cog", admin[2].Icon);

        var editor = host.Blazor(2).Services.GetRequiredService<IMsAppClientService>().GetAppMenus();
        Assert.Equal("素材管理", Assert.Single(Assert.Single(editor).Items).Title);
        Assert.Empty(host.Blazor().Services.GetRequiredService<IMsAppClientService>().GetAppMenus());
    }

    [Fact]
    public void FirstNodeUrlIsTheFirstNodeWithAUrl()
    {
        var tree = new MenuNode().AppendChildren(new MenuNode(), new MenuNode().AppendChildren(new MenuNode { Url = "second" }), new MenuNode { Url = "third" });
        Assert.Equal("second", tree.GetFirstNodeUrl());
        Assert.Null(new MenuNode().AppendChildren(new MenuNode()).GetFirstNodeUrl());
    }

    [Fact]
    public async Task BasePathGoesHomeAndHomeIsTheFirstMenuUrlElseLogin()
    {
        var editor = await host.SignedIn(2);
        Assert.EndsWith("/ms/material", (await editor.GetAsync("")).Headers.Location.ToString());
        Assert.EndsWith("/ms/login?rt=%2Fms%2F", (await host.Client().GetAsync("")).Headers.Location.ToString());
    }

    [Fact]
    public void NotFoundLeadsHomeAndNoAccessLeadsToLogin()
    {
        var context = host.Blazor(2);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        context.Render<NotFoundViewComponent>().Find("button").Click();
        Assert.EndsWith("/material", navigation.Uri);
        context.Render<UnauthorizedViewComponent>().Find("button").Click();
        Assert.Contains("/ms/login?rt=", navigation.Uri);
    }
}
