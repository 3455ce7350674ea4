using System.Text.Json.Serialization;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.Filters;

namespace BelraNo.UnifyResult;

/// <summary>
/// The one shape of every API answer; the code travels in the body.
/// </summary>
public class RESTfulResult<T>
{
    public int? Code { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public object Msg { get; set; }

    [JsonIgnore(Condition = JsonIgnoreCondition.WhenWritingNull)]
    public T Data { get; set; }
}

/// <summary>
/// A provider that turns controller results into the unified shape.
/// </summary>
public interface IUnifyResultProvider : IActionFilter
{
}

/// <summary>
/// Names the model a unify provider answers with.
/// </summary>
[AttributeUsage(AttributeTargets.Class)]
public class UnifyModelAttribute(Type modelType) : Attribute
{
    public Type ModelType { get; } = modelType;
}

/// <summary>
/// MVC filter: results come back as RESTfulResult with code 200 and the data; invalid input with
/// 400 and an exception with 500, each with its message.
/// </summary>
public class RESTfulResultProvider : IActionFilter
{
    public virtual void OnActionExecuting(ActionExecutingContext context)
    {
        if (!context.ModelState.IsValid)
        {
            var errors = context.ModelState.Values.SelectMany(v => v.Errors).Select(e => string.IsNullOrEmpty(e.ErrorMessage) ? e.Exception?.Message : e.ErrorMessage);
            context.Result = Unify(StatusCodes.Status400BadRequest, null, string.Join("; ", errors));
        }
    }

    public virtual void OnActionExecuted(ActionExecutedContext context)
    {
        if (context.Exception != null && !context.ExceptionHandled)
        {
            context.Result = Unify(StatusCodes.Status500InternalServerError, null, context.Exception.Message);
            context.ExceptionHandled = true;
        }
        else if (context.Result is ObjectResult result)
        {
            context.Result = Unify(StatusCodes.Status200OK, result.Value, null);
        }
        else if (context.Result is EmptyResult)
        {
            context.Result = Unify(StatusCodes.Status200OK, null, null);
        }
    }

    protected static IActionResult Unify(int code, object data, string msg) => new JsonResult(new RESTfulResult<object> { Code = code, Data = data, Msg = msg });
}
