using System.Reflection;
using System.Security.Claims;
using BelraNo.Blazor.MsAppClient.Services;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;

namespace BelraNo.Blazor.MsAppClient;

/// <summary>
/// A signed-in member; on a page also one of the page's routes among the member's reachable ones.
/// </summary>
[AttributeUsage(AttributeTargets.Class | AttributeTargets.Method, AllowMultiple = true)]
public class MsAuthorizeAttribute : AuthorizeAttribute
{
    public const string PolicyName = "MsAuthorize";

    public MsAuthorizeAttribute() : base(PolicyName)
    {
    }
}

/// <summary>
/// The requirement of the MsAuthorize policy, handling itself.
/// </summary>
public class MsAuthorizeRequirement : AuthorizationHandler<MsAuthorizeRequirement>, IAuthorizationRequirement
{
    protected override Task HandleRequirementAsync(AuthorizationHandlerContext context, MsAuthorizeRequirement requirement)
    {
        if (context.User.Identity?.IsAuthenticated == true && long.TryParse(context.User.FindFirstValue(ClaimTypes.NameIdentifier), out long memberId))
        {
            var pageName = (context.Resource as RouteData)?.PageType.GetCustomAttribute<MkbPageNameAttribute>()?.Name;
            if (pageName == null || SysaLio.GetRequiredService<IMsMemberService>().GetLoginMemberAccessibleRoutes(memberId).Any(route => route.PageName == pageName))
            {
                context.Succeed(requirement);
            }
        }
        return Task.CompletedTask;
    }
}
