/*
 * Exposes material groups as a tree data view, with ParentGroupId named as the parent link. The
 * IDataviewTree methods give a tree consumer each node's icon, numeric value (Id), label (Desc)
 * and child list.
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
    #region MaterialGroupTreeDv
    /// <summary>
    /// 该实体为运行时帮助生成API控制器 数据视图 页面和sql
    /// 主要为了相应 页面编辑并提交请求时的数据绑定
    /// </summary>
    [DataviewTree(Title = "素材组", ParentIdFieldName = "ParentGroupId")]
    public class MaterialGroupTreeDv : MaterialGroupEntity, IDataviewTree<MaterialGroupTreeDv>
    {
        /// <summary>
        /// IsIgnore keeps SqlSugar from mapping a column for this list, and it stays null until
        /// something fills it.
        /// </summary>
        [SugarColumn(IsIgnore = true)]
        public List<MaterialGroupTreeDv> Children { get; set; }

        public string GetIcon()
        {
            return "mdi-folder-multiple-image";
        }

        public long GetValue()
        {
            return Id;
        }

        public string GetLabel()
        {
            return Desc;
        }

        public List<MaterialGroupTreeDv> GetChildren()
        {
            return Children;
        }
    }
    #endregion
}
