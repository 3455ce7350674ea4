/*
 * Blazor upload button that, when no Uploaded handler was passed in, installs one that buffers the
 * chosen file in memory and sends it to the material service under the current group and material
 * type. The handler shows a progress indicator while uploading and a snackbar afterwards, or an
 * error snackbar when no group is set.
 */
using BlazorComponent;
using BelraNo.Blazor.Components;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using BelraNo.Blazor.MsAppClient.Services;
using BelraNo.Supports;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Masa.Blazor;

namespace BelraNo.Blazor.MsAppClient.Components;

public class MaterialMkbUploadButton : MkbUploadButton
{
    [Parameter]
    public long? GroupId { get; set; }

    [Parameter]
    public required MaterialTypeEnum Type { get; set; }

    [Inject]
    protected IMaterialService MaterialService { get; set; }

    protected override void OnInitialized()
    {
        // A handler given as a parameter takes precedence, and this default is set before
        // base.OnInitialized so the base class sees it.
        if (Uploaded == null)
        {
            Uploaded = async (InputFileChangeEventArgs args) =>
            {
                var file = args.File;
                // Stays null when the file is empty, the service is missing or no group is
                // selected, so the handler returns null in those cases.
                StorageResult result = null!;

                if (file.Size > 0 && MaterialService != null)
                {
                    if (GroupId != null)
                    {
                        PopupService.ShowProgressCircular();

                        try
                        {
                            //用完需要自动释放
                            using (MemoryStream fileMemoryStream = new MemoryStream())
                            using (var fileReadStream = file.OpenReadStream(file.Size))
                            {
                                await fileReadStream.CopyToAsync(fileMemoryStream);
                                // Rewinds the buffer after copying; without this Upload would
                                // start reading at the end and find no data.
                                fileMemoryStream.Position = 0;

                                result = await MaterialService.Upload(GroupId.Value, Type, fileMemoryStream, file.Name, file.Size);

                                await PopupService.EnqueueSnackbarAsync("上传成功!", AlertTypes.None);
                            }
                        }
                        finally
                        {
                            // Runs even if the upload throws, so the progress indicator does not
                            // stay on screen.
                            PopupService.HideProgressCircular();
                        }
                    }
                    else
                    {
                        await PopupService.EnqueueSnackbarAsync("请选择素材组!", AlertTypes.Error);
                    }
                }

                return result;
            };
        }

        base.OnInitialized();
    }
}
