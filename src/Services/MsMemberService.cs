/*
 * Adds member operations to a SqlSugar SimpleClient for the member table, which supplies GetById,
 * GetFirst and Update. Passwords are hashed and checked with ASP.NET Core Identity's
 * PasswordHasher. Access runs from member to roles through member-role links, from roles to routes
 * and permission points through their link tables, and from routes to the menus that own them plus
 * those menus' ancestors. A super member skips the links and gets every row.
 */
using System.Net;
using System.Net.Mail;
using System.Security.Cryptography;
using Microsoft.AspNetCore.Identity;
using Microsoft.Extensions.Options;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Services;

/// <summary>
/// 成员服务: passwords, identities, roles and what a member reaches.
/// </summary>
public class MsMemberService : SimpleClient<MsMemberEntity>, IMsMemberService
{
    /// <summary>
    /// One hasher is shared by all instances and by the static VerifyPassword.
    /// </summary>
    private static readonly PasswordHasher<MsMemberEntity> Hasher = new();

    private readonly IOptionsMonitor<MsAppClientSettingsOptions> MsOptions;

    public MsMemberService(ISqlSugarClient db, IOptionsMonitor<MsAppClientSettingsOptions> options) : base(db)
    {
        MsOptions = options;
    }

    /// <summary>
    /// A random plain password and its hash.
    /// </summary>
    public (string, string) CreatePassword()
    {
        // Draws 10 characters with a cryptographic random source from an alphabet that leaves out
        // i, l, o, I, L, O, 0 and 1.
        string plain = RandomNumberGenerator.GetString("abcdefghjkmnpqrstuvwxyzABCDEFGHJKMNPQRSTUVWXYZ23456789", 10);
        return (plain, Hasher.HashPassword(null!, plain));
    }

    /// <summary>
    /// Checks a plain password against the member's stored hash.
    /// </summary>
    public static bool VerifyPassword(MsMemberEntity member, string password) =>
        !string.IsNullOrEmpty(member.Password) && !string.IsNullOrEmpty(password)
        && Hasher.VerifyHashedPassword(member, member.Password, password) != PasswordVerificationResult.Failed;

    public async Task SendPasswordEmail(string emailAddress, string password)
    {
        var config = MsOptions.CurrentValue;
        // Falls back to "localhost" when no host is set. The client is disposed after the send.
        using var client = new SmtpClient(config.SmtpHost ?? "localhost", config.SmtpPort) { EnableSsl = config.SmtpEnableSsl };
        // With a pickup folder under the content root, created if missing, the message is written
        // there as a file.
        if (!string.IsNullOrEmpty(config.MailPickupDirectory))
        {
            client.DeliveryMethod = SmtpDeliveryMethod.SpecifiedPickupDirectory;
            client.PickupDirectoryLocation = Directory.CreateDirectory(Path.Combine(MkApp.WebHostEnvironment.ContentRootPath, config.MailPickupDirectory)).FullName;
        }
        if (!string.IsNullOrEmpty(config.SmtpUserName))
        {
            // Sets credentials only when a user name is configured.
            client.Credentials = new NetworkCredential(config.SmtpUserName, config.SmtpPassword);
        }
        // Puts the plain password in the body. The sender falls back to a default address when
        // MailFrom is unset.
        using var message = new MailMessage(config.MailFrom ?? "noreply@localhost", emailAddress, "登录密码", $"您的登录密码为: {password}");
        await client.SendMailAsync(message);
    }

    public MsAuthUserIdentity GetMsAppAuthUserByAccount(long id)
    {
        // Looks up the primary key and returns null when no row has it.
        var member = GetById(id);
        return member == null ? null : GetMsAppAuthUserByAccount(member);
    }

    /// <summary>
    /// Copies the lock fields as they are stored, without checking whether the unlock time has
    /// passed.
    /// </summary>
    public MsAuthUserIdentity GetMsAppAuthUserByAccount(MsMemberEntity member) => new()
    {
        Id = member.Id,
        Account = member.Account,
        IsSuper = member.IsSuper,
        IsLock = member.IsLock,
        UnlockDatetime = member.UnlockDatetime,
    };

    /// <summary>
    /// By account or email; null when unknown.
    /// </summary>
    public MsAuthUserIdentity GetMsAppAuthUserByAccount(string account)
    {
        var member = FindByAccount(account);
        return member == null ? null : GetMsAppAuthUserByAccount(member);
    }

    public MsMemberEntity GetBaseMemberInfo(string account)
    {
        var member = FindByAccount(account);
        if (member != null)
        {
            // Clears the hash on the returned object only. Update is not called, so the stored row
            // keeps it.
            member.Password = null;
        }
        return member;
    }

    /// <summary>
    /// Throws KeyNotFoundException, carrying the account, when neither Account nor Email matches.
    /// </summary>
    public Task<string> ResetPassword(string account) => ResetPassword(FindByAccount(account) ?? throw new KeyNotFoundException(account));

    public Task<string> ResetPassword(long id) => ResetPassword(GetById(id) ?? throw new KeyNotFoundException(id.ToString()));

    /// <summary>
    /// Stores a new random password's hash and returns the plain password.
    /// </summary>
    public Task<string> ResetPassword(MsMemberEntity member)
    {
        // Only the hash is saved. The plain password is returned once, for example to be passed to
        // SendPasswordEmail.
        var (plain, hash) = CreatePassword();
        member.Password = hash;
        Update(member);
        return Task.FromResult(plain);
    }

    public void ModifyPassword(MsMemberEntity member, string password)
    {
        // Hashes the new password for this member and saves it.
        member.Password = Hasher.HashPassword(member, password);
        Update(member);
    }

    /// <summary>
    /// A super member has every role.
    /// </summary>
    public List<MsRoleEntity> GetMemberRoles(long memberId, bool isSuper)
    {
        if (isSuper)
        {
            return Context.Queryable<MsRoleEntity>().ToList();
        }
        // First loads the link rows into memory, then fetches the roles whose ids are in that
        // list. A member with no links gets an empty list.
        var roleIds = Context.Queryable<MsMemberRoleEntity>().Where(link => link.MemberId == memberId).ToList().Select(link => link.RoleId).ToList();
        return Context.Queryable<MsRoleEntity>().Where(role => roleIds.Contains(role.Id)).ToList();
    }

    public List<MsRouteEntity> GetLoginMemberAccessibleRoutes(long id)
    {
        var member = GetById(id);
        if (member == null)
        {
            return [];
        }
        if (member.IsSuper)
        {
            return Context.Queryable<MsRouteEntity>().ToList();
        }
        // Routes shared by several roles come back once, because routes are fetched by id.
        var roleIds = GetRoleIds(member);
        var routeIds = Context.Queryable<MsRoleRouteEntity>().Where(link => roleIds.Contains(link.RoleId)).ToList().Select(link => link.RouteId).ToList();
        return Context.Queryable<MsRouteEntity>().Where(route => routeIds.Contains(route.Id)).ToList();
    }

    /// <summary>
    /// The menus that own a reachable route, and their parents; a super member reaches all.
    /// </summary>
    public List<MsMenuEntity> GetLoginMemberAccessibleMenus(long id)
    {
        var member = GetById(id);
        if (member == null)
        {
            return [];
        }
        // Loads every menu, because the walk below follows parents among them.
        var menus = Context.Queryable<MsMenuEntity>().ToList();
        if (member.IsSuper)
        {
            return menus;
        }
        var byId = menus.ToDictionary(menu => menu.Id);
        var reached = new HashSet<long>();
        foreach (var route in GetLoginMemberAccessibleRoutes(id))
        {
            // Starts at the route's menu and climbs through parents, adding each one. It stops at
            // an id that is not a menu, such as 0, or at one already reached. From a route on menu
            // 7 (parent 3, parent 0) it reaches {7, 3}, and a route on menu 8 (parent 3) then adds
            // only 8.
            for (long menuId = route.MenuId; byId.ContainsKey(menuId) && reached.Add(menuId); menuId = byId[menuId].ParentId)
            {
            }
        }
        // Filters the loaded list, so menus keep the order in which they were loaded.
        return menus.Where(menu => reached.Contains(menu.Id)).ToList();
    }

    public List<MsPermissionPointDefEntity> GetLoginMemberPermissionPoints(long id)
    {
        var member = GetById(id);
        if (member == null)
        {
            return [];
        }
        if (member.IsSuper)
        {
            return Context.Queryable<MsPermissionPointDefEntity>().ToList();
        }
        var roleIds = GetRoleIds(member);
        // Follows the same two-step lookup as for routes, through role permission point links.
        var pointIds = Context.Queryable<MsRolePermissionPointEntity>().Where(link => roleIds.Contains(link.RoleId)).ToList().Select(link => link.PermissionPointDefId).ToList();
        return Context.Queryable<MsPermissionPointDefEntity>().Where(point => pointIds.Contains(point.Id)).ToList();
    }

    /// <summary>
    /// Callers in this class handle super members before calling this, so it follows the member's
    /// own role links.
    /// </summary>
    private List<long> GetRoleIds(MsMemberEntity member) => GetMemberRoles(member.Id, member.IsSuper).Select(role => role.Id).ToList();

    private MsMemberEntity FindByAccount(string account) => GetFirst(member => member.Account == account || member.Email == account);
}
