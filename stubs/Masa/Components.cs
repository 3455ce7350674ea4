// Stand-in for Masa.Blazor (not served by any registry here): the stateless layout and display components.
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor;

public class FabTransition : MasaContentBase
{
    /// <summary>
    /// Content is passed through with no animation in this stub, unlike Masa, which plays a
    /// transition when the content appears or leaves.
    /// </summary>
    protected override void BuildRenderTree(RenderTreeBuilder b) => b.AddContent(0, ChildContent);
}

public class MAppBarNavIcon : MasaContentBase
{
    protected override string RootTag => "button";
    protected override void AddRootAttributes(RenderTreeBuilder b) => b.AddAttribute(20, "type", "button");
    protected override void BuildContent(RenderTreeBuilder b) => b.AddContent(21, ChildContent ?? (x => x.AddContent(0, "☰")));
}

/// <summary>An &lt;a&gt; when Href is set, else a &lt;button&gt;. Subclasses may change RootTag, add root attributes
/// (AddRootAttributes), add markup after the content (BuildExtraContent) and replace the click (HandleClick).</summary>
public class MButton : MasaContentBase
{
    [Parameter] public bool Block { get; set; }
    [Parameter] public bool Dark { get; set; }
    [Parameter] public bool Link { get; set; }
    [Parameter] public bool Loading { get; set; }
    [Parameter] public bool Plain { get; set; }
    [Parameter] public bool Right { get; set; }
    /// <summary>
    /// Ripple is never read in this stub, so a click shows no ripple effect, unlike Masa, where the
    /// ripple is on by default.
    /// </summary>
    [Parameter] public bool Ripple { get; set; } = true;
    [Parameter] public bool Text { get; set; }
    [Parameter] public string Color { get; set; }
    [Parameter] public string Href { get; set; }
    [Parameter] public string Target { get; set; }
    [Parameter] public EventCallback<MouseEventArgs> OnClick { get; set; }

    protected override string RootTag => Href != null ? "a" : "button";
    protected override string RootClass => Cls(Text || Plain ? TextColor(Color) : Color,
        If(Text || Plain, "m-button--text"), If(Block, "m-button--block"), If(Dark, "theme--dark"), If(Right, "m-button--right"), If(Loading, "m-button--loading"));
    protected override Func<MouseEventArgs, Task> RootClick => Loading ? null : HandleClick;
    protected virtual Task HandleClick(MouseEventArgs e) => OnClick.InvokeAsync(e);

    protected override void AddRootAttributes(RenderTreeBuilder b)
    {
        if (RootTag == "a") { b.AddAttribute(20, "href", Href); b.AddAttribute(21, "target", Target); }
        else if (RootTag == "button") { b.AddAttribute(22, "type", "button"); b.AddAttribute(23, "disabled", Loading); }
    }

    protected override void BuildContent(RenderTreeBuilder b)
    {
        // While Loading, this stub replaces the content with an ellipsis, whereas Masa keeps the
        // button's size and shows a circular progress spinner in it.
        if (Loading) b.AddContent(24, "…"); else b.AddContent(25, ChildContent);
        BuildExtraContent(b);
    }

    /// <summary>Rendered inside the root element after the content; use sequence numbers from 100 up.</summary>
    protected virtual void BuildExtraContent(RenderTreeBuilder b) { }
}

public class MCard : MasaContentBase
{
    [Parameter] public StringNumber Elevation { get; set; }
    [Parameter] public bool Flat { get; set; }
    [Parameter] public StringNumber Height { get; set; }
    [Parameter] public StringNumber MaxWidth { get; set; }
    [Parameter] public StringNumber MinHeight { get; set; }
    [Parameter] public StringNumber Width { get; set; }
    protected override string RootClass => Flat ? "m-card--flat" : Pre("elevation-", Elevation);
    protected override string RootStyle => Css("height", Height) + Css("max-width", MaxWidth) + Css("min-height", MinHeight) + Css("width", Width);
}

public class MCardText : MasaContentBase { }
public class MCardTitle : MasaContentBase { }

public class MCol : MasaContentBase
{
    [Parameter] public StringNumber Cols { get; set; }
    [Parameter] public StringNumber Sm { get; set; }
    [Parameter] public StringNumber Md { get; set; }
    [Parameter] public StringNumber Lg { get; set; }
    [Parameter] public StringNumber Xl { get; set; }
    protected override string RootClass => Cls("col", Pre("col-", Cols), Pre("col-sm-", Sm), Pre("col-md-", Md), Pre("col-lg-", Lg), Pre("col-xl-", Xl));
}

public class MRow : MasaContentBase
{
    [Parameter] public StringEnum<AlignTypes> Align { get; set; }
    [Parameter] public StringEnum<JustifyTypes> Justify { get; set; }
    protected override string RootClass => Cls("row", Pre("align-", Align == null ? null : Kebab(Align.Value.ToString())),
        Pre("justify-", Justify == null ? null : Kebab(Justify.Value.ToString())));
}

public class MDivider : MasaContentBase
{
    protected override string RootTag => "hr";
    protected override void BuildContent(RenderTreeBuilder b) { }
}

/// <summary>The ChildContent is the icon name (e.g. mdi-phone); it is shown as text inside the &lt;i&gt;.</summary>
public class MIcon : MasaContentBase
{
    [Parameter] public bool Dense { get; set; }
    [Parameter] public bool Right { get; set; }
    protected override string RootTag => "i";
    /// <summary>
    /// The icon name stays as text and only the plain mdi class is set, so no glyph is drawn here,
    /// unlike Masa, which turns the name into a class such as mdi-phone so the icon font shows the
    /// glyph.
    /// </summary>
    protected override string RootClass => Cls("mdi", If(Dense, "m-icon--dense"), If(Right, "m-icon--right"));
}

public class MImage : MasaContentBase
{
    [Parameter] public StringNumber AspectRatio { get; set; }
    [Parameter] public RenderFragment PlaceholderContent { get; set; }
    [Parameter] public string Src { get; set; }
    protected override string RootStyle => Pre("aspect-ratio:", AspectRatio);

    protected override void BuildContent(RenderTreeBuilder b)
    {
        if (string.IsNullOrEmpty(Src)) b.AddContent(20, PlaceholderContent);
        else
        {
            b.OpenElement(21, "img");
            b.AddAttribute(22, "src", Src);
            b.AddAttribute(23, "style", "width:100%;height:100%;object-fit:cover;display:block");
            b.CloseElement();
        }
        b.AddContent(24, ChildContent);
    }
}

public class MList : MasaContentBase
{
    [Parameter] public bool Dark { get; set; }
    [Parameter] public bool Dense { get; set; }
    [Parameter] public bool Nav { get; set; }
    [Parameter] public bool Routable { get; set; }
    [Parameter] public StringNumber Width { get; set; }
    protected override string RootClass => Cls(If(Dark, "theme--dark"), If(Dense, "m-list--dense"), If(Nav, "m-list--nav"));
    protected override string RootStyle => Css("width", Width);
    protected override void BuildContent(RenderTreeBuilder b) => Cascade(b, this, ChildContent);
}

public class MListItemAction : MasaContentBase { }
public class MListItemContent : MasaContentBase { }
public class MListItemIcon : MasaContentBase { }
public class MListItemSubtitle : MasaContentBase { }
public class MListItemTitle : MasaContentBase { }

public class MListItemAvatar : MasaContentBase
{
    [Parameter] public StringNumber Size { get; set; }
    protected override string RootStyle => Css("width", Size) + Css("height", Size) + Css("min-width", Size);
}

public class MProgressCircular : MasaContentBase
{
    [Parameter] public bool Indeterminate { get; set; }
    protected override string RootClass => If(Indeterminate, "m-progress-circular--indeterminate");
    /// <summary>
    /// Only an element with role progressbar and the ChildContent is rendered in this stub, while
    /// Masa draws the circle itself as SVG.
    /// </summary>
    protected override void AddRootAttributes(RenderTreeBuilder b) => b.AddAttribute(20, "role", "progressbar");
}

public class MProgressLinear : MasaContentBase
{
    [Parameter] public string Color { get; set; }
    [Parameter] public StringNumber Height { get; set; }
    [Parameter] public bool Indeterminate { get; set; }
    [Parameter] public bool Rounded { get; set; }
    protected override string RootClass => If(Rounded, "m-progress-linear--rounded");
    protected override string RootStyle => Css("height", Height ?? 4);
    protected override void AddRootAttributes(RenderTreeBuilder b) => b.AddAttribute(20, "role", "progressbar");

    protected override void BuildContent(RenderTreeBuilder b)
    {
        b.OpenElement(21, "div");
        b.AddAttribute(22, "class", Cls("m-progress-linear__bar", Color, If(Indeterminate, "m-progress-linear__bar--indeterminate")));
        b.CloseElement();
        b.AddContent(23, ChildContent);
    }
}

public class MResponsive : MasaContentBase
{
    [Parameter] public StringNumber MaxHeight { get; set; }
    protected override string RootStyle => Css("max-height", MaxHeight);
}

public class MSheet : MasaContentBase { }
public class MSpacer : MasaContentBase { protected override string RootClass => "spacer"; }
public class MSubheader : MasaContentBase { }
public class MMain : MasaContentBase { protected override string RootTag => "main"; }

public class MContainer : MasaContentBase
{
    [Parameter] public bool Fluid { get; set; }
    protected override string RootClass => Cls("container", If(Fluid, "container--fluid"));
}

public class MToolbar : MasaContentBase
{
    [Parameter] public string Color { get; set; }
    [Parameter] public bool Dark { get; set; }
    [Parameter] public bool Flat { get; set; }
    [Parameter] public RenderFragment ExtensionContent { get; set; }
    protected override string RootTag => "header";
    protected override string RootClass => Cls(Color, If(Dark, "theme--dark"), If(Flat, "m-toolbar--flat"));

    protected override void BuildContent(RenderTreeBuilder b)
    {
        b.OpenElement(20, "div");
        b.AddAttribute(21, "class", "m-toolbar__content");
        b.AddContent(22, ChildContent);
        b.CloseElement();
        if (ExtensionContent == null) return;
        b.OpenElement(23, "div");
        b.AddAttribute(24, "class", "m-toolbar__extension");
        b.AddContent(25, ExtensionContent);
        b.CloseElement();
    }
}

public class MToolbarTitle : MasaContentBase { }

public class MAppBar : MasaContentBase
{
    [Parameter] public bool App { get; set; }
    [Parameter] public bool Short { get; set; }
    [Parameter] public bool Flat { get; set; }
    [Parameter] public bool Dark { get; set; }
    [Parameter] public string Color { get; set; }
    protected override string RootTag => "header";
    protected override string RootClass => Cls(Color, If(App, "m-app-bar--app"), If(Short, "m-app-bar--short"), If(Dark, "theme--dark"));
}

/// <summary>A div with a Width px border on the Border side (default left) while Value is true.</summary>
public class MBorder : MasaContentBase
{
    [Parameter] public bool Value { get; set; }
    [Parameter] public StringNumber Width { get; set; } = 2;
    [Parameter] public Borders Border { get; set; } = Borders.Left;
    protected override string RootClass => If(Value, "m-border--active");
    protected override string RootStyle => Value ? $"border-{Border.ToString().ToLowerInvariant()}:{Px(Width ?? 2)} solid var(--m-primary,#1976d2)" : null;
}
