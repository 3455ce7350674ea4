/*
 * Login form payload whose properties map to the same JSON keys under both System.Text.Json and
 * Newtonsoft.Json. The account also passes AccountValidator's lockout and existence checks.
 */
using System.ComponentModel.DataAnnotations;
using System.Text.Json.Serialization;
using Newtonsoft.Json;

namespace BelraNo.Blazor.MsAppClient.DataModels;

public class LoginFormModel
{
    [Required(ErrorMessage = "帐号不能为空")]
    [AccountValidator]
    [JsonPropertyName("account")]
    [JsonProperty("account")]
    public string Account { get; set; } = "";

    [Required(ErrorMessage = "密码不能为空")]
    [MinLength(6, ErrorMessage = "密码长度不能低于 6 个字符")]
    [JsonPropertyName("password")]
    [Newtonsoft.Json.JsonProperty("password")]
    public string Password { get; set; } = "";

    [Required(ErrorMessage = "验证码不能为空")]
    [JsonPropertyName("vCode")]
    [Newtonsoft.Json.JsonProperty("vCode")]
    public string VCode { get; set; } = "";
}
