/*
 * Renders a no-access view and carries the BlazorAppUnauthorizedComponent attribute. It sets the
 * page title to the I18n text for "No authority access". It then fills a flat, full-size card with
 * the same empty-state image the not-found view uses and a text button. Clicking the button asks
 * the app client service to go to the login page.
 */
using BlazorComponent;
using BlazorComponent.I18n;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BelraNo.Blazor.MsAppClient.Components;

#pragma warning disable CS0436 // 类型与继承的成员冲突
[BlazorAppUnauthorizedComponent]
public class UnauthorizedViewComponent : ComponentBase
{
    [Inject]
    private I18n I18n { get; set; } = null!;

    [Inject]
    private IMsAppClientService AppClientService { get; set; } = null!;

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        // PageTitle adds nothing visible here; it sets the document title through the app's
        // HeadOutlet.
        builder.OpenComponent<PageTitle>(0);
        builder.AddAttribute(1, "ChildContent", (RenderFragment)(title => title.AddContent(2, I18n.T("No authority access"))));
        builder.CloseComponent();
        builder.AddMarkupContent(3, "\n\n");
        builder.OpenComponent<MCard>(4);
        builder.AddComponentParameter(5, "Class", "pa-2");
        // Width and Height of 100% make the card fill its container, so the centred sheet inside
        // can take the full height.
        builder.AddComponentParameter(6, "Width", (StringNumber)"100%");
        builder.AddComponentParameter(7, "Height", (StringNumber)"100%");
        builder.AddComponentParameter(8, "Flat", true);
        builder.AddComponentParameter(9, "Style", "background: #fbfbfb");
        builder.AddAttribute(10, "ChildContent", (RenderFragment)(card =>
        {
            card.OpenComponent<MSheet>(11);
            card.AddComponentParameter(12, "Style", "text-align: center;height: 100%;");
            card.AddAttribute(13, "ChildContent", (RenderFragment)(sheet =>
            {
                sheet.OpenComponent<MImage>(14);
                sheet.AddComponentParameter(15, "Class", "mx-auto");
                sheet.AddComponentParameter(16, "Src", "_content/BelraNo.Blazor.MsAppClient/assets/images/empty.svg");
                sheet.AddComponentParameter(17, "Style", "max-width: 640px;");
                sheet.CloseComponent();
                sheet.AddMarkupContent(18, "\n          ");
                sheet.OpenComponent<MButton>(19);
                sheet.AddComponentParameter(20, "Class", "mx-auto mt-2 primary");
                sheet.AddComponentParameter(21, "Plain", true);
                sheet.AddComponentParameter(22, "Dark", true);
                // Unlike the not-found view, this button leads to the login page, not the home
                // page.
                sheet.AddComponentParameter(23, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => AppClientService.ToLoginPage()));
                sheet.AddComponentParameter(24, "Link", true);
                sheet.AddComponentParameter(25, "Text", true);
                sheet.AddAttribute(26, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(27, "\n              返回登录\n          ")));
                sheet.CloseComponent();
            }));
            card.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
