namespace BelraNo.Blazor.MsAppClient;

/// <summary>
/// The signed-in member as the client knows it.
/// </summary>
public class MsAuthUserIdentity
{
    public long Id { get; set; }

    public string Account { get; set; }

    public bool IsSuper { get; set; }

    /// <summary>
    /// 1: locked, 0: not locked.
    /// </summary>
    public int IsLock { get; set; }

    public string UnlockDatetime { get; set; }
}
