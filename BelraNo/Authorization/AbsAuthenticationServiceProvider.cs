using System.Security.Claims;
using Microsoft.AspNetCore.Authentication;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Server;
using Microsoft.AspNetCore.Http;

namespace BelraNo.Authorization;

/// <summary>
/// The app's authentication state: a circuit starts with the cookie's user; signing in or out
/// also signs the current HTTP request in or out while its response can still set the cookie.
/// </summary>
public abstract class AbsAuthenticationServiceProvider(IHttpContextAccessor httpContextAccessor) : ServerAuthenticationStateProvider
{
    protected IHttpContextAccessor HttpContextAccessor { get; } = httpContextAccessor;

    private HttpContext WritableContext => HttpContextAccessor.HttpContext is { Response.HasStarted: false } context ? context : null;

    public virtual async Task SignInAsync(ClaimsPrincipal user)
    {
        if (WritableContext is { } context)
        {
            await context.SignInAsync(user);
        }
        SetAuthenticationState(Task.FromResult(new AuthenticationState(user)));
    }

    public virtual async Task SignOutAsync()
    {
        if (WritableContext is { } context)
        {
            await context.SignOutAsync();
        }
        SetAuthenticationState(Task.FromResult(new AuthenticationState(new ClaimsPrincipal(new ClaimsIdentity()))));
    }
}
