/*
 * Defines two data views. The first is members with their role list, reached through the
 * MsMemberRoleEntity link table by MemberId and RoleId. The second is the link rows themselves
 * with two extra role fields. Password is named in QueryIgnores, and Account, Roles, IsLock and
 * Memo get column titles.
 */
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Database;
using BelraNo.Dataview;
using SqlSugar;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using DataviewFormItemAttribute = BelraNo.Dataview.DataviewFormItemAttribute;

namespace BelraNo.Blazor.MsAppClient.Data.Dataviews
{
    #region MsMemberDv
    /// <summary>
    /// 该实体为运行时帮助生成API控制器 数据视图 页面和sql
    /// 主要为了相应 页面编辑并提交请求时的数据绑定
    /// </summary>

    [Dataview(Title = "成员管理", Alias = "m")]
    [QueryIgnores(nameof(Password))]
    [DataviewColumn(Name = nameof(Account), Title = "账号信息", Align = Masa.Blazor.DataTableHeaderAlign.Start)]
    [DataviewColumn(Name = nameof(Roles), Title = "角色")]
    [DataviewColumn(Name = nameof(IsLock), Title = "状态")]
    [DataviewColumn(Name = nameof(Memo), Title = "备注")]
    public class MsMemberDv : MsMemberEntity
    {
        /// <summary>
        /// 角色数组
        /// </summary>
        [Navigate(typeof(MsMemberRoleEntity), nameof(MsMemberRoleEntity.MemberId), nameof(MsMemberRoleEntity.RoleId))]
        [CascadeSave]
        [CascadeDelete]
        public List<MsRoleEntity> Roles { get; set; }
    }
    #endregion
    /// <summary>
    /// 该实体为运行时帮助生成API控制器 数据视图 页面和sql
    /// 主要为了相应 页面编辑并提交请求时的数据绑定
    /// </summary>
    [Dataview(Title = "成员角色管理")]
    public class MsMemberRoleDv : MsMemberRoleEntity
    {
        /// <summary>
        /// These are plain extra fields on top of the link entity, with no mapping attribute here.
        /// Nothing in this class sets them, so they hold whatever the query or caller assigns.
        /// </summary>
        public string RoleName { get; set; }
        public string RoleDesc { get; set; }
    }
}
