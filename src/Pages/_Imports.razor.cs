/*
 * Holds the namespace imports shared by the Razor pages in this folder; the empty _Imports
 * component class renders nothing itself.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.Extensions.Options;

using BelraNo;
using BelraNo.Blazor;
using Masa.Blazor.Presets;
using Masa.Blazor;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.DataModels;
using BelraNo.Blazor.MsAppClient.Pages;
using BelraNo.Blazor.MsAppClient.Layouts;
using BelraNo.Blazor.MsAppClient.Components;
using BelraNo.Supports;

namespace BelraNo.Blazor.MsAppClient.Pages
{
    public class _Imports : ComponentBase
    {
    }
}
