using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 操作日志
    /// </summary>
    [SugarTable("mk_ms_operate_logs")]
    public class MsOperateLogEntity : BaseEntity
    {
        /// <summary>
        /// 操作描述
        /// </summary>
        [SugarColumn(ColumnName = "desc", Length = 200)]
        public string Desc { get; set; } = string.Empty;

        /// <summary>
        /// 操作内容
        /// </summary>
        [SugarColumn(ColumnName = "content", ColumnDataType = "text", IsNullable = true)]
        public string Content { get; set; }

        /// <summary>
        /// 操作人ID
        /// </summary>
        [SugarColumn(ColumnName = "operate_user_id", Length = 50, IsNullable = true)]
        public string OperateUserId { get; set; }

        /// <summary>
        /// 操作时间
        /// </summary>
        [SugarColumn(ColumnName = "create_time")]
        public DateTime CreateTime { get; set; }
    }
}
