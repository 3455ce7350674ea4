/*
 * Saves an upload through the storage provider and then records it as a material row. The folder
 * is "materials/" plus the material type's name in lower case, so a type named Image goes under
 * "materials/image". The row stores fileName and fileSize exactly as the caller passes them, and
 * Path comes from the storage result. That is why the insert has to follow the save.
 */
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Services;

/// <summary>
/// 素材服务: stores an upload and keeps its row.
/// </summary>
public class MaterialService : IMaterialService
{
    private readonly ISqlSugarClient DbContext;

    private readonly IStorageProvider StorageProvider;

    public MaterialService(ISqlSugarClient db, IStorageProvider storageProvider)
    {
        DbContext = db;
        StorageProvider = storageProvider;
    }

    public async Task<StorageResult> Upload(long groupId, MaterialTypeEnum type, Stream stream, string fileName, long fileSize, bool isSaveRawFileName = false)
    {
        var result = await StorageProvider.SaveAsync(stream, $"materials/{type.ToString().ToLowerInvariant()}", fileName, isSaveRawFileName);
        DbContext.Insertable(new MaterialEntity { GroupId = groupId, Type = type, Name = fileName, Path = result.Path, Size = fileSize }).ExecuteCommand();
        return result;
    }
}
