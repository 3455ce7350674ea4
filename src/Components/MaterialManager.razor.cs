/*
 * Renders a material management screen built by hand in BuildRenderTree: a toolbar whose extension
 * row holds an upload button and type tabs, and below it a group tree beside a table that shows
 * materials as an image grid. Two properties carry the shared state: MaterialTypeValue, written by
 * the tabs, and MaterialGroupIds, written by the tree. Each change re-renders the component, which
 * passes the current type and the first selected group to the upload button.
 */
#pragma warning disable CS0436 // 类型与继承的成员冲突
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using BelraNo.Blazor.Components;
using BelraNo.Blazor.MsAppClient.Data.Dataviews;
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using BelraNo.Extensions;
using BelraNo.Supports;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Components;
public class MaterialManager : ComponentBase
{
    [Inject] IStorageProvider StorageProvider { get; set; } = null!;
    [Inject] ISqlSugarClient DbClient { get; set; } = null!;

    protected override Task OnInitializedAsync()
    {
        return base.OnInitializedAsync();
    }

    /// <summary>
    /// Starts at IMAGE, so the first tab is selected. Tab values are the enum's ints
    /// (1, 2, 4), not tab indexes.
    /// </summary>
    StringNumber MaterialTypeValue { get; set; } = (int)MaterialTypeEnum.IMAGE;
    /// <summary>
    /// One tab entry per item that GetEnumItemList returns, keeping its Label and turning its value
    /// into an int-backed StringNumber, the same form that MaterialTypeValue and the MTab values
    /// use.
    /// </summary>
    List<DataItem<StringNumber>> MaterialTypes { get; set; } = EnumExtensions.GetEnumItemList<MaterialTypeEnum>(typeof(MaterialTypeEnum))
        .Select(item => new DataItem<StringNumber>(item.Label, (StringNumber)(int)item.Value)).ToList();
    /// <summary>
    /// Null until the tree first raises ActiveChanged; it is passed to the tree unchanged.
    /// </summary>
    List<long> MaterialGroupIds { get; set; } = null!;
    /// <summary>
    /// Recomputed on every read from the selected tab value, so a tab value of 4 gives DOC, which
    /// the upload button then receives as its Type.
    /// </summary>
    MaterialTypeEnum MaterialType => (MaterialTypeEnum)(int)MaterialTypeValue;

    List<MaterialEntity> MaterialList { get; set; } = null!;

    /// <summary>
    /// Runs on every render and reads MaterialTypeValue and MaterialGroupIds afresh, so the tabs,
    /// tree and upload button get whatever the callbacks last assigned. Sequence numbers mark
    /// source positions for Blazor's diffing, so new content needs new literal numbers, not
    /// computed ones.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenComponent<MToolbar>(0);
        builder.AddComponentParameter(1, "Color", "primary");
        builder.AddComponentParameter(2, "Dark", true);
        builder.AddComponentParameter(3, "Flat", true);
        builder.AddAttribute(4, "ChildContent", (RenderFragment)(toolbar =>
        {
            toolbar.OpenComponent<MAppBarNavIcon>(5);
            toolbar.AddAttribute(6, "ChildContent", (RenderFragment)(navIcon =>
            {
                navIcon.OpenComponent<MIcon>(7);
                navIcon.AddAttribute(8, "ChildContent", (RenderFragment)(icon => icon.AddContent(9, "mdi-folder-multiple-image")));
                navIcon.CloseComponent();
            }));
            toolbar.CloseComponent();
            toolbar.AddMarkupContent(10, "\n           ");
            toolbar.OpenComponent<MToolbarTitle>(11);
            toolbar.AddAttribute(12, "ChildContent", (RenderFragment)(title => title.AddMarkupContent(13, "素材管理")));
            toolbar.CloseComponent();
            toolbar.AddMarkupContent(14, "\n           ");
            toolbar.OpenComponent<MSpacer>(15);
            toolbar.CloseComponent();
        }));
        builder.AddAttribute(16, "ExtensionContent", (RenderFragment)(extension =>
        {
            extension.OpenComponent<FabTransition>(17);
            extension.AddAttribute(18, "ChildContent", (RenderFragment)(transition =>
            {
                transition.OpenComponent<MaterialMkbUploadButton>(19);
                transition.AddComponentParameter(20, "Type", MaterialType);
                // Only the first selected group is used; a null or empty list gives null.
                transition.AddComponentParameter(21, "GroupId", MaterialGroupIds?.Cast<long?>().FirstOrDefault());
                transition.AddComponentParameter(22, "Dark", true);
                transition.AddComponentParameter(23, "Absolute", true);
                transition.AddComponentParameter(24, "Right", true);
                transition.AddComponentParameter(25, "Elevation", (StringNumber)10);
                // Together with Absolute and Right, this places the button 25px above the top of
                // its positioned container, at the right edge.
                transition.AddComponentParameter(26, "Style", "top:-25px");
                transition.CloseComponent();
            }));
            extension.CloseComponent();
            extension.AddMarkupContent(27, "\n           ");
            extension.OpenComponent<MTabs>(28);
            extension.AddComponentParameter(29, "SliderColor", "deep-purple lighten-5");
            extension.AddComponentParameter(30, "Value", MaterialTypeValue);
            // The callback's receiver is this component, so after the new value is assigned the
            // component re-renders and the upload button gets the new type.
            extension.AddComponentParameter(31, "ValueChanged", EventCallback.Factory.Create<StringNumber>(this, value => MaterialTypeValue = value));
            extension.AddAttribute(32, "ChildContent", (RenderFragment)(tabs =>
            {
                // Every tab reuses the same sequence numbers, as Blazor expects inside loops; with
                // no SetKey, tabs are matched by position when diffed.
                foreach (var item in MaterialTypes)
                {
                    tabs.OpenComponent<MTab>(33);
                    // Uses the enum's int, not the loop index, so clicking the DOC tab sets
                    // MaterialTypeValue to 4, not 2.
                    tabs.AddComponentParameter(34, "Value", (StringNumber)(int)item.Value);
                    tabs.AddAttribute(35, "ChildContent", (RenderFragment)(tab => tab.AddContent(36, item.Label)));
                    tabs.CloseComponent();
                }
            }));
            extension.CloseComponent();
        }));
        builder.CloseComponent();
        builder.AddMarkupContent(37, " \n");
        builder.OpenComponent<MCardText>(38);
        builder.AddComponentParameter(39, "Class", "overflow-y-auto px-0 pt-0 d-flex");
        // Takes the height left after subtracting 115px; with overflow-y-auto the tree and table
        // scroll inside the card text.
        builder.AddComponentParameter(40, "Style", "height: calc(100% - 115px);");
        builder.AddAttribute(41, "ChildContent", (RenderFragment)(cardText =>
        {
            cardText.OpenComponent<MkbDataviewTree<MaterialGroupTreeDv>>(42);
            cardText.AddComponentParameter(43, "OpenOnClick", false);
            cardText.AddComponentParameter(44, "Style", "border-right: thin solid rgba(0, 0, 0, .12);width: 300px");
            // Active and ActiveChanged form a two-way binding: the tree reads the current
            // selection, and the callback writes the new list back and re-renders this component.
            cardText.AddComponentParameter(45, "Active", MaterialGroupIds);
            cardText.AddComponentParameter(46, "ActiveChanged", EventCallback.Factory.Create<List<long>>(this, value => MaterialGroupIds = value));
            cardText.CloseComponent();
            cardText.AddMarkupContent(47, "\n    ");
            // The table supplies the items; this component only defines how the header and body
            // look.
            cardText.OpenComponent<MkbDataviewTable<MkMaterialDv>>(48);
            cardText.AddComponentParameter(49, "Class", "flex-width-full");
            cardText.AddComponentParameter(50, "PageMode", true);
            cardText.AddAttribute(51, "HeaderContent", (RenderFragment)(header => { }));
            // A templated fragment: the table calls it with its current context, and the body lays
            // out context.Items as one row of image cells.
            cardText.AddAttribute(52, "BodyContent", (RenderFragment<MkbDataviewTableContentContext<MkMaterialDv>>)(context => body =>
            {
                body.OpenComponent<MRow>(53);
                body.AddComponentParameter(54, "Class", "ma-1");
                body.AddAttribute(55, "ChildContent", (RenderFragment)(row =>
                {
                    foreach (var material in context.Items)
                    {
                        // On a 12-column grid these spans give 6 images per row on the smallest
                        // screens and at xl, 1 at sm, 2 at md and 3 at lg; for example, Md 6 gives
                        // 12 / 6 = 2.
                        row.OpenComponent<MCol>(56);
                        row.AddComponentParameter(57, "Cols", (StringNumber)2);
                        row.AddComponentParameter(58, "Sm", (StringNumber)12);
                        row.AddComponentParameter(59, "Md", (StringNumber)6);
                        row.AddComponentParameter(60, "Lg", (StringNumber)4);
                        row.AddComponentParameter(61, "Xl", (StringNumber)2);
                        row.AddAttribute(62, "ChildContent", (RenderFragment)(col =>
                        {
                            // Square thumbnail loaded from the material's Path, with a centred
                            // spinning progress circle as the placeholder while the image loads.
                            col.OpenComponent<MImage>(63);
                            col.AddComponentParameter(64, "Src", material.Path);
                            col.AddComponentParameter(65, "AspectRatio", (StringNumber)1);
                            col.AddComponentParameter(66, "Class", "grey lighten-2");
                            col.AddAttribute(67, "PlaceholderContent", (RenderFragment)(placeholder =>
                            {
                                placeholder.OpenComponent<MRow>(68);
                                placeholder.AddComponentParameter(69, "Class", "fill-height ma-0");
                                placeholder.AddComponentParameter(70, "Align", (StringEnum<AlignTypes>)AlignTypes.Center);
                                placeholder.AddComponentParameter(71, "Justify", (StringEnum<JustifyTypes>)JustifyTypes.Center);
                                placeholder.AddAttribute(72, "ChildContent", (RenderFragment)(progressRow =>
                                {
                                    progressRow.OpenComponent<MProgressCircular>(73);
                                    progressRow.AddComponentParameter(74, "Indeterminate", true);
                                    progressRow.CloseComponent();
                                }));
                                placeholder.CloseComponent();
                            }));
                            col.CloseComponent();
                        }));
                        row.CloseComponent();
                    }
                }));
                body.CloseComponent();
            }));
            cardText.CloseComponent();
        }));
        builder.CloseComponent();
    }
}
