/*
 * Bundles a logged-in member with their roles, routes, menus and permission points. Every property
 * is required, so an object initializer must set all five.
 */
using BelraNo.Blazor.MsAppClient.Data.Entitys;
using System.Collections.Generic;

namespace BelraNo.Blazor.MsAppClient.Data.Dtos
{
    /// <summary>
    /// 成员登录数据
    /// </summary>
    public class LoginMemberDto
    {
        public required MsMemberEntity Member { get; set; }
        public required IEnumerable<MsRoleEntity> Roles { get; set; }
        public required IEnumerable<MsRouteEntity> Routes { get; set; }
        public required IEnumerable<MsMenuEntity> Menus { get; set; }
        public required IEnumerable<MsPermissionPointDefEntity> PermissionPoints { get; set; }
    }

}
