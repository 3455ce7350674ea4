/*
 * Uploads a file stream as a material of a given type into a group, returning a storage result.
 */
namespace BelraNo.Blazor.MsAppClient.Services;

public interface IMaterialService
{
    /// <summary>
    /// 上传素材
    /// </summary>
    Task<StorageResult> Upload(long groupId, MaterialTypeEnum type, Stream stream, string fileName, long fileSize, bool isSaveRawFileName = false);
}
