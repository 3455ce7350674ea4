/*
 * Carries a member's login-facing fields. IsLock is nullable, so null means no lock state was set.
 */
namespace BelraNo.Blazor.MsAppClient.Data.Dtos
{
    /// <summary>
    /// 成员登录数据
    /// </summary>
    public class LoginDataDto
    {
        public string Account { get; set; }
        public string Email { get; set; }
        public string NickName { get; set; }
        public string AvatarPath { get; set; }
        public string UnlockDuration { get; set; }
        public bool? IsLock { get; set; }
    }

}
