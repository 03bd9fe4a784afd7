/*
 * Builds the navigation bar by hand on the render tree, picking its links from the operation mode,
 * whether the EULA is accepted and how far system setup has got. OnInitialized reads the mode and
 * EULA state once, then subscribes to setup step changes and to every navigation. Each handler
 * updates the cached fields and asks for a re-render through InvokeAsync, which BuildRenderTree
 * then turns into links.
 */
using Akka.Hosting;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Authorization;
using Microsoft.AspNetCore.Components.Rendering;
using Microsoft.AspNetCore.Components.Routing;
using Serilog;
using SelreDor.UI.Akka.Features.OperationMode.Services;
using static SelreDor.UI.Domain.Enums;
using SelreDor.UI.Pages.Index.Services;
using SelreDor.UI.Pages.SystemSetup.Services;
using SelreDor.UI.Resources;

#pragma warning disable BL0006 // Do not use RenderTree types
namespace SelreDor.UI.Shared;

public class NavMenu : ComponentBase
{
	[Inject]
	public NavigationManager                    Navigation           { get; set; }
	[Inject]
	public IOperationModeService                OperationModeService { get; set; }
	[Inject]
	public IEulaAcceptanceService               EulaPersistence      { get; set; }
	[Inject]
	public ISystemSetupService                  SystemSetupService   { get; set; }

	private OperationModeStatus                  _opMode;
	private bool                                 _eulaAccepted;
	private bool                                 _showNetworkDrives;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "nav");
		builder.AddAttribute(1, "class", "d-flex mt-3");

		// Only the empty nav renders until the mode is defined and the EULA is accepted, and the
		// EULA flag is read once, in OnInitialized.
		if (OperationModeStatus.UNDEFINED != _opMode && _eulaAccepted)
		{
			// NONE shows the setup link, plus network drives once setup has moved past step 1. Any
			// other defined mode gets the package, network drive and portal links.
			if (OperationModeStatus.NONE != _opMode)
			{
				AddNavLink(builder, 2, "DipDetails", "dipDetailsMenuOption", NavMenuResource.Lbl_SofwarePackages);
				builder.AddMarkupContent(3, "\r\n            ");
				AddNavLink(builder, 4, "NetworkDrives", "networkFoldersMenuOption", NavMenuResource.Lbl_NetworkDrives);
				builder.AddMarkupContent(5, "\r\n            ");
				AddNavLink(builder, 6, "CloudConnector", "cloudConnectorMenuOption", NavMenuResource.Lbl_RemotePortalConnection);
			}
			else
			{
				AddNavLink(builder, 7, "SystemSetup", "operationModeMenuOption", NavMenuResource.Lbl_DivarIpSystemSetup);
				if (_showNetworkDrives)
				{
					AddNavLink(builder, 8, "NetworkDrives", "networkFoldersMenuOption", NavMenuResource.Lbl_NetworkDrives);
				}
			}

			AddNavLink(builder, 9, "About", "aboutMenuOption", NavMenuResource.Lbl_About);
		}

		builder.CloseElement();
	}

	/// <summary>
	/// Each link is wrapped in its own region, so its inner sequence numbers can restart at 0
	/// without clashing with the caller's numbers 2 to 9.
	/// </summary>
	private static void AddNavLink(RenderTreeBuilder builder, int sequence, string href, string id, string label)
	{
		builder.OpenRegion(sequence);
		builder.OpenComponent<NavLink>(0);
		builder.AddComponentParameter(1, "href", href);
		builder.AddComponentParameter(2, "Match", NavLinkMatch.All);
		builder.AddComponentParameter(3, "class", "nav-link");
		builder.AddComponentParameter(4, "id", id);
		builder.AddAttribute(5, "ChildContent", (RenderFragment)(content => content.AddContent(0, label)));
		builder.CloseComponent();
		builder.CloseRegion();
	}

	protected override void OnInitialized()
	{
		base.OnInitialized();
		_opMode           = OperationModeService.GetOperationMode();
		_eulaAccepted     = EulaPersistence.IsEulaAccepted();
		SystemSetupService.CurrentStepChanged += OnCurrentStepChanged;
		// The mode is read again on every navigation, so a mode set during system setup shows up
		// on the next page change.
		Navigation.LocationChanged += (_, _) =>
		{
			_opMode = OperationModeService.GetOperationMode();
			if (_opMode == OperationModeStatus.NONE)
			{
				_showNetworkDrives = SystemSetupService.CurrentStep > 1; //if current step is greater than 1 (current system setup already performed/skipped); show network links;
			}
			else if (OperationModeStatus.UNDEFINED != _opMode)
			{
				// Once a concrete mode is set, setup steps no longer change the menu, so the step
				// handler is detached and later navigations only refresh the mode.
				SystemSetupService.CurrentStepChanged -= OnCurrentStepChanged;;
			}

			// InvokeAsync runs the re-render on the component's dispatcher, because the event can
			// fire outside it.
			InvokeAsync(StateHasChanged);
		};
	}

	/// <summary>
	/// Applies the same rule as the navigation handler but ignores args and reads the service's
	/// CurrentStep: a step of 2 shows the network drives link and a step of 1 hides it.
	/// </summary>
	private void OnCurrentStepChanged(object? e, ushort args)
	{
		_showNetworkDrives = SystemSetupService.CurrentStep > 1;
		InvokeAsync(StateHasChanged);
	}
}
#pragma warning restore BL0006 // Do not use RenderTree types
