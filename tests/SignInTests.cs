/*
 * Covers signing in and out through the login page, the member and app services and the HTTP
 * endpoints: form validation, captcha, IP-based login denial, lockout after wrong passwords,
 * verify-code login, password reset with its email, and logout. Form tests render LoginPage in
 * anonymous bUnit contexts and follow its navigation to the sign-in or sign-out endpoint, which a
 * real HTTP client then calls to change the cookie. NewMember creates throwaway accounts, and
 * LoginLog reads the statuses the service recorded for them.
 */
using System.ComponentModel.DataAnnotations;
using System.Net;
using BelraNo.Blazor.MsAppClient;
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using BelraNo.Blazor.MsAppClient.DataModels;
using BelraNo.Blazor.MsAppClient.Layouts;
using BelraNo.Blazor.MsAppClient.Pages;
using BelraNo.Blazor.MsAppClient.Services;
using Masa.Blazor.Presets;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace Tests;

/// <summary>
/// Sign in and out: the login form, the session, lockout, verify codes and passwords.
/// </summary>
[Collection("host")]
public class SignInTests(HostFixture host)
{
    /// <summary>
    /// The navigation happens first so the page reads rt from the address. Typing waits until the
    /// captcha shows text, and the inputs are taken by position: account, password, code. A right
    /// captcha is the component's own VerifyCode; otherwise "x".
    /// </summary>
    private (BunitContext, IRenderedComponent<IComponent>) SubmitLogin(string account, string password, bool rightCaptcha = true, string at = "login")
    {
        var context = host.Blazor();
        context.Services.GetRequiredService<NavigationManager>().NavigateTo(at);
        var login = context.Render(HostFixture.InApp<LoginPage>());
        login.WaitForAssertion(() => Assert.NotEmpty(login.Find(".m-captcha").TextContent));
        login.FindAll("input")[0].Change(account);
        login.FindAll("input")[1].Change(password);
        login.FindAll("input")[2].Change(rightCaptcha ? login.FindComponent<PImageCaptcha>().Instance.VerifyCode : "x");
        login.FindAll("button").Single(button => button.TextContent.Trim() == "登录").Click();
        return (context, login);
    }

    /// <summary>
    /// Insert gives the entity the Id later used by GetById; the password is then set through
    /// ModifyPassword.
    /// </summary>
    private MsMemberEntity NewMember(string account, string password)
    {
        var members = host.Get<IMsMemberService>();
        var member = new MsMemberEntity { Account = account, Email = account + "@demo.example" };
        members.Insert(member);
        members.ModifyPassword(member, password);
        return member;
    }

    /// <summary>
    /// The statuses come back in query order for the account.
    /// </summary>
    private List<MsLoginStatusEnum> LoginLog(string account) =>
        host.Get<ISqlSugarClient>().Queryable<MsLoginLogEntity>().Where(log => log.Account == account).ToList().Select(log => log.Status).ToList();

    [Fact]
    public async Task LoginPassesTheSignInEndpointAndReturnsToTheAddressItCameFrom()
    {
        // Login from an address carrying rt=/ms/config must navigate to the sign-in endpoint with
        // a ticket.
        var (context, login) = SubmitLogin("admin", "admin123", at: "login?rt=/ms/config");
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        login.WaitForAssertion(() => Assert.Contains(MsAppClientService.SignInPath + "?ticket=", navigation.Uri));

        var client = host.Client();
        // The leading slash is dropped so the path resolves under the client's /ms/ base. Calling
        // the endpoint sets the cookie and redirects to rt, after which config answers 200.
        var answer = await client.GetAsync(new Uri(navigation.Uri).PathAndQuery.TrimStart('/'));
        Assert.Equal("/ms/config", answer.Headers.Location.ToString());
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("config")).StatusCode);
    }

    [Fact]
    public void EmptyFieldsWrongCaptchaAndWrongPasswordAreRefused()
    {
        var context = host.Blazor();
        IRenderedComponent<IComponent> login = context.Render(HostFixture.InApp<LoginPage>());
        login.WaitForAssertion(() => Assert.NotEmpty(login.Find(".m-captcha").TextContent));
        // Submitting empty fields shows both required messages.
        login.FindAll("button").Single(button => button.TextContent.Trim() == "登录").Click();
        Assert.Contains("帐号不能为空", login.Markup);
        Assert.Contains("密码不能为空", login.Markup);

        NewMember("wrong1", "right123");
        (_, login) = SubmitLogin("wrong1", "right123", rightCaptcha: false);
        login.WaitForAssertion(() => Assert.Contains("登录失败!", login.Markup));
        Assert.Empty(LoginLog("wrong1"));

        (_, login) = SubmitLogin("wrong1", "wrong123");
        login.WaitForAssertion(() => Assert.Contains("登录失败!", login.Markup));
        Assert.Equal([MsLoginStatusEnum.FAIL], LoginLog("wrong1"));
    }

    [Fact]
    public void LoginDenyRowRefusesSignInFromThatAddressOnly()
    {
        // A LOGIN-type deny row blocks signing in only from its address. The login code reads the
        // caller from IHttpContextAccessor, so each pass sets a fake context with that address.
        // The context is cleared afterwards because the accessor is a shared singleton.
        host.Get<ISqlSugarClient>().Insertable(new DenyAccessIpListEntity { Type = MsSecurityTypeEnum.LOGIN, IpAddress = "198.51.100.20" }).ExecuteCommand();
        foreach (var (ip, refused) in new[] { ("198.51.100.20", true), ("198.51.100.21", false) })
        {
            host.Get<IHttpContextAccessor>().HttpContext = new DefaultHttpContext { RequestServices = host.Services.CreateScope().ServiceProvider, Connection = { RemoteIpAddress = IPAddress.Parse(ip) } };
            var (context, login) = SubmitLogin("editor", "editor123");
            var navigation = context.Services.GetRequiredService<NavigationManager>();
            // A refused address shows the failure in the markup; an allowed one navigates to the
            // sign-in endpoint.
            login.WaitForAssertion(() => Assert.Contains(refused ? "登录失败!" : MsAppClientService.SignInPath, refused ? login.Markup : navigation.Uri));
        }
        host.Get<IHttpContextAccessor>().HttpContext = null;
    }

    [Fact]
    public void WrongPasswordsLockTheMemberUntilTheLockEnds()
    {
        var app = host.Get<IMsAppService>();
        var member = NewMember("lock1", "right123");
        // Five wrong passwords are logged as four FAILs and then a LOCK, and even the right
        // password is refused and logged as LOCK while the lock holds.
        for (int i = 0; i < 5; i++)
        {
            Assert.Null(app.Login("lock1", "wrong123"));
        }
        Assert.Null(app.Login("lock1", "right123"));
        Assert.Equal([.. Enumerable.Repeat(MsLoginStatusEnum.FAIL, 4), MsLoginStatusEnum.LOCK, MsLoginStatusEnum.LOCK], LoginLog("lock1"));
        Assert.Equal(1, host.Get<IMsMemberService>().GetById(member.Id).IsLock);

        var locked = host.Get<IMsMemberService>().GetById(member.Id);
        // Moving the unlock time one minute into the past lets the next login through, here by
        // email, and clears IsLock.
        locked.UnlockDatetime = DateTime.Now.AddMinutes(-1).ToString("yyyy-MM-dd HH:mm:ss");
        host.Get<IMsMemberService>().Update(locked);
        Assert.Equal(member.Id, app.Login("lock1@demo.example", "right123").Id);
        Assert.Equal(0, host.Get<IMsMemberService>().GetById(member.Id).IsLock);
    }

    [Fact]
    public void AccountValidatorCountsUnknownAccountsAndShowsALock()
    {
        // Runs data-annotation validation with the context's services so the Account validator can
        // reach them; it returns only the Account message, or null.
        string Validate(BunitContext context, string account)
        {
            var results = new List<ValidationResult>();
            var form = new LoginFormModel { Account = account, Password = "right123", VCode = "1" };
            Validator.TryValidateObject(form, new ValidationContext(form, context.Services, null), results, true);
            return results.SingleOrDefault(result => result.MemberNames.Contains(nameof(LoginFormModel.Account)))?.ErrorMessage;
        }
        var client = host.Blazor();
        // Five unknown accounts in one context give the wrong-account message. The sixth attempt
        // in that context is blocked even for a real account, while a fresh context below lets
        // admin through, so the count is kept per context.
        for (int i = 0; i < 5; i++)
        {
            Assert.Equal("账号或邮箱错误！", Validate(client, "nobody"));
        }
        Assert.StartsWith("由于账号错误次数过多", Validate(client, "admin"));

        var member = NewMember("lock2", "right123");
        member.IsLock = 1;
        member.UnlockDatetime = DateTime.Now.AddMinutes(5).ToString("yyyy-MM-dd HH:mm:ss");
        host.Get<IMsMemberService>().Update(member);
        // A member locked with a future unlock time gets the locked message.
        Assert.StartsWith("账号已被锁定", Validate(host.Blazor(), "lock2"));
        Assert.Null(Validate(host.Blazor(), "admin"));
    }

    [Fact]
    public void VerifyCodeLoginPassesWithTheSetCodeUntilItExpires()
    {
        var app = host.Get<IMsAppService>();
        // The expiry is in Unix milliseconds. A wrong code returns null, the right code returns
        // member 1, and the email works as well as the account.
        app.SetLoginVerifyCode("admin", "123456", DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeMilliseconds());
        Assert.Null(app.VerifyCodeLogin("admin", "654321"));
        Assert.Equal(1, app.VerifyCodeLogin("admin", "123456").Id);
        app.SetLoginVerifyCode("admin@demo.example", "123456", DateTimeOffset.UtcNow.AddMinutes(1).ToUnixTimeMilliseconds());
        Assert.Equal(1, app.VerifyCodeLogin("admin@demo.example", "123456").Id);
        // After a successful login the code is no longer returned.
        Assert.Null(app.GetLoginVerifyCode("admin@demo.example"));

        // An expiry in the past means the code is neither returned nor accepted.
        app.SetLoginVerifyCode("admin", "123456", DateTimeOffset.UtcNow.AddMinutes(-1).ToUnixTimeMilliseconds());
        Assert.Null(app.GetLoginVerifyCode("admin"));
        Assert.Null(app.VerifyCodeLogin("admin", "123456"));
    }

    [Fact]
    public async Task ResetPasswordSignsInAndTheEmailCarriesIt()
    {
        var members = host.Get<IMsMemberService>();
        var member = NewMember("mail1", "right123");
        // The reset returns the new password; the old one stops working.
        var password = await members.ResetPassword("mail1");
        Assert.NotNull(host.Get<IMsAppService>().Login("mail1", password));
        Assert.Null(host.Get<IMsAppService>().Login("mail1", "right123"));

        // Mail goes to a pickup folder under the content root. The newest file is taken, and its
        // body after the first blank line is base64 UTF-8 text that must contain the password.
        var pickup = Directory.CreateDirectory(Path.Combine(host.Get<IWebHostEnvironment>().ContentRootPath, "mail"));
        var before = pickup.GetFiles().Length;
        await members.SendPasswordEmail(member.Email, password);
        var mail = pickup.GetFiles().OrderBy(file => file.LastWriteTimeUtc).Last();
        Assert.Equal(before + 1, pickup.GetFiles().Length);
        var body = File.ReadAllText(mail.FullName).Split("\r\n\r\n", 2)[1];
        Assert.Contains(password, System.Text.Encoding.UTF8.GetString(Convert.FromBase64String(body)));
    }

    [Fact]
    public async Task HeaderLogoutEndsTheSession()
    {
        var context = host.Blazor(1);
        var navigation = context.Services.GetRequiredService<NavigationManager>();
        navigation.NavigateTo("config");
        var header = context.Render<CascadingAuthenticationState>(parameters => parameters.AddChildContent<MsAppHeader>());
        // The user's list item opens the menu that holds the logout button, which navigates to the
        // sign-out endpoint with a return address.
        header.Find(".m-list-item").Click();
        header.FindAll("button").Single(button => button.TextContent.Trim() == "退出登录").Click();
        header.WaitForAssertion(() => Assert.Contains(MsAppClientService.SignOutPath + "?rt=", navigation.Uri));

        // The bUnit context has no cookie, so a separately signed-in HTTP client replays the
        // sign-out address. Afterwards config redirects to login, and an operate log row records
        // the logout by user 1.
        var client = await host.SignedIn(1);
        Assert.Equal(HttpStatusCode.OK, (await client.GetAsync("config")).StatusCode);
        var answer = await client.GetAsync(new Uri(navigation.Uri).PathAndQuery.TrimStart('/'));
        Assert.Contains("login?rt=", answer.Headers.Location.ToString());
        Assert.Equal(HttpStatusCode.Redirect, (await client.GetAsync("config")).StatusCode);
        Assert.Contains(host.Get<ISqlSugarClient>().Queryable<MsOperateLogEntity>().ToList(), log => log.Desc == "退出登录" && log.OperateUserId == "1");
    }
}
