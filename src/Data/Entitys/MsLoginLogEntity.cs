using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 登录日志
    /// </summary>
    [SugarTable("mk_ms_login_logs")]
    public class MsLoginLogEntity : BaseEntity
    {
        /// <summary>
        /// 登录账号
        /// </summary>
        [SugarColumn(ColumnName = "account", Length = 100)]
        public string Account { get; set; } = string.Empty;

        /// <summary>
        /// 登录状态
        /// </summary>
        [SugarColumn(ColumnName = "status")]
        public MsLoginStatusEnum Status { get; set; }

        /// <summary>
        /// 登录时间
        /// </summary>
        [SugarColumn(ColumnName = "create_time")]
        public DateTime CreateTime { get; set; }
    }
}
