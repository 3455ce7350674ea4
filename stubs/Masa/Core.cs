// Stand-in for Masa.Blazor (not served by any registry here): shared value types, services and the component base.
using System.Globalization;
using System.Text.RegularExpressions;
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Forms;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;

namespace BlazorComponent
{
    public enum AlignTypes { Start, Center, End, Baseline, Stretch }
    public enum JustifyTypes { Start, Center, End, SpaceBetween, SpaceAround }
    public enum Borders { Left, Right, Top, Bottom }
    public enum AlertTypes { None, Success, Info, Warning, Error }

    /// <summary>A string, int or double; equal when the texts are equal, so (StringNumber)1 == (StringNumber)"1".</summary>
    public sealed class StringNumber : IEquatable<StringNumber>
    {
        private StringNumber(object value) => Value = value;
        public object Value { get; }
        public static implicit operator StringNumber(int v) => new(v);
        public static implicit operator StringNumber(double v) => new(v);
        public static implicit operator StringNumber(string v) => v is null ? null : new(v);
        public static explicit operator int(StringNumber v) => int.Parse(v.ToString(), CultureInfo.InvariantCulture);
        public override string ToString() => Value is IFormattable f ? f.ToString(null, CultureInfo.InvariantCulture) : (string)Value;
        public bool Equals(StringNumber other) => other is not null && ToString() == other.ToString();
        public override bool Equals(object obj) => Equals(obj as StringNumber);
        public override int GetHashCode() => ToString().GetHashCode();
        public static bool operator ==(StringNumber a, StringNumber b) => a is null ? b is null : a.Equals(b);
        public static bool operator !=(StringNumber a, StringNumber b) => !(a == b);
    }

    public sealed class StringEnum<T> where T : struct, Enum
    {
        public StringEnum(T value) => Value = value;
        public T Value { get; }
        public static implicit operator StringEnum<T>(T v) => new(v);
        public override string ToString() => Value.ToString().ToLowerInvariant();
    }

    public class DataItem<T>
    {
        public DataItem(string label, T value) { Label = label; Value = value; }
        public string Label { get; set; }
        public T Value { get; set; }
    }

    /// <summary>Handed to an ActivatorContent; splat <see cref="Attrs"/> (an "onclick" that toggles the owner) onto the activator.</summary>
    public class ActivatorProps
    {
        public ActivatorProps(Dictionary<string, object> attrs) => Attrs = attrs;
        public Dictionary<string, object> Attrs { get; }
    }

    public class FormContext
    {
        private readonly Action _afterValidate;
        public FormContext(EditContext editContext, Action afterValidate) { EditContext = editContext; _afterValidate = afterValidate; }
        public EditContext EditContext { get; }
        /// <summary>Validates the whole EditContext and re-renders the form so the messages show.</summary>
        public bool Validate() { var ok = EditContext.Validate(); _afterValidate?.Invoke(); return ok; }
    }
}

namespace BlazorComponent.I18n
{
    /// <summary>No texts are loaded: every key translates to itself.</summary>
    public class I18n { public string T(string key) => key; }
}

namespace Masa.Blazor
{
    public enum DataTableHeaderAlign { Start, Center, End }

    /// <summary>
    /// Mobile is never set in this stub and stays false, unlike Masa, which updates the breakpoint
    /// from the size of the browser window.
    /// </summary>
    public class Breakpoint { public bool Mobile { get; set; } }
    public class MasaBlazor { public Breakpoint Breakpoint { get; } = new(); }

    public interface IPopupService
    {
        void ShowProgressCircular();
        void HideProgressCircular();
        Task EnqueueSnackbarAsync(string content, AlertTypes type);
    }

    public sealed class SnackbarMessage(string text, AlertTypes type)
    {
        public string Text => text;
        public AlertTypes Type => type;
    }

    /// <summary>Keeps the snackbars and the progress flag; MApp draws them and listens to <see cref="Changed"/>.</summary>
    public class PopupService : IPopupService
    {
        private readonly List<SnackbarMessage> _messages = new();
        public event Action Changed;
        public bool ProgressVisible { get; private set; }
        public TimeSpan SnackbarTimeout { get; set; } = TimeSpan.FromSeconds(4);
        public IReadOnlyList<SnackbarMessage> Messages { get { lock (_messages) return _messages.ToArray(); } }
        public void ShowProgressCircular() { ProgressVisible = true; Changed?.Invoke(); }
        public void HideProgressCircular() { ProgressVisible = false; Changed?.Invoke(); }

        public Task EnqueueSnackbarAsync(string content, AlertTypes type)
        {
            var message = new SnackbarMessage(content, type);
            lock (_messages) _messages.Add(message);
            Changed?.Invoke();
            _ = Task.Delay(SnackbarTimeout).ContinueWith(_ => Close(message), TaskScheduler.Default);
            return Task.CompletedTask;
        }

        public void Close(SnackbarMessage message)
        {
            bool removed;
            lock (_messages) removed = _messages.Remove(message);
            if (removed) Changed?.Invoke();
        }
    }

    /// <summary>Class/Style plus captured attributes: lower-case ones go onto the root element, PascalCase ones are swallowed.</summary>
    public abstract class MasaComponentBase : ComponentBase
    {
        [Parameter] public string Class { get; set; }
        [Parameter] public string Style { get; set; }
        [Parameter(CaptureUnmatchedValues = true)] public Dictionary<string, object> Attributes { get; set; }

        /// <summary>"m-list-item-title" for MListItemTitle; subclasses outside Masa keep their Masa parent's name.</summary>
        protected virtual string CssName
        {
            get
            {
                var t = GetType();
                while (t.BaseType != null && t.Namespace?.StartsWith("Masa.Blazor") != true) t = t.BaseType;
                return Kebab(t.Name.Split('`')[0]);
            }
        }

        protected static string Kebab(string s) => Regex.Replace(s, "(?<!^)([A-Z])", "-$1").ToLowerInvariant();
        protected static string Cls(params string[] parts) => string.Join(" ", parts.Where(p => !string.IsNullOrWhiteSpace(p)).Select(p => p.Trim()));
        protected static string If(bool on, string value) => on ? value : null;
        protected static string Pre(string prefix, object v) => v is null ? null : prefix + v;
        protected static string TextColor(string color) => color is null ? null : color + "--text";
        protected static string Px(StringNumber v) => v is null ? null
            : double.TryParse(v.ToString(), NumberStyles.Float, CultureInfo.InvariantCulture, out _) ? v + "px" : v.ToString();
        protected static string Css(string prop, StringNumber v) => v is null ? null : $"{prop}:{Px(v)};";

        protected object Attr(string name) => Attributes != null && Attributes.TryGetValue(name, out var v) ? v : null;

        /// <summary>Opens the root element with class "m-name css Class", the merged style and (when splat) the html attributes.</summary>
        protected void OpenRoot(RenderTreeBuilder b, string tag, string css = null, string style = null, Func<MouseEventArgs, Task> onClick = null, bool splat = true)
        {
            b.OpenElement(0, tag);
            b.AddAttribute(1, "class", Cls(CssName, css, Class, Attr("class") as string));
            var st = string.Join(";", new[] { style, Style, Attr("style") as string }.Where(s => !string.IsNullOrWhiteSpace(s)));
            if (st.Length > 0) b.AddAttribute(2, "style", st);
            if (splat) SplatAttributes(b, onClick == null ? null : "onclick");
            if (onClick != null)
                b.AddAttribute(4, "onclick", EventCallback.Factory.Create<MouseEventArgs>(this, async e => { await onClick(e); if (splat) await InvokeAttr("onclick", e); }));
        }

        protected void SplatAttributes(RenderTreeBuilder b, string skip = null)
        {
            if (Attributes == null) return;
            foreach (var (k, v) in Attributes)
                if (k.Length > 0 && char.IsLower(k[0]) && k != "class" && k != "style" && k != skip) b.AddAttribute(3, k, v);
        }

        /// <summary>Runs a handler that was passed as a plain html attribute (EventCallback or delegate).</summary>
        protected Task InvokeAttr(string name, object arg) => Attr(name) switch
        {
            EventCallback c => c.InvokeAsync(arg),
            EventCallback<MouseEventArgs> c => c.InvokeAsync(arg as MouseEventArgs),
            MulticastDelegate d => new EventCallback(d.Target as IHandleEvent, d).InvokeAsync(arg),
            _ => Task.CompletedTask,
        };

        protected static void Cascade<T>(RenderTreeBuilder b, T value, RenderFragment content, object key = null)
        {
            b.OpenComponent<CascadingValue<T>>(10);
            if (key != null) b.SetKey(key);
            b.AddComponentParameter(11, "Value", value);
            b.AddComponentParameter(12, "IsFixed", true);
            b.AddComponentParameter(13, "ChildContent", content);
            b.CloseComponent();
        }
    }

    /// <summary>A component with a plain ChildContent rendered inside one root element; override the Root* members to shape it.</summary>
    public abstract class MasaContentBase : MasaComponentBase
    {
        [Parameter] public RenderFragment ChildContent { get; set; }
        protected virtual string RootTag => "div";
        protected virtual string RootClass => null;
        protected virtual string RootStyle => null;
        protected virtual Func<MouseEventArgs, Task> RootClick => null;
        protected virtual void AddRootAttributes(RenderTreeBuilder b) { }
        protected virtual void BuildContent(RenderTreeBuilder b) => b.AddContent(5, ChildContent);

        protected override void BuildRenderTree(RenderTreeBuilder b)
        {
            OpenRoot(b, RootTag, RootClass, RootStyle, RootClick);
            AddRootAttributes(b);
            BuildContent(b);
            b.CloseElement();
        }
    }
}

namespace Microsoft.Extensions.DependencyInjection
{
    public static class MasaBlazorServiceCollectionExtensions
    {
        public static IServiceCollection AddMasaBlazor(this IServiceCollection services)
        {
            services.AddScoped<IPopupService, PopupService>();
            services.AddScoped<BlazorComponent.I18n.I18n>();
            services.AddScoped<MasaBlazor>();
            return services;
        }
    }
}
