/*
 * Renders the application header bar in code: a logo on the left, a spacer, a documentation button
 * shown only in development, and a dropdown user menu once the user is authenticated.
 * OnInitializedAsync awaits the cascaded authentication state and sets IsAuthenticated, which
 * BuildRenderTree reads to decide whether to emit the menu. The menu's trigger is a list item
 * showing a fixed avatar, title and subtitle. Its body lists three action entries and a logout
 * button. Only the logout button has a handler, which calls the injected client service to log out
 * and then goes to the login page.
 */
using BlazorComponent;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Web;
using Microsoft.Extensions.Hosting;
using System.Threading.Tasks;

namespace BelraNo.Blazor.MsAppClient.Layouts
{
    [BlazorAppHeaderComponent]
    public class MsAppHeader : ComponentBase
    {
        /// <summary>
        /// Set in OnInitializedAsync and read while rendering. It defaults to false, so the user
        /// menu is absent until the authentication state has been awaited and reports an
        /// authenticated identity.
        /// </summary>
        private bool IsAuthenticated
        {
            get;
            set;
        }
        /// <summary>
        /// Filled by an authentication provider higher in the tree. When there is none it stays
        /// null, and OnInitializedAsync leaves IsAuthenticated false.
        /// </summary>
        [CascadingParameter]
        private Task<AuthenticationState> AuthenticationState
        {
            get;
            set;
        }

        /// <summary>
        /// Builds the tree by hand. Each sequence number is a fixed literal so the renderer's diff
        /// can match frames between renders, so new frames need new unique literal numbers, not
        /// reused or computed ones. This runs once while OnInitializedAsync is still pending and
        /// again after it completes, so the first pass always sees IsAuthenticated as false.
        /// </summary>
        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // StringNumber converts implicitly from int. The nested fragments capture this
            // variable, so changing the value here also resizes the avatar.
            StringNumber logoHeight = 38;
            builder.OpenComponent<MResponsive>(0);
            builder.AddComponentParameter(1, "MaxHeight", logoHeight);
            // The img takes 100% of the responsive wrapper's height, so MaxHeight alone bounds the
            // logo's size. The CSS invert filter flips its colours.
            builder.AddAttribute(2, "ChildContent", (RenderFragment)(logo =>
            {
                logo.AddMarkupContent(3, "<img src=\"_content/BelraNo.Blazor.MsAppClient/assets/logo.png\" alt=\"星辰团队技术支持\" style=\"filter: invert();height: 100%\">");
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(4, "\n");
            // The spacer takes up the free width and pushes everything after it to the right end
            // of the header.
            builder.OpenComponent<MSpacer>(5);
            builder.CloseComponent();

            //开发环境下显示接口文档入口
            bool isDevelopment = MkApp.WebHostEnvironment?.IsDevelopment() ?? false;
            // If the host environment is null, the code treats it as non-development, so the
            // button is left out instead of throwing.
            if (isDevelopment)
            {
                builder.OpenComponent<MButton>(6);
                // Opens the Swagger UI in a new browser tab through Target _blank, and Text draws
                // it as a text-style button.
                builder.AddComponentParameter(7, "Href", "/doc/swagger/index.html");
                builder.AddComponentParameter(8, "Text", true);
                builder.AddComponentParameter(9, "Target", "_blank");
                builder.AddAttribute(10, "ChildContent", (RenderFragment)(button =>
                {
                    button.AddMarkupContent(11, "\n        文档\n    ");
                }));
                builder.CloseComponent();
            }

            if (IsAuthenticated)
            {
                // Used as both the menu's MaxWidth and the activator list's Width, so the trigger
                // and the dropdown share the same 240 width.
                StringNumber menuWidth = 240;
                // OffsetY places the dropdown below its trigger, and Right aligns it toward the
                // trigger's right side.
                builder.OpenComponent<MMenu>(12);
                builder.AddComponentParameter(13, "OffsetY", true);
                builder.AddComponentParameter(14, "MaxWidth", menuWidth);
                builder.AddComponentParameter(15, "Right", true);
                // The menu calls this fragment with ActivatorProps. Its attributes have to land on
                // a rendered element, or nothing is wired up to open the menu.
                builder.AddAttribute(16, "ActivatorContent", (RenderFragment<ActivatorProps>)(context => activator =>
                {
                    activator.OpenComponent<MList>(17);
                    activator.AddComponentParameter(18, "Dense", true);
                    activator.AddComponentParameter(19, "Dark", true);
                    activator.AddComponentParameter(20, "Width", menuWidth);
                    activator.AddComponentParameter(21, "Class", "primary mb-0 py-0");
                    activator.AddAttribute(22, "ChildContent", (RenderFragment)(userList =>
                    {
                        userList.OpenComponent<MListItem>(23);
                        userList.AddComponentParameter(24, "Class", "pr-0");
                        userList.AddComponentParameter(25, "Ripple", false);
                        userList.AddComponentParameter(26, "Dense", true);
                        userList.AddComponentParameter(27, "Link", true);
                        // Spreading context.Attrs here makes this list item the menu's trigger.
                        // Moving this call to another element moves the trigger with it.
                        userList.AddMultipleAttributes(28, context.Attrs);
                        userList.AddAttribute(29, "ChildContent", (RenderFragment)(userItem =>
                        {
                            userItem.OpenComponent<MListItemIcon>(30);
                            userItem.AddComponentParameter(31, "Class", "mx-0 my-auto");
                            userItem.AddAttribute(32, "ChildContent", (RenderFragment)(icon =>
                            {
                                // The avatar takes the logo's height, so both share a height in the bar.
                                icon.OpenComponent<MListItemAvatar>(33);
                                icon.AddComponentParameter(34, "Size", logoHeight);
                                icon.AddAttribute(35, "ChildContent", (RenderFragment)(avatar =>
                                {
                                    avatar.OpenComponent<MImage>(36);
                                    // The avatar picture is a fixed remote image and is not taken
                                    // from the signed-in user.
                                    avatar.AddComponentParameter(37, "Src", "https://cdn.masastack.com/stack/images/website/masa-blazor/jack.png");
                                    avatar.CloseComponent();
                                }));
                                icon.CloseComponent();
                            }));
                            userItem.CloseComponent();
                            userItem.AddMarkupContent(38, "\n                    ");
                            userItem.OpenComponent<MListItemContent>(39);
                            userItem.AddAttribute(40, "ChildContent", (RenderFragment)(content =>
                            {
                                // Title and subtitle are hard-coded text. Nothing here reads the
                                // authenticated user's claims, name or email.
                                content.OpenComponent<MListItemTitle>(41);
                                content.AddComponentParameter(42, "class", "text-subtitle-2");
                                content.AddAttribute(43, "ChildContent", (RenderFragment)(title =>
                                {
                                    title.AddMarkupContent(44, "\n                            超级管理员\n                        ");
                                }));
                                content.CloseComponent();
                                content.AddMarkupContent(45, "\n                        ");
                                content.OpenComponent<MListItemSubtitle>(46);
                                content.AddAttribute(47, "ChildContent", (RenderFragment)(subtitle =>
                                {
                                    subtitle.AddContent(48, "admin@demo.example");
                                }));
                                content.CloseComponent();
                            }));
                            userItem.CloseComponent();
                        }));
                        userList.CloseComponent();
                    }));
                    activator.CloseComponent();
                }));
                // The dropdown body, in order: a dense dark list of three action items, a divider,
                // then the full-width logout button.
                builder.AddAttribute(49, "ChildContent", (RenderFragment)(menu =>
                {
                    menu.OpenComponent<MList>(50);
                    menu.AddComponentParameter(51, "Dense", true);
                    menu.AddComponentParameter(52, "Dark", true);
                    menu.AddComponentParameter(53, "Class", "primary");
                    menu.AddAttribute(54, "ChildContent", (RenderFragment)(actions =>
                    {
                        //修改密码
                        actions.OpenComponent<MListItem>(55);
                        actions.AddComponentParameter(56, "Dense", true);
                        actions.AddComponentParameter(57, "Link", true);
                        // Like the two items after it, this entry sets neither OnClick nor Href,
                        // so clicking it runs no code from this component.
                        actions.AddAttribute(58, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MListItemContent>(59);
                            item.AddAttribute(60, "ChildContent", (RenderFragment)(content =>
                            {
                                content.OpenComponent<MListItemTitle>(61);
                                content.AddAttribute(62, "ChildContent", (RenderFragment)(title =>
                                {
                                    title.AddMarkupContent(63, "\n                            修改密码\n                        ");
                                }));
                                content.CloseComponent();
                            }));
                            item.CloseComponent();
                            item.AddMarkupContent(64, "\n                    ");
                            // Holds the trailing icon. The inline margin: 0 overrides the margin
                            // the action slot would otherwise have.
                            item.OpenComponent<MListItemAction>(65);
                            item.AddComponentParameter(66, "Style", "margin: 0");
                            item.AddAttribute(67, "ChildContent", (RenderFragment)(action =>
                            {
                                action.OpenComponent<MIcon>(68);
                                action.AddComponentParameter(69, "Right", true);
                                action.AddComponentParameter(70, "Dense", true);
                                action.AddAttribute(71, "ChildContent", (RenderFragment)(icon =>
                                {
                                    // The icon is picked by its mdi name, passed as text content.
                                    // The spaces around it are part of the string the icon
                                    // component receives.
                                    icon.AddContent(72, " mdi-pencil-box ");
                                }));
                                action.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        actions.CloseComponent();
                        actions.AddMarkupContent(73, "\n                ");

                        //修改资料
                        actions.OpenComponent<MListItem>(74);
                        actions.AddComponentParameter(75, "Dense", true);
                        actions.AddComponentParameter(76, "Link", true);
                        actions.AddAttribute(77, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MListItemContent>(78);
                            item.AddAttribute(79, "ChildContent", (RenderFragment)(content =>
                            {
                                content.OpenComponent<MListItemTitle>(80);
                                content.AddAttribute(81, "ChildContent", (RenderFragment)(title =>
                                {
                                    title.AddMarkupContent(82, "\n                            修改资料\n                        ");
                                }));
                                content.CloseComponent();
                            }));
                            item.CloseComponent();
                            item.AddMarkupContent(83, "\n                    ");
                            item.OpenComponent<MListItemAction>(84);
                            item.AddComponentParameter(85, "Style", "margin: 0");
                            item.AddAttribute(86, "ChildContent", (RenderFragment)(action =>
                            {
                                action.OpenComponent<MIcon>(87);
                                action.AddComponentParameter(88, "Right", true);
                                action.AddComponentParameter(89, "Dense", true);
                                action.AddAttribute(90, "ChildContent", (RenderFragment)(icon =>
                                {
                                    icon.AddContent(91, " mdi-account-edit ");
                                }));
                                action.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        actions.CloseComponent();
                        actions.AddMarkupContent(92, "\n                 ");

                        //切换语言
                        actions.OpenComponent<MListItem>(93);
                        actions.AddComponentParameter(94, "Dense", true);
                        actions.AddComponentParameter(95, "Link", true);
                        actions.AddAttribute(96, "ChildContent", (RenderFragment)(item =>
                        {
                            item.OpenComponent<MListItemContent>(97);
                            item.AddAttribute(98, "ChildContent", (RenderFragment)(content =>
                            {
                                content.OpenComponent<MListItemTitle>(99);
                                content.AddAttribute(100, "ChildContent", (RenderFragment)(title =>
                                {
                                    title.AddMarkupContent(101, "\n                            切换语言\n                        ");
                                }));
                                content.CloseComponent();
                            }));
                            item.CloseComponent();
                            item.AddMarkupContent(102, "\n                    ");
                            item.OpenComponent<MListItemAction>(103);
                            item.AddComponentParameter(104, "Style", "margin: 0");
                            item.AddAttribute(105, "ChildContent", (RenderFragment)(action =>
                            {
                                action.OpenComponent<MIcon>(106);
                                action.AddComponentParameter(107, "Right", true);
                                action.AddComponentParameter(108, "Dense", true);
                                action.AddAttribute(109, "ChildContent", (RenderFragment)(icon =>
                                {
                                    icon.AddContent(110, " mdi-translate ");
                                }));
                                action.CloseComponent();
                            }));
                            item.CloseComponent();
                        }));
                        actions.CloseComponent();
                    }));
                    menu.CloseComponent();
                    menu.AddMarkupContent(111, "\n            ");
                    // The divider separates the three action entries from the logout button below
                    // it.
                    menu.OpenComponent<MDivider>(112);
                    menu.CloseComponent();
                    menu.AddMarkupContent(113, "\n            ");

                    //退出登录按钮
                    menu.OpenComponent<MButton>(114);
                    menu.AddComponentParameter(115, "Class", "pa-2");
                    menu.AddComponentParameter(116, "Dark", true);
                    menu.AddComponentParameter(117, "Block", true);
                    // Passing this as the receiver makes the component re-render after Logout
                    // finishes. Logout takes no arguments, so the MouseEventArgs from the click is
                    // dropped.
                    menu.AddComponentParameter(118, "OnClick", EventCallback.Factory.Create<MouseEventArgs>(this, Logout));
                    menu.AddAttribute(119, "ChildContent", (RenderFragment)(button =>
                    {
                        button.AddMarkupContent(120, "\n                退出登录\n            ");
                    }));
                    menu.CloseComponent();
                }));
                builder.CloseComponent();
            }
        }

        /// <summary>
        /// The only place IsAuthenticated is assigned. It runs once per component instance, so the
        /// header reflects the authentication state as it stood at initialization.
        /// </summary>
        protected override async Task OnInitializedAsync()
        {
            // The null check covers the case where no authentication provider is present. Awaiting
            // a null task would throw.
            if (AuthenticationState != null)
            {
                // If Identity is null, the user is treated as unauthenticated, the same as an
                // identity whose IsAuthenticated is false.
                AuthenticationState state = await AuthenticationState;
                //用户是否已经认证
                IsAuthenticated = state.User.Identity?.IsAuthenticated ?? false;
            }
        }

        /// <summary>
        /// 退出登录
        /// </summary>
        /// <returns></returns>
        private async Task Logout()
        {
            // The login page is opened only after the logout call completes. If Logout throws,
            // ToLoginPage is never reached and the exception goes back through the click callback.
            await AppClientService.Logout();
            AppClientService.ToLoginPage();
        }

        /// <summary>
        /// Set by dependency injection before OnInitializedAsync runs. It is used only by Logout.
        /// </summary>
        [Inject]
        private IMsAppClientService AppClientService { get; set; }//操作服务
    }
}
