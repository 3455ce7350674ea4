/*
 * Declares the contract for member services, combining SqlSugar's ISimpleClient operations on
 * MsMemberEntity with member-specific work: creating, emailing, resetting and changing passwords,
 * resolving an auth identity, and querying a member's roles, routes, menus and permission points.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using SqlSugar;

namespace BelraNo.Blazor.MsAppClient.Services
{
    /// <summary>
    /// 自定义用户信息服务接口
    /// </summary>
    public interface IMsMemberService : ISimpleClient<MsMemberEntity>
    {
        /// <summary>
        /// 创建初始密码
        /// </summary>
        (string, string) CreatePassword();

        /// <summary>
        /// 发送密码
        /// </summary>
        /// <param name="emailAddress">要发送的邮箱地址</param>
        Task SendPasswordEmail(string emailAddress, string password);

        /// <summary>
        /// Three overloads resolve an auth identity from a member id, an already loaded entity, or
        /// an account string.
        /// </summary>
        MsAuthUserIdentity GetMsAppAuthUserByAccount(long id);
        MsAuthUserIdentity GetMsAppAuthUserByAccount(MsMemberEntity member);
        MsAuthUserIdentity GetMsAppAuthUserByAccount(string account);
        MsMemberEntity GetBaseMemberInfo(string account);
        /// <summary>
        /// Reset is likewise overloaded by account, id or entity, each returning a string
        /// asynchronously.
        /// </summary>
        Task<string> ResetPassword(string account);
        Task<string> ResetPassword(long id);
        Task<string> ResetPassword(MsMemberEntity member);
        void ModifyPassword(MsMemberEntity member, string password);
        List<MsRoleEntity> GetMemberRoles(long memberId, bool isSuper);
        List<MsRouteEntity> GetLoginMemberAccessibleRoutes(long id);
        List<MsMenuEntity> GetLoginMemberAccessibleMenus(long id); 
        List<MsPermissionPointDefEntity> GetLoginMemberPermissionPoints(long id);
    }




}
