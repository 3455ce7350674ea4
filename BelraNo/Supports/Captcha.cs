using Microsoft.Extensions.Caching.Distributed;

namespace BelraNo.Supports;

/// <summary>
/// How a captcha answer compares.
/// </summary>
public enum CaptchaValueEumn
{
    /// <summary>A string of digits, compared exactly.</summary>
    NumberStr = 1,
}

public interface ICaptchaProvider
{
    /// <summary>
    /// Stores the expected answer under the key.
    /// </summary>
    void CreateVerifyValue(string key, string value, CaptchaValueEumn type);

    /// <summary>
    /// Checks an answer against the one stored under the key and consumes it.
    /// </summary>
    bool VerifyValue(string key, string value);
}

/// <summary>
/// Keeps captcha answers in the distributed cache for five minutes.
/// </summary>
public class CacheCaptchaProvider(IDistributedCache cache) : ICaptchaProvider
{
    private const string Prefix = "mk:captcha:";

    public void CreateVerifyValue(string key, string value, CaptchaValueEumn type) =>
        cache.SetString(Prefix + key, value, new DistributedCacheEntryOptions { AbsoluteExpirationRelativeToNow = TimeSpan.FromMinutes(5) });

    public bool VerifyValue(string key, string value)
    {
        var expected = cache.GetString(Prefix + key);
        cache.Remove(Prefix + key);
        return expected != null && expected == value?.Trim();
    }
}
