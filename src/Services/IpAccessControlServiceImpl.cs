/*
 * Decides whether an IP address may access or log in by checking a few fixed local addresses, then
 * a per-type deny list in the database, then an optional per-type whitelist switched by settings
 * read at call time.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Options;

using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Blazor.MsAppClient.Data.Enums;

using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Services;


public class IpAccessControlServiceImpl : IIpAccessControlService
{
    protected readonly ISqlSugarClient DbContext;
    protected readonly IOptionsMonitor<MsAppClientSettingsOptions> MsOptions;

    public IpAccessControlServiceImpl(ISqlSugarClient db, IOptionsMonitor<MsAppClientSettingsOptions> options)
    {
        DbContext = db;
        MsOptions = options;
    }

    public bool Verify(MsSecurityTypeEnum type, string ip)
    {
        // Addresses starting with 192.168 and the two exact addresses pass before any query, so no
        // list entry can block them.
        if (ip.IndexOf("192.168", System.StringComparison.Ordinal) == 0 || ip == "127.0.0.1" || ip == "0.0.0.1")
        {
            return true;
        }
        else if (DbContext.Queryable<DenyAccessIpListEntity>().Any(a => a.Type == type && a.IpAddress == ip))
        {
            return false;
        }
        else return !MsOptions.CurrentValue.UseIpWhitelist || DbContext.Queryable<AccessIpWhitelistEntity>().Any(a => a.Type == type && a.IpAddress == ip);
    }

    public bool VerifyAccess(string ip)
    {
        return Verify(MsSecurityTypeEnum.ACCESS, ip);
    }

    public bool VerifyLogin(string ip)
    {
        return Verify(MsSecurityTypeEnum.LOGIN, ip);
    }
}
