// Stand-in for Masa.Blazor (not served by any registry here): components with state, selection, forms and popups.
using System.Globalization;
using System.Linq.Expressions;
using System.Text.RegularExpressions;
using BlazorComponent;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace Masa.Blazor
{
    public class MTabs : MasaContentBase
    {
        [Parameter] public StringNumber Value { get; set; }
        [Parameter] public EventCallback<StringNumber> ValueChanged { get; set; }

        internal async Task Select(StringNumber value) { Value = value; await ValueChanged.InvokeAsync(value); StateHasChanged(); }
        protected override void AddRootAttributes(RenderTreeBuilder b) => b.AddAttribute(20, "role", "tablist");
        protected override void BuildContent(RenderTreeBuilder b) => Cascade(b, this, ChildContent);
    }

    public class MTab : MasaContentBase
    {
        [Parameter] public StringNumber Value { get; set; }
        [CascadingParameter] public MTabs Tabs { get; set; }
        protected override string RootTag => "button";
        protected override string RootClass => If(Tabs != null && Value != null && Tabs.Value == Value, "m-tab--active");
        protected override Func<MouseEventArgs, Task> RootClick => Tabs == null ? null : _ => Tabs.Select(Value);
        protected override void AddRootAttributes(RenderTreeBuilder b) { b.AddAttribute(20, "type", "button"); b.AddAttribute(21, "role", "tab"); }
    }

    public class MListItemGroup : MasaContentBase
    {
        [Parameter] public StringNumber Value { get; set; }
        [Parameter] public EventCallback<StringNumber> ValueChanged { get; set; }
        [Parameter] public string Color { get; set; }

        internal async Task Select(StringNumber value) { Value = value; await ValueChanged.InvokeAsync(value); StateHasChanged(); }
        protected override void BuildContent(RenderTreeBuilder b) => Cascade(b, this, ChildContent);
    }

    /// <summary>An &lt;a href&gt; when Href is set, else a div; inside an MListItemGroup a click selects its Value, and so does
    /// the current address in a Routable list when it matches MatchPattern (a regular expression), else Href.</summary>
    public class MListItem : MasaContentBase
    {
        [Parameter] public bool Dense { get; set; }
        [Parameter] public bool Link { get; set; }
        [Parameter] public bool Ripple { get; set; }
        [Parameter] public string Href { get; set; }
        [Parameter] public string MatchPattern { get; set; }
        [Parameter] public StringNumber Value { get; set; }
        [CascadingParameter] public MListItemGroup Group { get; set; }
        [CascadingParameter] public MList List { get; set; }
        [Inject] private NavigationManager Navigation { get; set; }

        private bool Routed => List?.Routable == true && Navigation.ToBaseRelativePath(Navigation.Uri).Split('?', '#')[0] is var path
            && (string.IsNullOrEmpty(MatchPattern) ? Href == path : Regex.IsMatch(path, MatchPattern, RegexOptions.IgnoreCase));
        private bool Active => Routed || Group != null && Value != null && Group.Value == Value;

        protected override async Task OnParametersSetAsync()
        {
            if (Group != null && Value != null && Group.Value != Value && Routed) await Group.Select(Value);
        }

        protected override string RootTag => Href != null ? "a" : "div";
        protected override string RootClass => Cls(If(Active, "m-list-item--active"), If(Active, TextColor(Group?.Color)),
            If(Dense, "m-list-item--dense"), If(Link || Href != null || Group != null, "m-list-item--link"));
        protected override Func<MouseEventArgs, Task> RootClick => Group == null ? null : _ => Group.Select(Value);
        protected override void AddRootAttributes(RenderTreeBuilder b) { if (Href != null) b.AddAttribute(20, "href", Href); }
    }

    /// <summary>Clicking the activator row toggles the items; starts open.</summary>
    public class MListGroup : MasaContentBase
    {
        [Parameter] public string Color { get; set; }
        [Parameter] public bool NoAction { get; set; }
        [Parameter] public bool SubGroup { get; set; }
        [Parameter] public RenderFragment ActivatorContent { get; set; }
        /// <summary>
        /// The group starts open in this stub, while Masa's list group starts closed unless its
        /// value or the current route opens it.
        /// </summary>
        private bool _open = true;
        protected override string RootClass => Cls(If(_open, "m-list-group--active"), If(SubGroup, "m-list-group--sub-group"), If(NoAction, "m-list-group--no-action"));

        protected override void BuildContent(RenderTreeBuilder b)
        {
            b.OpenElement(20, "div");
            b.AddAttribute(21, "class", Cls("m-list-item m-list-item--link m-list-group__header", If(_open, TextColor(Color))));
            b.AddAttribute(22, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => _open = !_open));
            b.AddContent(23, ActivatorContent);
            b.OpenElement(24, "span");
            b.AddAttribute(25, "class", "m-list-group__icon");
            b.AddContent(26, _open ? "▾" : "▸");
            b.CloseElement();
            b.CloseElement();
            if (!_open) return;
            b.OpenElement(27, "div");
            b.AddAttribute(28, "class", "m-list-group__items");
            b.AddContent(29, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>Renders ActivatorContent with props whose "onclick" toggles; ChildContent only while open (a click in it closes).</summary>
    public class MMenu : MasaContentBase
    {
        [Parameter] public RenderFragment<ActivatorProps> ActivatorContent { get; set; }
        [Parameter] public StringNumber MaxWidth { get; set; }
        [Parameter] public bool Right { get; set; }
        private bool _open;
        private ActivatorProps _props;
        private void Toggle() => _open = !_open;

        protected override void BuildContent(RenderTreeBuilder b)
        {
            _props ??= new ActivatorProps(new() { ["onclick"] = EventCallback.Factory.Create<MouseEventArgs>(this, Toggle) });
            b.AddContent(20, ActivatorContent?.Invoke(_props));
            // The content is drawn inline after the activator and closes only through the
            // activator or a click inside it, whereas Masa's menu floats in an overlay and also
            // closes on a click outside it.
            if (!_open) return;
            b.OpenElement(21, "div");
            b.AddAttribute(22, "class", Cls("m-menu__content", If(Right, "m-menu__content--right")));
            if (MaxWidth != null) b.AddAttribute(23, "style", Css("max-width", MaxWidth));
            b.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, Toggle));
            b.AddContent(25, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>A &lt;nav&gt; while Value is not false; a null Value counts as shown and is reported as true once.</summary>
    public class MNavigationDrawer : MasaContentBase
    {
        [Parameter] public bool App { get; set; }
        [Parameter] public bool Clipped { get; set; }
        [Parameter] public bool Absolute { get; set; }
        [Parameter] public bool Dark { get; set; }
        [Parameter] public bool MiniVariant { get; set; }
        [Parameter] public string Color { get; set; }
        [Parameter] public StringNumber Width { get; set; }
        [Parameter] public bool? Value { get; set; }
        [Parameter] public EventCallback<bool?> ValueChanged { get; set; }
        private bool _initialized;

        protected override async Task OnParametersSetAsync()
        {
            if (_initialized) return;
            _initialized = true;
            // A null Value is always reported as true here, whereas Masa opens the drawer by
            // default only when the screen is not mobile.
            if (Value == null) await ValueChanged.InvokeAsync(true);
        }

        protected override string RootTag => "nav";
        protected override string RootClass => Cls(Color, If(App, "m-navigation-drawer--app"), If(Clipped, "m-navigation-drawer--clipped"),
            If(Absolute, "m-navigation-drawer--absolute"), If(MiniVariant, "m-navigation-drawer--mini-variant"), If(Dark, "theme--dark"));
        protected override string RootStyle => Css("width", MiniVariant ? 56 : Width ?? 256);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            // A closed drawer renders nothing at all in this stub, unlike Masa, which keeps the
            // nav in the page and slides it out of view.
            if (Value != false) base.BuildRenderTree(b);
        }

        protected override void BuildContent(RenderTreeBuilder b)
        {
            b.OpenElement(20, "div");
            b.AddAttribute(21, "class", "m-navigation-drawer__content");
            b.AddContent(22, ChildContent);
            b.CloseElement();
        }
    }

    /// <summary>The part at the foot of a navigation drawer, written as its child.</summary>
    public class AppendContent : MasaContentBase
    {
        protected override string RootClass => "m-navigation-drawer__append";
    }

    /// <summary>Label + input; html attributes (autocomplete, ...) go onto the input. Shows the EditContext's messages, else Hint.</summary>
    public class MTextField<TValue> : MasaComponentBase, IDisposable
    {
        [Parameter] public string Label { get; set; }
        [Parameter] public string Hint { get; set; }
        [Parameter] public string AppendIcon { get; set; }
        [Parameter] public EventCallback<MouseEventArgs> OnAppendClick { get; set; }
        [Parameter] public bool Outlined { get; set; }
        [Parameter] public string Type { get; set; } = "text";
        [Parameter] public TValue Value { get; set; }
        [Parameter] public EventCallback<TValue> ValueChanged { get; set; }
        [Parameter] public Expression<Func<TValue>> ValueExpression { get; set; }
        [CascadingParameter] public EditContext EditContext { get; set; }
        private EditContext _subscribed;

        protected override void OnParametersSet()
        {
            if (_subscribed == EditContext) return;
            Dispose();
            _subscribed = EditContext;
            if (_subscribed != null) _subscribed.OnValidationStateChanged += Refresh;
        }

        private void Refresh(object sender, ValidationStateChangedEventArgs e) => _ = InvokeAsync(StateHasChanged);
        public void Dispose() { if (_subscribed != null) _subscribed.OnValidationStateChanged -= Refresh; }

        private async Task OnChange(ChangeEventArgs e)
        {
            if (!BindConverter.TryConvertTo<TValue>(e.Value, CultureInfo.CurrentCulture, out var value)) return;
            Value = value;
            await ValueChanged.InvokeAsync(value);
            if (EditContext != null && ValueExpression != null) EditContext.NotifyFieldChanged(FieldIdentifier.Create(ValueExpression));
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var messages = EditContext != null && ValueExpression != null
                ? EditContext.GetValidationMessages(FieldIdentifier.Create(ValueExpression)).ToList() : new List<string>();
            OpenRoot(b, "div", Cls(If(Outlined, "m-text-field--outlined"), If(messages.Count > 0, "error--text")), splat: false);
            b.OpenElement(20, "label");
            b.AddAttribute(21, "class", "m-text-field__slot");
            if (Label != null) { b.OpenElement(22, "span"); b.AddAttribute(23, "class", "m-label"); b.AddContent(24, Label); b.CloseElement(); }
            b.OpenElement(25, "input");
            b.AddAttribute(26, "type", Type);
            b.AddAttribute(27, "value", BindConverter.FormatValue(Value, CultureInfo.CurrentCulture));
            b.AddAttribute(28, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            SplatAttributes(b);
            b.CloseElement();
            b.CloseElement();
            if (AppendIcon != null)
            {
                b.OpenElement(29, "i");
                b.AddAttribute(30, "class", $"m-icon mdi {AppendIcon} m-text-field__append");
                b.AddAttribute(31, "onclick", OnAppendClick);
                b.AddContent(32, AppendIcon);
                b.CloseElement();
            }
            foreach (var message in messages.Count > 0 ? messages : Hint != null ? new List<string> { Hint } : new List<string>())
            {
                b.OpenElement(33, "div");
                b.AddAttribute(34, "class", messages.Count > 0 ? "m-messages error--text" : "m-messages");
                b.AddContent(35, message);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }

    /// <summary>A &lt;form&gt; (never submits) that cascades an EditContext for Model; ChildContent gets a FormContext.</summary>
    public class MForm : MasaComponentBase, IDisposable
    {
        [Parameter] public object Model { get; set; }
        [Parameter] public bool EnableValidation { get; set; }
        [Parameter] public RenderFragment<FormContext> ChildContent { get; set; }
        [Inject] private IServiceProvider ServiceProvider { get; set; }
        private EditContext _editContext;
        private FormContext _formContext;
        private IDisposable _validation;

        protected override void OnParametersSet()
        {
            if (_editContext != null && (Model == null || ReferenceEquals(Model, _editContext.Model))) return;
            _validation?.Dispose();
            _editContext = new EditContext(Model ?? new object());
            _validation = EnableValidation ? _editContext.EnableDataAnnotationsValidation(ServiceProvider) : null;
            _formContext = new FormContext(_editContext, () => _ = InvokeAsync(StateHasChanged));
        }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            OpenRoot(b, "form");
            b.AddEventPreventDefaultAttribute(5, "onsubmit", true);
            Cascade(b, _editContext, ChildContent?.Invoke(_formContext), _editContext);
            b.CloseElement();
        }

        public void Dispose() => _validation?.Dispose();
    }

    /// <summary>Root of the page: content plus the popup service's snackbars and progress overlay. A nested MApp only renders its content.</summary>
    public class MApp : MasaContentBase, IDisposable
    {
        [Inject] private IPopupService Popup { get; set; }
        [CascadingParameter] private MApp Outer { get; set; }
        private PopupService Service => Outer == null ? Popup as PopupService : null;

        protected override void OnInitialized() { if (Service != null) Service.Changed += OnChanged; }
        private void OnChanged() => _ = InvokeAsync(StateHasChanged);
        public void Dispose() { if (Service != null) Service.Changed -= OnChanged; }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            if (Outer != null) b.AddContent(30, ChildContent);
            else base.BuildRenderTree(b);
        }

        protected override void BuildContent(RenderTreeBuilder b)
        {
            Cascade(b, this, ChildContent);
            var service = Service;
            if (service == null) return;
            var messages = service.Messages;
            if (messages.Count > 0)
            {
                b.OpenElement(20, "div");
                b.AddAttribute(21, "class", "m-snackbars");
                foreach (var m in messages)
                {
                    b.OpenElement(22, "div");
                    b.SetKey(m);
                    b.AddAttribute(23, "class", $"m-snackbar {m.Type.ToString().ToLowerInvariant()}");
                    b.AddAttribute(24, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, () => service.Close(m)));
                    b.AddContent(25, m.Text);
                    b.CloseElement();
                }
                b.CloseElement();
            }
            if (!service.ProgressVisible) return;
            b.OpenElement(26, "div");
            b.AddAttribute(27, "class", "m-overlay");
            b.OpenElement(28, "div");
            b.AddAttribute(29, "class", "m-progress-circular m-progress-circular--indeterminate");
            b.CloseElement();
            b.CloseElement();
        }
    }
}

namespace Masa.Blazor.Presets
{
    /// <summary>A text input plus a question text from OnRefresh (fetched after the first render; click it for a new one).
    /// ErrorMessage shows when a typed answer differs from VerifyCode.</summary>
    public class PImageCaptcha : MasaComponentBase
    {
        [Parameter] public string Label { get; set; }
        [Parameter] public string VerifyCode { get; set; }
        [Parameter] public Func<Task<string>> OnRefresh { get; set; }
        [Parameter] public int CaptchaWidth { get; set; }
        [Parameter] public string ErrorMessage { get; set; }
        [Parameter] public string Value { get; set; }
        [Parameter] public EventCallback<string> ValueChanged { get; set; }
        private string _text;

        public async Task RefreshCode()
        {
            if (OnRefresh != null) _text = await OnRefresh();
            await InvokeAsync(StateHasChanged);
        }

        protected override Task OnAfterRenderAsync(bool firstRender) => firstRender ? RefreshCode() : Task.CompletedTask;
        private async Task OnChange(ChangeEventArgs e) { Value = e.Value?.ToString(); await ValueChanged.InvokeAsync(Value); }

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            var wrong = !string.IsNullOrWhiteSpace(Value) && VerifyCode != null && Value.Trim() != VerifyCode && ErrorMessage != null;
            OpenRoot(b, "div", Cls("m-text-field", If(wrong, "error--text")), splat: false);
            b.OpenElement(20, "label");
            b.AddAttribute(21, "class", "m-text-field__slot");
            if (Label != null) { b.OpenElement(22, "span"); b.AddAttribute(23, "class", "m-label"); b.AddContent(24, Label); b.CloseElement(); }
            b.OpenElement(25, "input");
            b.AddAttribute(26, "type", "text");
            b.AddAttribute(27, "value", Value);
            b.AddAttribute(28, "onchange", EventCallback.Factory.Create<ChangeEventArgs>(this, OnChange));
            SplatAttributes(b);
            b.CloseElement();
            b.CloseElement();
            b.OpenElement(29, "span");
            b.AddAttribute(30, "class", "m-captcha");
            if (CaptchaWidth > 0) b.AddAttribute(31, "style", $"width:{CaptchaWidth}px");
            b.AddAttribute(32, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, RefreshCode));
            // The text from OnRefresh is shown as plain text in this stub, whereas Masa's preset
            // draws the code as an image.
            b.AddContent(33, _text);
            b.CloseElement();
            if (wrong)
            {
                b.OpenElement(34, "div");
                b.AddAttribute(35, "class", "m-messages error--text");
                b.AddContent(36, ErrorMessage);
                b.CloseElement();
            }
            b.CloseElement();
        }
    }
}
