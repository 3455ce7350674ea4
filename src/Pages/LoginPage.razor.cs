/*
 * Renders the sign-in page and handles a sign-in attempt. Until the first interactive render it
 * shows only a centered progress bar. OnAfterRenderAsync then creates an arithmetic captcha, sets
 * HasInitializeCompleted and re-renders, so BuildRenderTree switches to a card built from
 * BuildLoginForm, BuildFormFields and BuildContactInfo. The form fields write straight into
 * LoginFormData, and CaptchaCodeValue holds the expected captcha answer, which SendLogin registers
 * with the captcha provider before calling the client service. On success the user goes to the
 * query return URL when IsLocalUrl accepts it, otherwise to the home page; on failure the captcha
 * is regenerated and an error snackbar is shown.
 */
using BlazorComponent;

using Masa.Blazor;
using Masa.Blazor.Presets;

using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Options;

using BelraNo;
using BelraNo.Blazor;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.DataModels;
using BelraNo.Blazor.MsAppClient.Layouts;
using BelraNo.Supports;

using System;
using System.Linq.Expressions;
using System.Threading.Tasks;



namespace BelraNo.Blazor.MsAppClient.Pages
{
    /// <summary>
    /// AllowAnonymous lets signed-out users reach the page, and the full-page layout puts the card
    /// alone on the screen.
    /// </summary>
    [MkbPageName("LoginPage")]
    [AllowAnonymous]
    [Layout(typeof(MsFullPageLayout))]
    [InteractiveAutoRenderMode]
    public class LoginPage : ComponentBase
    {
        [Inject]
        private IPopupService PopupService { get; set; }

        [Inject]
        private ICaptchaProvider CaptchaProvider { get; set; }

        [Inject]
        private IMsAppClientService AppClientService { get; set; }

        /// <summary>
        /// Bound from the "rt" query-string parameter; it is followed only after a successful login
        /// and only when IsLocalUrl accepts it.
        /// </summary>
        [SupplyParameterFromQuery(Name = "rt")]
        public string ReturnUrl { get; set; }

        [Inject]
        private IOptions<AppSettingsOptions> AppSettings { get; set; }

        [Inject]
        private NavigationManager Navigation { get; set; }

        /// <summary>
        /// Starts true, but the form is not rendered before initialization, which sets it to false,
        /// so the password first appears masked; the eye icon then toggles it.
        /// </summary>
        private bool ShowPassword { get; set; } = true;

        public LoginFormModel LoginFormData { get; set; } = new();

        /// <summary>
        /// While false, BuildRenderTree emits only the progress bar. OnAfterRenderAsync does not
        /// run during prerendering, so a prerendered page keeps the progress bar until it becomes
        /// interactive.
        /// </summary>
        private bool HasInitializeCompleted { get; set; } = false;

        /// <summary>
        /// Drives the login button's Loading spinner while SendLogin waits for the client service.
        /// </summary>
        private bool SubmitLoginLoading { get; set; } = false;

        /// <summary>
        /// Expected numeric answer of the current captcha, kept as text; it is passed to
        /// PImageCaptcha as VerifyCode and stored with the captcha provider on submit.
        /// </summary>
        private string CaptchaCodeValue = "";

        private Random RandomInstance = new Random();

        /// <summary>
        /// Filled by the reference capture in BuildFormFields, so it stays null until the form has
        /// rendered; SendLogin uses it to regenerate the captcha after a failed login.
        /// </summary>
        protected PImageCaptcha CaptchaComponent { get; set; }


        /// <summary>
        /// Sequence numbers stay fixed for each source position so the renderer can diff successive
        /// renders; gaps between them are allowed.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            builder.OpenComponent<PageTitle>(0);
            // The browser tab shows the configured application name followed by the login suffix.
            builder.AddAttribute(1, "ChildContent", (RenderFragment)(title =>
            {
                title.AddContent(2, AppSettings.Value.AppName);
                title.AddMarkupContent(3, " - 登录");
            }));
            builder.CloseComponent();

            if (!HasInitializeCompleted)
            {
                // 初始化完成前显示进度条
                builder.OpenComponent<MProgressLinear>(4);
                builder.AddComponentParameter(5, "Color", "grey accent-4");
                builder.AddComponentParameter(6, "Indeterminate", true);
                builder.AddComponentParameter(7, "Rounded", true);
                builder.AddComponentParameter(8, "Height", (StringNumber)6);
                builder.AddComponentParameter(9, "Style", "width: 400px; position: absolute; left: 50%; top: 50%; transform: translate(-50%, -50%); box-sizing: border-box;");
                builder.CloseComponent();
            }
            else
            {
                builder.OpenComponent<MCard>(10);
                builder.AddComponentParameter(11, "Class", "overflow-hidden pa-2");
                builder.AddComponentParameter(12, "Width", (StringNumber)"90%");
                builder.AddComponentParameter(13, "MaxWidth", (StringNumber)480);
                builder.AddComponentParameter(14, "MinHeight", (StringNumber)400);
                builder.AddComponentParameter(15, "Elevation", (StringNumber)5);
                builder.AddComponentParameter(16, "Style", "position: absolute; left: 50%; top: 50%; transform: translate(-50%, -50%); box-sizing: border-box;");
                builder.AddAttribute(17, "ChildContent", (RenderFragment)(card =>
                {
                    card.OpenComponent<MCardTitle>(18);
                    card.AddAttribute(19, "ChildContent", (RenderFragment)(cardTitle => cardTitle.AddContent(20, AppSettings.Value.AppName)));
                    card.CloseComponent();

                    card.OpenComponent<MSheet>(22);
                    card.AddComponentParameter(23, "Class", "pa-8 pt-4");
                    card.AddAttribute(24, "ChildContent", (RenderFragment)BuildLoginForm);
                    card.CloseComponent();

                    card.OpenComponent<MDivider>(92);
                    card.AddComponentParameter(93, "Class", "mx-4");
                    card.CloseComponent();

                    card.OpenComponent<MCardText>(95);
                    card.AddAttribute(96, "ChildContent", (RenderFragment)BuildContactInfo);
                    card.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        private void BuildLoginForm(RenderTreeBuilder sheet)
        {
            sheet.OpenComponent<MForm>(25);
            sheet.AddComponentParameter(26, "Model", LoginFormData);
            sheet.AddComponentParameter(27, "EnableValidation", true);
            sheet.AddComponentParameter(28, "EnableI18n", true);
            // The form hands its FormContext to the child content, and BuildFormFields passes it
            // on to the login button so SendLogin can validate LoginFormData through this form.
            sheet.AddAttribute(29, "ChildContent", (RenderFragment<FormContext>)(context => form => BuildFormFields(form, context)));
            sheet.CloseComponent();
        }

        private void BuildFormFields(RenderTreeBuilder form, FormContext context)
        {
            // 账号
            form.OpenComponent<MTextField<string>>(30);
            form.AddComponentParameter(31, "Label", "账号或邮件地址");
            form.AddComponentParameter(32, "Outlined", true);
            form.AddComponentParameter(33, "Value", LoginFormData.Account);
            form.AddComponentParameter(34, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoginFormData.Account = value));
            // ValueExpression names the bound property so form validation can attach its messages
            // to this field.
            form.AddComponentParameter(35, "ValueExpression", (Expression<Func<string>>)(() => LoginFormData.Account));
            form.CloseComponent();

            // 密码
            form.OpenComponent<MTextField<string>>(37);
            form.AddAttribute(38, "autocomplete", "new-password");
            form.AddComponentParameter(39, "Outlined", true);
            // The append icon and the input Type both follow ShowPassword; clicking the icon flips
            // it, and the callback's re-render updates the field.
            form.AddComponentParameter(40, "AppendIcon", ShowPassword ? "mdi-eye" : "mdi-eye-off");
            form.AddComponentParameter(41, "Type", ShowPassword ? "text" : "password");
            form.AddComponentParameter(42, "Label", "密码");
            form.AddComponentParameter(43, "Hint", "密码长度不能低于 6 个字符!");
            form.AddComponentParameter(44, "OnAppendClick", EventCallback.Factory.Create<MouseEventArgs>(this, () => ShowPassword = !ShowPassword));
            form.AddComponentParameter(45, "Value", LoginFormData.Password);
            form.AddComponentParameter(46, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoginFormData.Password = value));
            form.AddComponentParameter(47, "ValueExpression", (Expression<Func<string>>)(() => LoginFormData.Password));
            form.CloseComponent();

            // 验证码
            form.OpenComponent<PImageCaptcha>(49);
            form.AddComponentParameter(50, "Label", "计算结果");
            form.AddComponentParameter(51, "VerifyCode", CaptchaCodeValue);
            // The captcha component calls RefreshCaptchaCode to get a new challenge: it receives
            // the expression text, while the answer goes into CaptchaCodeValue.
            form.AddComponentParameter(52, "OnRefresh", new Func<Task<string>>(RefreshCaptchaCode));
            form.AddComponentParameter(53, "CaptchaWidth", 100);
            form.AddComponentParameter(54, "ErrorMessage", "Verify Code Error)");
            form.AddComponentParameter(55, "Value", LoginFormData.VCode);
            form.AddComponentParameter(56, "ValueChanged", EventCallback.Factory.Create<string>(this, value => LoginFormData.VCode = value));
            form.AddComponentReferenceCapture(57, component => CaptchaComponent = (PImageCaptcha)component);
            form.CloseComponent();

            form.OpenComponent<MRow>(59);
            form.AddComponentParameter(60, "Align", (StringEnum<AlignTypes>)AlignTypes.Baseline);
            form.AddComponentParameter(61, "Class", "mx-0 pb-2");
            form.AddAttribute(62, "ChildContent", (RenderFragment)(row =>
            {
                row.OpenComponent<MCol>(63);
                row.AddComponentParameter(64, "Cols", (StringNumber)6);
                row.AddComponentParameter(65, "Class", "px-0");
                row.AddAttribute(66, "ChildContent", (RenderFragment)(column =>
                {
                    column.AddMarkupContent(67, "\n                        没有账号？");
                    column.AddMarkupContent(68, "<a href=\"#\">申请</a>");
                }));
                row.CloseComponent();

                row.AddMarkupContent(69, " ");

                row.OpenComponent<MCol>(70);
                row.AddComponentParameter(71, "Cols", (StringNumber)6);
                row.AddComponentParameter(72, "Class", "px-0  text-right");
                row.AddAttribute(73, "ChildContent", (RenderFragment)(column =>
                {
                    column.OpenComponent<MButton>(74);
                    column.AddComponentParameter(75, "Text", true);
                    column.AddComponentParameter(76, "Link", true);
                    column.AddComponentParameter(77, "Right", true);
                    column.AddComponentParameter(78, "Plain", true);
                    column.AddComponentParameter(79, "Ripple", false);
                    column.AddComponentParameter(80, "Class", "mx-0 px-0");
                    column.AddAttribute(81, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(82, "\n                            忘记密码\n                        ")));
                    column.CloseComponent();
                }));
                row.CloseComponent();
            }));
            form.CloseComponent();

            // 登录按钮
            form.OpenComponent<MButton>(84);
            // The closure captures this render's FormContext, so a click validates the same form
            // instance that rendered the fields.
            form.AddComponentParameter(85, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, e => SendLogin(context)));
            form.AddComponentParameter(86, "Block", true);
            form.AddComponentParameter(87, "Color", "primary");
            form.AddComponentParameter(88, "Loading", SubmitLoginLoading);
            form.AddAttribute(89, "ChildContent", (RenderFragment)(button => button.AddMarkupContent(90, "登录")));
            form.CloseComponent();
        }

        private void BuildContactInfo(RenderTreeBuilder text)
        {
            text.OpenElement(97, "div");
            text.AddAttribute(98, "class", "my-4 text-subtitle-2");
            text.OpenComponent<MIcon>(99);
            text.AddAttribute(100, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(101, "\n                    mdi-email-arrow-right-outline\n                ")));
            text.CloseComponent();
            text.AddMarkupContent(102, " ");
            text.OpenElement(103, "a");
            // The same configured value serves as both the link text and the mailto target; the
            // phone entry below follows the same pattern with tel.
            text.AddAttribute(104, "href", "mailto:" + AppSettings.Value.ContactEmail);
            text.AddContent(105, AppSettings.Value.ContactEmail);
            text.CloseElement();
            text.CloseElement();

            text.OpenElement(107, "div");
            text.AddAttribute(108, "class", "my-4 text-subtitle-2");
            text.OpenComponent<MIcon>(109);
            text.AddAttribute(110, "ChildContent", (RenderFragment)(icon => icon.AddMarkupContent(111, "\n                    mdi-phone-outgoing\n                ")));
            text.CloseComponent();
            text.AddMarkupContent(112, " ");
            text.OpenElement(113, "a");
            text.AddAttribute(114, "href", "tel:" + AppSettings.Value.ContactTel);
            text.AddContent(115, AppSettings.Value.ContactTel);
            text.CloseElement();
            text.CloseElement();

            text.OpenElement(117, "div");
            text.AddContent(118, (MarkupString)AppSettings.Value.CopyRight);
            text.CloseElement();
        }

        protected override async Task OnAfterRenderAsync(bool firstRender)
        {
            // 只有第一次加载的时候才会 OnAfterRenderAsync
            if (firstRender)
            {
                // The captcha is generated here, after the first interactive render, not during
                // initialization; StateHasChanged is still needed because changing state inside
                // OnAfterRenderAsync does not re-render by itself.
                await RefreshCaptchaCode();

                HasInitializeCompleted = true;
                ShowPassword = false;

                StateHasChanged();
            }
        }

        /// <summary>
        /// Picks two numbers from 1 to 9 (the upper bound of Next is exclusive) and one of +, - or
        /// *, stores the answer and returns the expression. Example: 7, '-', 9 sets
        /// CaptchaCodeValue to "-2" and returns "7-9"; the largest product is 81. The task is
        /// already completed because nothing is awaited.
        /// </summary>
        private Task<string> RefreshCaptchaCode()
        {
            string signs = "+-*";

            string numA = RandomInstance.Next(1, 10).ToString();
            string numB = RandomInstance.Next(1, 10).ToString();
            string sign = signs[RandomInstance.Next(0, signs.Length)].ToString();

            CaptchaCodeValue = sign switch
            {
                "+" => (int.Parse(numA) + int.Parse(numB)).ToString(),
                "-" => (int.Parse(numA) - int.Parse(numB)).ToString(),
                "*" => (int.Parse(numA) * int.Parse(numB)).ToString(),
                _ => CaptchaCodeValue
            };

            // Re-render so PImageCaptcha receives the new VerifyCode.
            StateHasChanged();

            return Task.FromResult($"{numA}{sign}{numB}");
        }

        // 按钮点击
        public async Task SendLogin(FormContext context)
        {
            // A null context or a failed validation makes the click do nothing.
            if (context?.Validate() == true)
            {
                // The EventCallback re-renders the component when the handler first awaits, so the
                // button shows its loading state during Login.
                SubmitLoginLoading = true;

                // 设置验证码缓存
                CaptchaProvider?.CreateVerifyValue($"Login:{AppClientService.ClientId}", CaptchaCodeValue, CaptchaValueEumn.NumberStr);

                try
                {
                    var loginResult = await AppClientService.Login(LoginFormData);
                    SubmitLoginLoading = false;

                    // A false result becomes an exception, so it shares the catch path with errors
                    // thrown by Login or by the navigation calls.
                    if (!loginResult) throw new Exception("登录失败!");

                    // 跳转回首页
                    if (string.IsNullOrEmpty(ReturnUrl) || !IsLocalUrl(ReturnUrl))
                        AppClientService.ToHomePage();
                    else AppClientService.NavigationToUrl(ReturnUrl, true);
                }
                catch
                {
                    SubmitLoginLoading = false;
                    // Regenerates the captcha so the next attempt needs a new answer;
                    // CaptchaComponent is already captured by the time the button can be clicked.
                    await CaptchaComponent.RefreshCode();
                    await PopupService.EnqueueSnackbarAsync("登录失败!", AlertTypes.Error);
                    // Re-render so the button drops its loading state.
                    StateHasChanged();

                }

            }

        }

        private bool IsLocalUrl(string url)
        {
            var baseUri = new Uri(Navigation.BaseUri);
            return Uri.TryCreate(baseUri, url, out var target)
                && target.AbsoluteUri.StartsWith(baseUri.AbsoluteUri, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Lets the page use [InteractiveAutoRenderMode] to select RenderMode.InteractiveAuto.
        /// </summary>
        private sealed class InteractiveAutoRenderModeAttribute : RenderModeAttribute
        {
            public override IComponentRenderMode Mode => RenderMode.InteractiveAuto;
        }
    }


}
