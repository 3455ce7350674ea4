/*
 * Defines the menu data view, which has permission points and routes as one-to-many child lists
 * keyed by their MenuId. It also defines a tree variant that gives a tree consumer each menu's
 * icon, id, title and children, with CreateApiController set to false.
 */
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Database;
using BelraNo.Dataview;
using SqlSugar;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;

namespace BelraNo.Blazor.MsAppClient.Data.Dataviews
{
    #region MsMenuDv
    /// <summary>
    /// 该实体为运行时帮助生成API控制器 数据视图 页面和sql
    /// 主要为了相应 页面编辑并提交请求时的数据绑定
    /// </summary>

    [Dataview(Title = "菜单管理")]
    public class MsMenuDv : MsMenuEntity
    {
        /// <summary>
        /// This is a one-to-many list in which each child's MenuId holds this menu's key. Order 8
        /// here and 9 on Routes set where the two lists fall among the form items.
        /// </summary>
        [Display(Name = "所属权限点定义")]
        [Navigate(NavigateType.OneToMany, nameof(MsPermissionPointDefEntity.MenuId))]
        [DataviewFormItem(Order = 8)]
        [CascadeSave]
        [CascadeDelete]
        public List<MsPermissionPointDefEntity> PermissionPoints { get; set; }

        [Display(Name = "所属路由定义")]
        [Navigate(NavigateType.OneToMany, nameof(MsRouteEntity.MenuId))]
        [DataviewFormItem(Order = 9)]
        [CascadeSave]
        [CascadeDelete]
        public List<MsRouteEntity> Routes { get; set; }
    }
    #endregion
    /// <summary>
    /// 该实体为运行时帮助生成API控制器 数据视图 页面和sql
    /// 主要为了相应 页面编辑并提交请求时的数据绑定
    /// </summary>
    [DataviewTree(Title = "菜单管理", CreateApiController = false)]
    public class MsMenuTreeDv : MsMenuDv, IDataviewTree<MsMenuTreeDv>
    {
        /// <summary>
        /// IsIgnore keeps SqlSugar from mapping a column. Each tree node still carries both child
        /// lists inherited from MsMenuDv.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<MsMenuTreeDv> Children { get; set; }

        public string GetIcon() => IconName;

        public long GetValue() => Id;

        public string GetLabel() => Title;

        public List<MsMenuTreeDv> GetChildren() => Children;
    }
}
