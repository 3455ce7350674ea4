namespace BelraNo.SqlSugarSupport
{
    /// <summary>
    /// Column type marker: the value is stored as JSON bytes.
    /// </summary>
    public class BytesToJson { }
}

namespace BelraNo.RequestExtensions.Logging
{
    /// <summary>
    /// Request and response content of a logged request.
    /// </summary>
    public class RequestLoggingData { }
}
