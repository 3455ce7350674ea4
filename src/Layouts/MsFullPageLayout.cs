/*
 * Layout that renders the routed page body on its own, with no surrounding markup, header or
 * navigation.
 */
using Microsoft.AspNetCore.Components;

namespace BelraNo.Blazor.MsAppClient.Layouts;

public class MsFullPageLayout : LayoutComponentBase
{
    protected override void BuildRenderTree(Microsoft.AspNetCore.Components.Rendering.RenderTreeBuilder builder)
    {
        builder.AddContent(0, Body);
    }
}
