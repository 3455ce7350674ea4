/*
 * Navigates to the login page through the app client service when it initializes, and renders no
 * markup of its own.
 */
using Microsoft.AspNetCore.Components;

namespace BelraNo.Blazor.MsAppClient.Components;

#pragma warning disable CS0436 // 类型与继承的成员冲突
public class RedirectToLogin : ComponentBase
{
    [Inject]
    private IMsAppClientService AppClientService { get; set; } = null!;

    protected override void OnInitialized()
    {
        AppClientService.ToLoginPage();
    }
}
