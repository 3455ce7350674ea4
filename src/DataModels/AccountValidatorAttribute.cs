/*
 * Login-account validation that counts failed account lookups per app client in the distributed
 * cache. It blocks input once that count reaches the configured maximum and rejects accounts whose
 * lock has not expired.
 */
using BelraNo.Blazor.MsAppClient.Services;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Caching.Distributed;
using Microsoft.Extensions.DependencyInjection;
using System.ComponentModel.DataAnnotations;

namespace BelraNo.Blazor.MsAppClient.DataModels;

public class AccountValidatorAttribute : ValidationAttribute
{
    readonly string LoginAccountValidateCachekey = "mkms:login:account-validate:error-count";
    protected override ValidationResult IsValid(object? value, ValidationContext context)
    {
        if (value != null)
        {
            //实例化对象
            IMsMemberService? memberService = SysaLio.GetRequiredService<IMsMemberService>();
            IDistributedCache? cache = SysaLio.GetRequiredService<IDistributedCache>();
            IMsAppClientService appClient = context.GetRequiredService<IMsAppClientService>();
            var config = SysaLio.GetOptions<MsAppClientSettingsOptions>()!;

            //统计账号验证次数
            int errerTimes = int.Parse(cache.GetString(LoginAccountValidateCachekey + appClient.ClientId) ?? "0");

            //账号验证错误次数过多，锁定登录
            if (errerTimes + 1 > config.AllowLoginMaxErrCount)
            {
                return new ValidationResult($"由于账号错误次数过多，账号已被锁定，请{config.LoginErrerLockDuration}分钟后重试！", [context.MemberName!]);
            }

            var user = memberService?.GetMsAppAuthUserByAccount(value.ToString()!);
            if (user == null)
            {
                //超时时间(默认15分钟后删除统计的验证错误次数)
                cache.SetString(LoginAccountValidateCachekey + appClient.ClientId, (errerTimes + 1).ToString(), new DistributedCacheEntryOptions() { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(config.LoginErrerLockDuration) });
                return new ValidationResult("账号或邮箱错误！", [context.MemberName!]);
            }

            if (config.UseLoginErrerLock && user.IsLock == 1)
            {
                //如果登录锁定则保持指定时间，如果超时则清除限制
                DateTime now = DateTime.Now;
                var unlockDatetime = now;
                // An empty unlock time leaves unlockDatetime equal to now, so now <= now keeps the
                // account locked. An unparseable value makes TryParse return DateTime.MinValue, so
                // the lock counts as expired.
                if (!string.IsNullOrEmpty(user.UnlockDatetime))
                {
                    DateTime.TryParse(user.UnlockDatetime, out unlockDatetime);
                }
                if (now <= unlockDatetime)
                {
                    return new ValidationResult($"账号已被锁定，请{user.UnlockDatetime}后重试！", [context.MemberName!]);
                }
            }
        }

        return ValidationResult.Success;
    }
}
