using BelraNo.Database;
using BelraNo.Dataview;
using BelraNo.Supports;
using System;
using System.ComponentModel.DataAnnotations;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BelraNo.Blazor.MsAppClient.Data.Dataviews
{
    #region 模型
    /// <summary>
    /// 该实体为运行时帮助生成API控制器 数据视图 页面和sql
    /// </summary>
    [Dataview(Title = "系统配置管理")]
    [QueryIgnores("Value")]
    [DataviewColumn(Name = nameof(Key), Title = "配置KEY")]
    [DataviewFormItem(Name = nameof(Key))]
    [DataviewColumn(Name = nameof(Type), Title = "配置类型")]
    [DataviewFormItem(Name = nameof(Type))]
    [DataviewFormItem(Name = nameof(Value), Title = "配置值")]
    [DataviewColumn(Name = nameof(Memo), Title = "备注")]
    [DataviewFormItem(Name = nameof(Memo))]
    public class MkSysConfigDv : SystemConfigEntity
    {
    }
    #endregion
}
