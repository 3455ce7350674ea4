/*
 * Renders the config management page and the material manager through bUnit as member 1 inside an
 * MApp, drives them with clicks and field changes, and checks both the markup and the stored rows.
 * Press and Fill find controls by their visible text and labels.
 */
using BelraNo.Blazor.MsAppClient.Components;
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using BelraNo.Blazor.MsAppClient.Pages;
using BelraNo.Database;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Hosting;
using SqlSugar;

namespace Tests;

/// <summary>
/// The system-config page and the material manager.
/// </summary>
[Collection("host")]
public class PageTests(HostFixture host)
{
    /// <summary>
    /// The first button whose trimmed text matches is pressed.
    /// </summary>
    private static void Press(IRenderedComponent<IComponent> page, string text) =>
        page.FindAll("button").First(button => button.TextContent.Trim() == text).Click();

    /// <summary>
    /// The text field's label must match exactly and only one field may match; Change raises the
    /// input's change event.
    /// </summary>
    private static void Fill(IRenderedComponent<IComponent> page, string label, string value) =>
        page.FindAll(".m-text-field").Single(field => field.QuerySelector("label").TextContent == label).QuerySelector("input").Change(value);

    [Fact]
    public void ConfigPageAddsEditsDeletesAndPages()
    {
        IRenderedComponent<IComponent> page = host.Blazor(1).Render(HostFixture.InApp<MsConfigManPage>());
        Assert.Contains("site.title", page.Markup);
        // The list shows keys but not values, so the site title's stored value is absent.
        Assert.DoesNotContain("星辰管理系统", page.Markup);

        Press(page, "新增");
        Fill(page, "配置KEY", "page.size");
        Fill(page, "配置值", "hidden-value");
        Fill(page, "备注", "每页条数");
        Press(page, "保存");
        Assert.Contains("每页条数", page.Markup);
        // The new row shows its memo but never its value.
        Assert.DoesNotContain("hidden-value", page.Markup);

        // The row's first button opens the edit form, whose third text field holds the value.
        page.FindAll("tr").Single(row => row.TextContent.Contains("page.size")).QuerySelector("button").Click();
        Assert.Equal("hidden-value", page.FindAll(".m-text-field input")[2].GetAttribute("value"));
        Fill(page, "备注", "每页显示条数");
        Press(page, "保存");
        Assert.Contains("每页显示条数", page.Markup);
        // Saving a memo change keeps the stored value.
        Assert.Equal("hidden-value", host.Get<ISqlSugarClient>().Queryable<SystemConfigEntity>().First(config => config.Key == "page.size").Value);

        page.FindAll("tr").Single(row => row.TextContent.Contains("page.size")).QuerySelector("button").Click();
        // Clearing the value saves an empty string rather than keeping the old one.
        Fill(page, "配置值", "");
        Press(page, "保存");
        Assert.Equal("", host.Get<ISqlSugarClient>().Queryable<SystemConfigEntity>().First(config => config.Key == "page.size").Value);

        // The row's second button deletes it.
        page.FindAll("tr").Single(row => row.TextContent.Contains("page.size")).QuerySelectorAll("button")[1].Click();
        Assert.DoesNotContain("page.size", page.Markup);

        // Ten extra rows push the list past one page of ten, so two pages exist and the
        // last-inserted row lands on page two.
        for (int i = 0; i < 10; i++)
        {
            host.Get<ISqlSugarClient>().Insertable(new SystemConfigEntity { Key = $"extra.{i}" }).ExecuteCommand();
        }
        // A fresh render is needed to load the rows inserted straight into the table.
        page = host.Blazor(1).Render(HostFixture.InApp<MsConfigManPage>());
        Assert.Equal(10, page.FindAll("tbody tr").Count);
        Press(page, "下一页");
        Assert.Contains("第 2 / 2 页", page.Markup);
        Assert.Contains("extra.9", page.Markup);
    }

    [Fact]
    public void UploadNeedsAChosenGroupAndKeepsTheFileAndItsRow()
    {
        var context = host.Blazor(1);
        IRenderedComponent<IComponent> manager = context.Render(HostFixture.InApp<MaterialManager>());
        // A small PNG image held inline as base64, named dot.png below.
        var png = Convert.FromBase64String("iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNk+M9QDwADhgGAWjR9awAAAABJRU5ErkJggg==");
        void Upload() => manager.FindComponent<InputFile>().UploadFiles(InputFileContent.CreateFromBinary(png, "dot.png"));
        // Counts occurrences of the text by splitting the markup on it.
        int Count(string text) => manager.Markup.Split(text).Length - 1;

        // The instance is kept to show that an upload leaves a new InputFile in its place.
        var input = manager.FindComponent<InputFile>().Instance;
        Upload();
        // With no group chosen the upload is refused with a warning, shown once.
        manager.WaitForAssertion(() => Assert.Equal(1, Count("请选择素材组!")));
        Assert.NotSame(input, manager.FindComponent<InputFile>().Instance);

        // Clicking a group selects it and marks its node active.
        manager.FindAll(".mkb-tree-node").Single(node => node.TextContent.Contains("商品图片")).Click();
        Assert.Contains("primary--text", manager.Find(".mkb-tree-node.active").ClassName);
        Upload();
        manager.WaitForAssertion(() => Assert.Contains("上传成功!", manager.Markup));
        // Several rows may share the name, so the last one returned is taken.
        var material = host.Get<ISqlSugarClient>().Queryable<MaterialEntity>().Where(row => row.Name == "dot.png").ToList().Last();
        // The row must record the chosen group, id 2, the image type and the exact byte count.
        Assert.Equal((2L, MaterialTypeEnum.IMAGE, (long)png.Length), (material.GroupId, material.Type, material.Size));
        // The file is written under the web root at the stored relative path with identical bytes.
        Assert.Equal(png, File.ReadAllBytes(Path.Combine(host.Get<IWebHostEnvironment>().WebRootPath, material.Path)));

        // Clicking the selected group again clears the choice, so the next upload is refused again
        // and the warning count reaches two.
        manager.FindAll(".mkb-tree-node").Single(node => node.TextContent.Contains("商品图片")).Click();
        Upload();
        manager.WaitForAssertion(() => Assert.Equal(2, Count("请选择素材组!")));

        // A fresh manager shows the uploaded image with its stored path as src.
        manager = context.Render(HostFixture.InApp<MaterialManager>());
        Assert.Contains($"src=\"{material.Path}\"", manager.Markup);
    }
}
