using Microsoft.AspNetCore.Http;

using BelraNo.UnifyResult;


namespace BelraNo.Blazor.MsAppClient.Providers
{ /// <summary>
  /// 统一验证处理规范化
  /// </summary>
    [UnifyModel(typeof(RESTfulResult<>))]
    public class MsAppResultProvider : RESTfulResultProvider, IUnifyResultProvider
    {
    }
}
