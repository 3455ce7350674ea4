using BlazorComponent;
using BelraNo.Blazor.MsAppClient.Components;
using BelraNo.Blazor.MsAppClient.Data;
using BelraNo.Blazor.MsAppClient.Data.Enums;
using BelraNo.Blazor.MsAppClient.DataModels;
using Masa.Blazor;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Web;

namespace BelraNo.Blazor.MsAppClient.Layouts;

[BlazorAppLayoutComponent]
public partial class MsAppMainLayout
{
	/// <summary>
	/// Gets or sets the menu drawer switch.
	/// </summary>
	/// <value>The menu drawer switch.</value>
	private bool? MenuDrawerSwitch { get; set; }

	[Inject]
	private IMsAppClientService AppClient { get; set; } = null!;

	[Inject]
	MasaBlazor MasaBlazor { get; set; } = null!;

	/// <summary>
	/// Gets or sets the state of the authentication.
	/// </summary>
	/// <value>The state of the authentication.</value>
	[CascadingParameter]
	private Task<AuthenticationState>? AuthenticationState { get; set; }

	/// <summary>
	/// Gets or sets a value indicating whether this instance is authenticated.
	/// </summary>
	/// <value><c>true</c> if this instance is authenticated; otherwise, <c>false</c>.</value>
	private bool IsAuthenticated { get; set; } = false;

	/// <summary>
	/// Gets the main padding left.
	/// </summary>
	/// <value>The main padding left.</value>
	private StringNumber MainPaddingLeft
	{
		get
		{
			// Must match the drawer width in the markup: 220px when the selected module has
			// sub-items (rail plus sub-menu), 56px for the icon rail alone, 0px on mobile or when
			// signed out, since no drawer is drawn then.
			return IsAuthenticated ? (MasaBlazor.Breakpoint.Mobile ? "0px" : ((CurrentAppModuleNode?.Items?.Any()==true) ? "220px" : "56px")) : "0px";
		}
	}

	/// <summary>
	/// Gets or sets the selected application module identifier.
	/// </summary>
	/// <value>The selected application module identifier.</value>

	private StringNumber? SelectedAppModuleId { get; set; }

	/// <summary>
	/// Selected entry in the module's sub-menu, tracked apart from SelectedAppModuleId.
	/// </summary>
	private StringNumber? SelectedMenuId { get; set; }

	/// <summary>
	/// Gets the menus.
	/// </summary>
	/// <value>The menus.</value>
	protected IEnumerable<MenuNode>? Menus { get; set; }

	#region MenuType

	/// <summary>
	/// Gets the current menu node.
	/// </summary>
	/// <value>The current menu node.</value>
	protected MenuNode? CurrentAppModuleNode
	{
		get
		{
			MenuNode? node = null;
			if (Menus != null && SelectedAppModuleId != null)
			{
				// Searches every top-level menu in order and takes the first match, so a duplicate
				// id resolves to the node in the earliest menu.
				node = Menus
					.Select(menu => menu.FindById($"{SelectedAppModuleId}"))
					.OfType<MenuNode>()
					.FirstOrDefault();
			}
			return node;
		}
	}

	/// <summary>
	/// Gets the current menu node.
	/// </summary>
	/// <value>The current menu node.</value>
	protected MenuNode? CurrentMenuNode
	{
		get
		{
			MenuNode? node = null;
			if (Menus != null && SelectedMenuId != null)
			{
				node = Menus
					.Select(menu => menu.FindById($"{SelectedMenuId}"))
					.OfType<MenuNode>()
					.FirstOrDefault();
			}
			return node;
		}
	}

	/// <summary>
	/// Gets or sets the application menus.
	/// </summary>
	/// <value>The application menus.</value>
	public required IEnumerable<MenuNode> AppModuleMenus { get; set; }

	/// <summary>
	/// Gets or sets the developer menus.
	/// </summary>
	/// <value>The developer menus.</value>
	public required IEnumerable<MenuNode> DevMenus { get; set; }

	/// <summary>
	/// Gets or sets the system menus.
	/// </summary>
	/// <value>The system menus.</value>
	public required IEnumerable<MenuNode> SysMenus { get; set; }
	#endregion

	/// <summary>
	/// Called when [initialized asynchronous].
	/// </summary>
	protected override async Task OnInitializedAsync()
	{
		Menus = AppClient.GetAppMenus();
		// Every type other than DEV and SYSTEM goes to the main rail, so the three lists never
		// overlap and a new menu type lands here.
		AppModuleMenus= Menus.Where(item => item.Type != MsMenuEnum.DEV && item.Type != MsMenuEnum.SYSTEM);
		DevMenus = Menus.Where(item => item.Type == MsMenuEnum.DEV);
		SysMenus = Menus.Where(item => item.Type == MsMenuEnum.SYSTEM);
		if (AuthenticationState != null)
		{
			// The drawer is hidden until this completes; IsAuthenticated stays false when no
			// authentication state is cascaded.
			var state = await AuthenticationState;
			IsAuthenticated = state.User.Identity?.IsAuthenticated ?? false;
		}
	}

	/// <summary>
	/// Switch menu drawer handle.
	/// </summary>
	/// <returns>Task.</returns>
	private Task MenuDrawerSwitchHandle()
	{
		// A null switch stays null, so the toggle has no effect until the drawer reports a value
		// through ValueChanged; after that each click flips it.
		MenuDrawerSwitch = MenuDrawerSwitch is null ? null : !MenuDrawerSwitch;
		StateHasChanged();
		return Task.CompletedTask;
	}
}
