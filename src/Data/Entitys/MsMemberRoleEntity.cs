using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 成员角色
    /// </summary>
    [SugarTable("mk_ms_member_roles")]
    public class MsMemberRoleEntity : BaseEntity
    {
        /// <summary>
        /// 成员ID
        /// </summary>
        [SugarColumn(ColumnName = "member_id")]
        public long MemberId { get; set; }

        /// <summary>
        /// 角色ID
        /// </summary>
        [SugarColumn(ColumnName = "role_id")]
        public long RoleId { get; set; }
    }
}
