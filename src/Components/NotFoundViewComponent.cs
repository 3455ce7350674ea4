/*
 * Renders a page-not-found view and carries the BlazorAppNotFoundComponent attribute. It shows an
 * MkbPage with a localized title, an empty-state image and a text button. Clicking the button asks
 * the injected app client service to go to the home page.
 */
using BlazorComponent.I18n;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using BelraNo.Blazor.Components;

namespace BelraNo.Blazor.MsAppClient.Components;

#pragma warning disable CS0436 // 类型与继承的成员冲突
[BlazorAppNotFoundComponent]
public class NotFoundViewComponent : ComponentBase
{
    [Inject]
    private I18n I18n { get; set; } = null!;

    [Inject]
    private IMsAppClientService AppClientService { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MkbPage>(0);
        // The title is the I18n lookup for the key "Page not found", so the text shown depends on
        // the loaded language resources.
        builder.AddComponentParameter(1, "Title", I18n.T("Page not found"));
        builder.AddAttribute(2, "ChildContent", (RenderFragment)(page =>
        {
            page.OpenComponent<MSheet>(3);
            page.AddComponentParameter(4, "Style", "text-align: center;height: 100%;");
            page.AddAttribute(5, "ChildContent", (RenderFragment)(sheet =>
            {
                sheet.OpenComponent<MImage>(6);
                sheet.AddComponentParameter(7, "Class", "mx-auto");
                // A _content path serves a static web asset packaged with the
                // BelraNo.Blazor.MsAppClient library.
                sheet.AddComponentParameter(8, "Src", "_content/BelraNo.Blazor.MsAppClient/assets/images/empty.svg");
                sheet.AddComponentParameter(9, "Style", "max-width: 640px;");
                sheet.CloseComponent();
                sheet.AddMarkupContent(10, "\n        ");
                sheet.OpenComponent<MButton>(11);
                sheet.AddComponentParameter(12, "Class", "mx-auto mt-2 primary");
                sheet.AddComponentParameter(13, "Plain", true);
                sheet.AddComponentParameter(14, "Dark", true);
                // Navigation is left to the service; the callback's receiver is this component.
                sheet.AddComponentParameter(15, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AppClientService.ToHomePage()));
                sheet.AddComponentParameter(16, "Link", true);
                sheet.AddComponentParameter(17, "Text", true);
                sheet.AddAttribute(18, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(19, "\n            返回首页\n        ")));
                sheet.CloseComponent();
            }));
            page.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
