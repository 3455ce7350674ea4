/*
 * Tree node for the navigation menu. AppendChildren sets each child's Parent, so Root and
 * GetBreadcrumbItems can walk upward while the Find methods search downward depth-first and return
 * the first match in child order. MatchPattern joins the route templates of the node and all its
 * descendants into one "|"-separated string, with placeholders turned into wildcards.
 */
using BlazorComponent;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using System.Text.RegularExpressions;

namespace BelraNo.Blazor.MsAppClient.DataModels;

public class MenuNode
{
    /// <summary>
    /// ID
    /// </summary>
    public string Id { get; set; }

    /// <summary>
    /// 父节点ID
    /// </summary>
    public string ParentId { get; set; }

    /// <summary>
    /// 父节点
    /// </summary>
    public MenuNode Parent { get; set; }

    public MsMenuEnum Type { get; set; }

    /// <summary>
    /// 根节点
    /// </summary>
    public MenuNode Root
    {
        get
        {
            MenuNode node = this;
            while (node.Parent != null)
            {
                node = node.Parent;
            }

            return node;
        }
    }

    /// <summary>
    /// 地址
    /// </summary>
    public string Url { get; set; }

    /// <summary>
    /// 地址匹配
    /// </summary>
    public IEnumerable<string> RouteTemplates { get; set; } = Enumerable.Empty<string>();

    /// <summary>
    /// 节点标题
    /// </summary>
    public string Title { get; set; }

    /// <summary>
    /// 节点图标
    /// </summary>
    public string Icon { get; set; }

    /// <summary>
    /// 子节点列表
    /// </summary>
    public IEnumerable<MenuNode> Items { get; set; } = Enumerable.Empty<MenuNode>();

    /// <summary>
    /// 获取第一个URL不为空的节点
    /// </summary>
    public string GetFirstNodeUrl()
    {
        // Depth first: this node's URL, else the first one found under its children in order.
        return string.IsNullOrEmpty(Url) ? Items.Select(item => item.GetFirstNodeUrl()).FirstOrDefault(url => !string.IsNullOrEmpty(url)) : Url;
    }

    /// <summary>
    /// 匹配的Url
    /// </summary>
    private IEnumerable<string> GetContainUrls()
    {
        var routes = new List<string>();

        RouteTemplates.ForEach(route =>
        {
            string wildcardRoute = Regex.Replace(route, @"(\{.+?\})", "*");
            if (!routes.Contains(wildcardRoute))
            {
                routes.Add(wildcardRoute);
            }
        });

        // Descendant patterns come after this node's own, skipping duplicates, so the order
        // follows a preorder walk.
        foreach (var item in Items)
        {
            foreach (string url in item.GetContainUrls())
            {
                if (!routes.Contains(url))
                {
                    routes.Add(url);
                }
            }
        }

        return routes;
    }

    /// <summary>
    /// 匹配的Url
    /// </summary>
    public string MatchPattern => string.Join("|", GetContainUrls()) ?? "";

    /// <summary>
    /// 添加子菜单
    /// </summary>
    /// <param name="nodes"></param>
    public MenuNode AppendChildren(params MenuNode[] nodes)
    {
        foreach (var item in nodes)
        {
            // Setting Parent here is what lets Root and GetBreadcrumbItems walk up; nodes placed
            // in Items by assigning it directly get no parent link.
            item.Parent = this;
            // Items is extended once per child, so children keep the order they were passed in.
            Items = Items.Concat(new[] { item });
        }
        return this;
    }

    /// <summary>
    /// 根据ID查找菜单
    /// </summary>
    /// <param name="id"></param>
    public MenuNode FindById(string id)
    {
        MenuNode menu = null;
        // Preorder search: this node is checked before its children, and the first subtree that
        // returns a match wins.
        if (Id == id)
        {
            menu = this;
        }
        else
        {
            foreach (var item in Items)
            {
                var target = item.FindById(id);
                if (target != null)
                {
                    menu = target;
                    break;
                }
            }
        }
        return menu;
    }

    /// <summary>
    /// 根据URL查找菜单
    /// </summary>
    /// <param name="url"></param>
    public MenuNode FindByUrl(string url)
    {
        MenuNode menu = null;
        // A node matches only if it has its own Url. That Url is prefixed with the configured
        // BasePath and normalized by ToWebAccessPath before being compared exactly with url.
        if (!string.IsNullOrEmpty(Url) && $"/{SysaLio.GetOptions<MsAppClientSettingsOptions>()!.BasePath}/{Url}".ToWebAccessPath() == url)
        {
            menu = this;
        }
        else
        {
            foreach (var item in Items)
            {
                var target = item.FindByUrl(url);
                if (target != null)
                {
                    menu = target;
                    break;
                }
            }
        }
        return menu;
    }

    /// <summary>
    /// 根据RouteTemplate查找菜单
    /// </summary>
    /// <param name="routeTemplate"></param>
    public MenuNode FindByRouteTemplate(string routeTemplate)
    {
        MenuNode menu = null;
        // Compares against the raw templates, not the wildcard forms that MatchPattern produces.
        if (RouteTemplates.Contains(routeTemplate))
        {
            menu = this;
        }
        else
        {
            foreach (var item in Items)
            {
                var target = item.FindByRouteTemplate(routeTemplate);
                if (target != null)
                {
                    menu = target;
                    break;
                }
            }
        }
        return menu;
    }

    /// <summary>
    /// 获取菜单路径
    /// </summary>
    public List<(string Title, string Url)> GetBreadcrumbItems()
    {
        MenuNode node = this;
        // Starts with this node and inserts each ancestor at the front, so the list runs from the
        // root down to this node. Each entry's URL comes from GetFirstNodeUrl and may be null when
        // no node in that subtree has a URL.
        List<(string Title, string Url)> breadcrumbItems = new List<(string Title, string Url)>
        {
            (Title, GetFirstNodeUrl())
        };
        while (node != null && node.Parent != null)
        {
            node = node.Parent;
            breadcrumbItems.Insert(0, (node.Title, node.GetFirstNodeUrl()));
        }
        return breadcrumbItems;
    }
}
