using BelraNo.Supports;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;

namespace BelraNo.Blazor.Components;

/// <summary>
/// A button that opens a hidden file input and hands the chosen file to Uploaded.
/// </summary>
public class MkbUploadButton : MButton
{
    [Parameter]
    public Func<InputFileChangeEventArgs, Task<StorageResult>> Uploaded { get; set; }

    [Inject]
    protected IPopupService PopupService { get; set; }

    /// <summary>
    /// Keys the file input: a fresh one after each pick, so picking the same file again uploads it.
    /// </summary>
    private int Picks { get; set; }

    protected override string RootTag => "label";

    protected override void OnParametersSet()
    {
        ChildContent ??= content => content.AddContent(0, "上传");
        base.OnParametersSet();
    }

    protected override void BuildExtraContent(RenderTreeBuilder builder)
    {
        builder.OpenComponent<InputFile>(100);
        builder.SetKey(Picks);
        builder.AddAttribute(101, "hidden", true);
        builder.AddAttribute(102, "OnChange", EventCallback.Factory.Create<InputFileChangeEventArgs>(this, async args =>
        {
            await (Uploaded?.Invoke(args) ?? Task.CompletedTask);
            Picks++;
        }));
        builder.CloseComponent();
    }
}
