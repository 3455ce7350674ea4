/*
 * Gates each request by caller address: if settings enable IP access control and a registered
 * service rejects the address, the request is logged and answered with a JSON 403 result;
 * otherwise it continues down the pipeline.
 */
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Options;
using BelraNo.Blazor.MsAppClient.Services;
using BelraNo.UnifyResult;
using System;
using System.Threading.Tasks;

namespace BelraNo.Blazor.MsAppClient.Middlewares;

public class IpAccessControlMiddleware
{
    /// <summary>
    /// 管道方法
    /// </summary>
    private readonly RequestDelegate NextFunc;

    private readonly ILogger<IpAccessControlMiddleware> Log;

    private readonly IOptionsMonitor<MsAppClientSettingsOptions> MsAppOptions;



    public IpAccessControlMiddleware(RequestDelegate next, ILogger<IpAccessControlMiddleware> logger, IOptionsMonitor<MsAppClientSettingsOptions> msAppOptions)
    {
        NextFunc = next;
        Log = logger;
        MsAppOptions = msAppOptions;
    }


    public async Task InvokeAsync(HttpContext context)
    {
        // Defaults to allow, so a disabled setting, an unregistered service or a null address all
        // let the request through.
        var result = true;
        var accessIp = context.GetRemoteIpAddressToIPv4();
        // CurrentValue is read per request, so toggling the setting takes effect without
        // restarting.
        if (MsAppOptions.CurrentValue.UseIpAccessControl)
        {
            var ipAccessService = context.RequestServices.GetService<IIpAccessControlService>();
            if (ipAccessService != null)
            {
                if (accessIp != null)
                {
                    if (!ipAccessService.VerifyAccess(accessIp))
                    {
                        result = false;
                    }
                }
            }
        }
        if (result)
        {
            await NextFunc(context);
        }
        else
        {
            Log.LogInformation("IP:" + accessIp + " 访问被拒绝");
            // Ends the pipeline here without calling the next middleware; the 403 is the Code
            // field in the JSON body.
            await context.Response.WriteAsJsonAsync(new RESTfulResult<object>
            {
                Code = StatusCodes.Status403Forbidden,
                Msg = "拒绝访问"
            });
        }
    }


}
