using BelraNo.Database;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Data.Entitys
{
    /// <summary>
    /// 成员
    /// </summary>
    [SugarTable("mk_ms_members")]
    public class MsMemberEntity : BaseEntity
    {
        /// <summary>
        /// 登录账号
        /// </summary>
        [SugarColumn(ColumnName = "account", Length = 50)]
        public string Account { get; set; } = string.Empty;

        /// <summary>
        /// 密码(哈希)
        /// </summary>
        [SugarColumn(ColumnName = "password", Length = 200, IsNullable = true)]
        public string Password { get; set; }

        /// <summary>
        /// 邮箱
        /// </summary>
        [SugarColumn(ColumnName = "email", Length = 100, IsNullable = true)]
        public string Email { get; set; }

        /// <summary>
        /// 昵称
        /// </summary>
        [SugarColumn(ColumnName = "nick_name", Length = 50, IsNullable = true)]
        public string NickName { get; set; }

        /// <summary>
        /// 头像
        /// </summary>
        [SugarColumn(ColumnName = "avatar_path", Length = 300, IsNullable = true)]
        public string AvatarPath { get; set; }

        /// <summary>
        /// 是否超级管理员
        /// </summary>
        [SugarColumn(ColumnName = "is_super")]
        public bool IsSuper { get; set; }

        /// <summary>
        /// 是否锁定 1:是,0:否
        /// </summary>
        [SugarColumn(ColumnName = "is_lock", ColumnDataType = "tinyint", DefaultValue = "0")]
        public int IsLock { get; set; }

        /// <summary>
        /// 解锁时间
        /// </summary>
        [SugarColumn(ColumnName = "unlock_datetime", Length = 30, IsNullable = true)]
        public string UnlockDatetime { get; set; }

        /// <summary>
        /// 备注
        /// </summary>
        [SugarColumn(ColumnName = "memo", Length = 500, IsNullable = true)]
        public string Memo { get; set; }
    }
}
