/*
 * Signs members in by password or by verify code and writes login and operate logs. Members are
 * found by account or email. A lock check runs first, and wrong passwords are counted in the
 * distributed cache per member id. When the count reaches the limit, the member row is locked with
 * an unlock time. A later successful sign-in clears that lock.
 */
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.Options;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Services;

/// <summary>
/// 应用服务: sign-in with lockout, verify codes, routes and logs.
/// </summary>
public class MsAppService : IMsAppService
{
    /// <summary>
    /// Followed by the member id. The value is the wrong-password count as text.
    /// </summary>
    private const string LoginErrorCountCacheKey = "mkms:login:password-error-count:";

    /// <summary>
    /// Followed by the account exactly as typed. The value is "expiry|code".
    /// </summary>
    private const string LoginVerifyCodeCacheKey = "mkms:login:verify-code:";

    private readonly ISqlSugarClient DbContext;

    private readonly IMsMemberService MemberService;

    private readonly IDistributedCache Cache;

    private readonly IOptionsMonitor<MsAppClientSettingsOptions> MsOptions;

    public MsAppService(ISqlSugarClient db, IMsMemberService memberService, IDistributedCache cache, IOptionsMonitor<MsAppClientSettingsOptions> options)
    {
        DbContext = db;
        MemberService = memberService;
        Cache = cache;
        MsOptions = options;
    }

    public void SetLoginVerifyCode(string account, string code, long expiredTime)
    {
        // expiredTime is Unix milliseconds and is checked on read. The cache entry itself is given
        // no expiry here.
        Cache.SetString(LoginVerifyCodeCacheKey + account, $"{expiredTime}|{code}");
    }

    public string? GetLoginVerifyCode(string account)
    {
        // The limit of 2 parts keeps a code that contains '|' whole: "5000|ab|c" gives "5000" and
        // "ab|c".
        var stored = Cache.GetString(LoginVerifyCodeCacheKey + account)?.Split('|', 2);
        // Returns null once the stored time is before now. A stored time equal to now still counts
        // as valid.
        if (stored == null || long.Parse(stored[0]) < DateTimeOffset.UtcNow.ToUnixTimeMilliseconds())
        {
            return null;
        }
        return stored[1];
    }

    /// <summary>
    /// By account or email. A wrong password counts against the member and, with the lock on,
    /// locks it at AllowLoginMaxErrCount; a locked member is refused until the lock ends.
    /// </summary>
    public MsAuthUserIdentity Login(string account, string password)
    {
        var member = FindMember(account);
        if (member == null)
        {
            WriteLoginLog(account, MsLoginStatusEnum.FAIL);
            return null;
        }
        // A locked member is refused before the password is checked, so attempts made during the
        // lock are not counted.
        if (IsLocked(member))
        {
            WriteLoginLog(account, MsLoginStatusEnum.LOCK);
            return null;
        }
        var config = MsOptions.CurrentValue;
        string errorKey = LoginErrorCountCacheKey + member.Id;
        if (!MsMemberService.VerifyPassword(member, password))
        {
            // With AllowLoginMaxErrCount 5, failures 1 through 4 are stored and the fifth locks
            // the member.
            int errorCount = int.Parse(Cache.GetString(errorKey) ?? "0") + 1;
            if (config.UseLoginErrerLock && errorCount >= config.AllowLoginMaxErrCount)
            {
                // Drops the count so that counting starts again from 0 after the lock ends.
                Cache.Remove(errorKey);
                member.IsLock = 1;
                // Stores local time as text, which IsLocked reads back with DateTime.TryParse.
                member.UnlockDatetime = DateTime.Now.AddMinutes(config.LoginErrerLockDuration).ToString("yyyy-MM-dd HH:mm:ss");
                MemberService.Update(member);
                WriteLoginLog(account, MsLoginStatusEnum.LOCK);
            }
            else
            {
                // Each wrong password writes the count again with a fresh expiry. The count lapses
                // after LoginErrerLockDuration minutes with no failure.
                Cache.SetString(errorKey, errorCount.ToString(), new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(config.LoginErrerLockDuration) });
                WriteLoginLog(account, MsLoginStatusEnum.FAIL);
            }
            return null;
        }
        // A correct password clears any count gathered so far.
        Cache.Remove(errorKey);
        return LoginSucceeded(member, account);
    }

    public MsAuthUserIdentity VerifyCodeLogin(string account, string code)
    {
        var member = FindMember(account);
        // An unknown account, an empty code, a missing or expired code and a mismatch are all
        // logged as FAIL.
        if (member == null || string.IsNullOrEmpty(code) || GetLoginVerifyCode(account) != code)
        {
            WriteLoginLog(account, MsLoginStatusEnum.FAIL);
            return null;
        }
        if (IsLocked(member))
        {
            WriteLoginLog(account, MsLoginStatusEnum.LOCK);
            return null;
        }
        // Removes the code after use, so it signs in only once.
        Cache.Remove(LoginVerifyCodeCacheKey + account);
        return LoginSucceeded(member, account);
    }

    public Task Logout(long userId)
    {
        WriteOperateLog("退出登录", $"成员 {userId} 退出登录", userId.ToString());
        return Task.CompletedTask;
    }

    public List<MsRouteEntity> GetRoutes() => DbContext.Queryable<MsRouteEntity>().ToList();

    public void WriteLoginLog(string loginAccount, MsLoginStatusEnum status)
    {
        DbContext.Insertable(new MsLoginLogEntity { Account = loginAccount ?? "", Status = status, CreateTime = DateTime.Now }).ExecuteCommand();
    }

    public void WriteOperateLog(string desc, string content, string? operateUserId = null)
    {
        DbContext.Insertable(new MsOperateLogEntity { Desc = desc, Content = content, OperateUserId = operateUserId, CreateTime = DateTime.Now }).ExecuteCommand();
    }

    private MsMemberEntity FindMember(string account) => MemberService.GetFirst(m => m.Account == account || m.Email == account);

    /// <summary>
    /// Treats a member as locked only when the setting is on, the flag is 1, the unlock time parses
    /// and now has not passed it. An unparsable time does not lock.
    /// </summary>
    private bool IsLocked(MsMemberEntity member) =>
        MsOptions.CurrentValue.UseLoginErrerLock && member.IsLock == 1
        && DateTime.TryParse(member.UnlockDatetime, out var unlockDatetime) && DateTime.Now <= unlockDatetime;

    private MsAuthUserIdentity LoginSucceeded(MsMemberEntity member, string account)
    {
        // Clears a lock flag that is left after its time has passed, or that was set while the
        // setting was off.
        if (member.IsLock == 1)
        {
            member.IsLock = 0;
            member.UnlockDatetime = null;
            MemberService.Update(member);
        }
        WriteLoginLog(account, MsLoginStatusEnum.SUCCESS);
        return MemberService.GetMsAppAuthUserByAccount(member);
    }
}
