/*
 * Shows the system-configuration dataview table as a full page for authorized users, with
 * MkbDataviewTable over MkSysConfigDv placed inside MkbPage and PageMode switched on.
 */
using BelraNo.Blazor;
using BelraNo.Blazor.Components;
using BelraNo.Blazor.MsAppClient.Data.Dataviews;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BelraNo.Supports;

namespace BelraNo.Blazor.MsAppClient.Pages
{
	[MkbPageName("MsConfigManPage")]
    [MsAuthorize]
    public class MsConfigManPage : ComponentBase
    {
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<MkbPage>(0);
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(page =>
            {
                page.OpenComponent<MkbDataviewTable<MkSysConfigDv>>(2);
                page.AddComponentParameter(3, "PageMode", true);
                page.CloseComponent();
            }));
            builder.CloseComponent();
        }
    }
}
