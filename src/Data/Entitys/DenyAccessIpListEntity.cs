using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// IP 黑名单
    /// </summary>
    [SugarTable("mk_ms_deny_access_ips")]
    public class DenyAccessIpListEntity : BaseEntity
    {
        /// <summary>
        /// 安全类型
        /// </summary>
        [SugarColumn(ColumnName = "type")]
        public MsSecurityTypeEnum Type { get; set; }

        /// <summary>
        /// IP 地址
        /// </summary>
        [SugarColumn(ColumnName = "ip_address", Length = 50)]
        public string IpAddress { get; set; } = string.Empty;
    }
}
