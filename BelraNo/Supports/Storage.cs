using Microsoft.AspNetCore.Hosting;

namespace BelraNo.Supports;

/// <summary>
/// A stored file: the path that serves it back.
/// </summary>
public class StorageResult
{
    public string Path { get; set; }
}

public interface IStorageProvider
{
    /// <summary>
    /// Stores the stream under the folder; a generated name unless the raw file name is kept.
    /// </summary>
    Task<StorageResult> SaveAsync(Stream stream, string folder, string fileName, bool isSaveRawFileName = false);
}

/// <summary>
/// Keeps files under the host's web root, where static files serve them back.
/// </summary>
public class LocalStorageProvider(IWebHostEnvironment environment) : IStorageProvider
{
    public async Task<StorageResult> SaveAsync(Stream stream, string folder, string fileName, bool isSaveRawFileName = false)
    {
        var name = isSaveRawFileName ? Path.GetFileName(fileName) : Guid.NewGuid().ToString("N") + Path.GetExtension(fileName);
        var relative = $"uploads/{folder}/{name}".ToWebAccessPath().TrimStart('/');
        var fullPath = Path.Combine(environment.WebRootPath, relative);
        Directory.CreateDirectory(Path.GetDirectoryName(fullPath));
        await using (var file = File.Create(fullPath))
        {
            await stream.CopyToAsync(file);
        }
        return new StorageResult { Path = relative };
    }
}
