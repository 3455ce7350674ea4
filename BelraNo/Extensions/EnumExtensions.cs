using System.ComponentModel.DataAnnotations;
using System.Reflection;
using BlazorComponent;

namespace BelraNo.Extensions;

public static class EnumExtensions
{
    /// <summary>
    /// The enum's values, each labelled by its [Display] name.
    /// </summary>
    public static List<DataItem<T>> GetEnumItemList<T>(Type enumType) => Enum.GetValues(enumType).Cast<T>()
        .Select(value => new DataItem<T>(enumType.GetField(value.ToString()).GetCustomAttribute<DisplayAttribute>()?.Name ?? value.ToString(), value))
        .ToList();
}
