/*
 * Turns each [Dataview] entity into a REST controller. AddDataviewControllers adds the given
 * assemblies as application parts. It then adds a feature provider that creates a closed
 * DataviewApiController<T> for each dataview class lacking a hand-written subclass, and a
 * convention that names and routes every controller built on DataviewApiController<>.
 * DataviewTypeOf, used by both, finds T by walking a controller's base types. Actions do their
 * work through a DataviewService built over the request-scoped ISqlSugarClient.
 */
using System.Reflection;
using BelraNo.Database;
using Microsoft.AspNetCore.Authorization;
using Microsoft.AspNetCore.Mvc;
using Microsoft.AspNetCore.Mvc.ApplicationModels;
using Microsoft.AspNetCore.Mvc.ApplicationParts;
using Microsoft.AspNetCore.Mvc.Controllers;
using Microsoft.Extensions.DependencyInjection;
using SqlSugar;

namespace BelraNo.Dataview;

/// <summary>
/// REST controller of a dataview, at api/{class name less "Dv"}; signed-in callers only.
/// </summary>
[Authorize]
public class DataviewApiController<T> : ControllerBase where T : BaseEntity, new()
{
    /// <summary>
    /// A new service is built on every access of this property; each action touches it once.
    /// </summary>
    protected DataviewService<T> Dataview => new(HttpContext.RequestServices.GetRequiredService<ISqlSugarClient>());

    [HttpGet]
    public virtual object List(int page = 1, int size = 20)
    {
        // GetPage clamps both arguments to at least 1, so page=0 and size=-5 read page 1 with one
        // row.
        var (items, total) = Dataview.GetPage(page, size);
        return new { Items = items, Total = total };
    }

    /// <summary>
    /// A missing row throws KeyNotFoundException instead of answering null.
    /// </summary>
    [HttpGet("{id}")]
    public virtual T Get(long id) => Dataview.Get(id) ?? throw new KeyNotFoundException($"数据 {id} 不存在");

    [HttpPost]
    public virtual long Add([FromBody] T item) => Dataview.Add(item);

    [HttpPut]
    public virtual void Update([FromBody] T item) => Dataview.Update(item);

    [HttpDelete("{id}")]
    public virtual void Delete(long id) => Dataview.Delete(id);
}

public static class DataviewMvcExtensions
{
    /// <summary>
    /// Adds a controller for every [Dataview] class of the assemblies that wants one and has no
    /// hand-written controller, and routes each at api/{class name less "Dv"}.
    /// </summary>
    public static IMvcBuilder AddDataviewControllers(this IMvcBuilder builder, params Assembly[] assemblies)
    {
        foreach (var assembly in assemblies)
        {
            builder.AddApplicationPart(assembly);
        }
        builder.ConfigureApplicationPartManager(manager => manager.FeatureProviders.Add(new DataviewControllerFeatureProvider(assemblies)));
        builder.AddMvcOptions(options => options.Conventions.Add(new DataviewControllerConvention()));
        return builder;
    }

    internal static Type DataviewTypeOf(Type controller)
    {
        for (var type = controller; type != null; type = type.BaseType)
        {
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(DataviewApiController<>))
            {
                return type.GetGenericArguments()[0];
            }
        }
        return null;
    }

    private class DataviewControllerFeatureProvider(Assembly[] assemblies) : IApplicationFeatureProvider<ControllerFeature>
    {
        public void PopulateFeature(IEnumerable<ApplicationPart> parts, ControllerFeature feature)
        {
            // feature.Controllers already holds what earlier providers found, so a hand-written
            // subclass of DataviewApiController<X> maps to X and X gets no generated controller.
            var handWritten = feature.Controllers.Select(c => DataviewTypeOf(c)).Where(t => t != null).ToHashSet();
            // Only public types carrying the attribute directly count, since inheritance is off; a
            // subclass of a dataview class needs its own [Dataview].
            var dataviews = assemblies.SelectMany(a => a.GetExportedTypes())
                .Where(t => t.GetCustomAttribute<DataviewAttribute>(false) is { CreateApiController: true } && !handWritten.Contains(t));
            foreach (var dataview in dataviews)
            {
                feature.Controllers.Add(typeof(DataviewApiController<>).MakeGenericType(dataview).GetTypeInfo());
            }
        }
    }

    private class DataviewControllerConvention : IControllerModelConvention
    {
        public void Apply(ControllerModel controller)
        {
            var dataview = DataviewTypeOf(controller.ControllerType);
            if (dataview == null)
            {
                return;
            }
            // The trailing "Dv" is trimmed, so OrderDv becomes controller Order at api/Order.
            var name = dataview.Name.EndsWith("Dv") ? dataview.Name[..^2] : dataview.Name;
            controller.ControllerName = name;
            // Only controller selectors without their own route get api/{name}, so a hand-written
            // controller with its own [Route] keeps it; action templates such as "{id}" append to
            // it.
            foreach (var selector in controller.Selectors.Where(s => s.AttributeRouteModel == null))
            {
                selector.AttributeRouteModel = new AttributeRouteModel(new RouteAttribute($"api/{name}"));
            }
        }
    }
}
