/*
 * Passes the HTTP context accessor to the base authentication provider, adding no behavior of its
 * own.
 */
using Microsoft.AspNetCore.Http;
using BelraNo.Authorization;


namespace BelraNo.Blazor.MsAppClient.Providers
{
    public class MsAppAuthenticationServiceProvider : AbsAuthenticationServiceProvider
    {

        public MsAppAuthenticationServiceProvider(IHttpContextAccessor httpContextAccessor) : base(httpContextAccessor)
        {
        }

    }
}
