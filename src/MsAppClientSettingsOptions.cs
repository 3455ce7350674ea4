namespace BelraNo.Blazor.MsAppClient;

/// <summary>
/// The client's settings (section "MsAppClientSettings").
/// </summary>
public class MsAppClientSettingsOptions
{
    /// <summary>
    /// The app's path base; menu URLs and route templates are relative to it.
    /// </summary>
    public string BasePath { get; set; } = "ms";

    public bool UseIpAccessControl { get; set; }

    public bool UseIpWhitelist { get; set; }

    public bool UseLoginErrerLock { get; set; } = true;

    public int AllowLoginMaxErrCount { get; set; } = 5;

    /// <summary>
    /// Minutes a member stays locked after too many wrong passwords.
    /// </summary>
    public int LoginErrerLockDuration { get; set; } = 15;

    /// <summary>
    /// Mail settings for SendPasswordEmail; with a pickup folder the message is written there.
    /// </summary>
    public string SmtpHost { get; set; }

    public int SmtpPort { get; set; } = 25;

    public bool SmtpEnableSsl { get; set; }

    public string SmtpUserName { get; set; }

    public string SmtpPassword { get; set; }

    public string MailFrom { get; set; }

    public string MailPickupDirectory { get; set; }
}
