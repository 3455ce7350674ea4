/*
 * Member dataview API controller with an extra POST endpoint that resets a member's password.
 */
using BelraNo.Blazor.MsAppClient.Data.Dataviews;
using BelraNo.Blazor.MsAppClient.Services;
using BelraNo.Dataview;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Authorization;
using Masa.Blazor;

namespace BelraNo.Blazor.MsAppClient.Controllers;

[ApiDescriptionSettings(Order = 999)]
[MsAuthorize]
public class MsMemberController : DataviewApiController<MsMemberDv>
{
    private readonly IMsMemberService MemberService;
    public MsMemberController(IMsMemberService memberService)
    {
        MemberService = memberService;
    }

    [HttpPost]
    [Route("reset-password/{id}")]
    public virtual Task<string> ResetPassword(long id)
    {
        return MemberService.ResetPassword(id);
    }
}
