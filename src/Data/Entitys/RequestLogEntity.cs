/*
 * Maps one logged business request in mk_sys_request_logs. It holds an error flag, the elapsed
 * time, client and trace ids, the HTTP method, the request path, and a blob with request and
 * response details. The three indexes on client id, trace id and request_uri pass false as the
 * unique flag, so duplicate values are allowed. The unique_ text is only part of each name, and
 * {table} becomes the table name. The Content blob is converted through the BytesToJson type given
 * as its parameter type.
 */
using BelraNo.Database;
using BelraNo.Dataview;
using BelraNo.RequestExtensions.Logging;
using BelraNo.SqlSugarSupport;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 普通业务请求日志
    /// </summary>
    [SugarTable("mk_sys_request_logs", IsDisabledUpdateAll = true)]
    [SugarIndex("unique_{table}_client_id", nameof(ClientId), OrderByType.Asc, false)]
    [SugarIndex("unique_{table}_trace_id", nameof(TraceId), OrderByType.Asc, false)]
    [SugarIndex("unique_{table}_request_uri", nameof(RequestUrl), OrderByType.Asc, false)]
    public class RequestLogEntity : BaseEntity
    {
        /// <summary>
        /// 标注该请求是否是错误 1:是,0:否
        /// </summary>
        [SugarColumn(ColumnName = "is_error", ColumnDataType = "tinyint", Length = 1, ColumnDescription = "标注该请求是否是错误 1:是,0:否", DefaultValue = "0")]
        public int IsError { get; set; } = 0;
        /// <summary>
        /// Unlike the text columns, this column is not marked nullable. A new instance carries 0
        /// until the elapsed milliseconds are set.
        /// </summary>
        [SugarColumn(ColumnName = "time_operation_elapsed_milliseconds", ColumnDescription = "接口执行时间")]
        public long TimeOperationElapsedMilliseconds { get; set; }
        /// <summary>
        /// 客户端ID
        /// </summary>
        [SugarColumn(ColumnName = "client_id", Length = 50, ColumnDescription = "客户端id", IsNullable = true)]
        public string ClientId { get; set; }
        /// <summary>
        /// 客户端追踪ID
        /// </summary>
        [SugarColumn(ColumnName = "trace_id", Length = 50, ColumnDescription = "客户端追踪id", IsNullable = true)]
        public string TraceId { get; set; }
        /// <summary>
        /// 请求方法 https://www.runoob.com/tags/ref-httpmethods.html
        /// eg: GET
        /// </summary>
        [SugarColumn(ColumnName = "http_method", Length = 10, ColumnDescription = "请求方法", IsNullable = true)]
        public string HttpMethod { get; set; }
        /// <summary>
        /// 请求地址
        /// 注意:不要带有host
        /// </summary>
        [SugarColumn(ColumnName = "request_uri", Length = 500, ColumnDescription = "请求地址", IsNullable = true)]
        public string RequestUrl { get; set; }
        /// <summary>
        /// 请求和回应相关内容
        /// </summary>
        [SugarColumn(ColumnName = "content", ColumnDataType = "blob", IsNullable = true, SqlParameterDbType = typeof(BytesToJson))]
        public RequestLoggingData Content { get; set; }

    }
}
