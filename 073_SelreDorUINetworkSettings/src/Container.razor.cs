/*
 * Renders the network settings page: a title, a subtitle, the NetworkSettings component, a
 * cascaded network-status fragment and two buttons. BuildRenderTree wraps all of it in two
 * cascading values, this container and the SettingsApplied callback, so descendants can receive
 * them without being passed parameters. Clicks are not handled here; each button raises
 * NextButtonClicked or RevertChangesButtonClicked on this instance for whoever subscribed through
 * the cascaded container. OnParametersSet hides the local-network-required alert once the parent
 * reports a connection.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Buttons;
using SelreDor.UI.NetworkSettings.Abstractions.Contracts;
using SelreDor.UI.Resources;

namespace SelreDor.UI.NetworkSettings
{
    public class Container : ComponentBase, INetworkSettingsContainer
    {
        [CascadingParameter(Name = "Stepper")]
        public required RenderFragment Stepper { get; set; }

        /// <summary>
        /// Matched by the cascade name "NetworkStatus" rather than by type, and rendered as is in
        /// the right-hand column of BuildContent.
        /// </summary>
        [CascadingParameter(Name = "NetworkStatus")]
        public required RenderFragment NetworkStatus { get; set; }

        [Parameter, EditorRequired]
        public EventCallback SettingsApplied { get; set; }

        [Parameter, EditorRequired]
        public bool LocalNetworkConnected { get; set; }

        [Inject]
        private IAlertService AlertService { get; set; } = default!;

        public event EventHandler RevertChangesButtonClicked = default!;

        public event EventHandler NextButtonClicked = default!;

        protected override void OnParametersSet()
        {
            base.OnParametersSet();

            // Only the connected case is handled; when the value is false, any alert that is
            // already showing stays as it is.
            if (LocalNetworkConnected)
            {
                AlertService.Hide(NetworkSettingsResource.LOCAL_NETWORK_REQUIRED);
            }
        }

        protected override void BuildRenderTree(RenderTreeBuilder builder)
        {
            // IsFixed true tells Blazor not to track the value for changes, so receivers get it
            // once and are not re-rendered when it is cascaded again.
            builder.OpenComponent<CascadingValue<Container>>(0);
            builder.AddComponentParameter(1, "Value", this);
            builder.AddComponentParameter(2, "IsFixed", true);
            // The callback cascade is nested inside the container cascade, so BuildContent and
            // everything it renders can receive both values.
            builder.AddComponentParameter(3, "ChildContent", (RenderFragment)(callbackBuilder =>
            {
                callbackBuilder.OpenComponent<CascadingValue<EventCallback>>(4);
                callbackBuilder.AddComponentParameter(5, "Value", SettingsApplied);
                callbackBuilder.AddComponentParameter(6, "IsFixed", true);
                // Sequence numbers carry on from 8 in BuildContent so that every number in this
                // component stays unique and stable, which the renderer's diffing relies on.
                callbackBuilder.AddComponentParameter(7, "ChildContent", (RenderFragment)BuildContent);
                callbackBuilder.CloseComponent();
            }));
            builder.CloseComponent();
        }

        private void BuildContent(RenderTreeBuilder builder)
        {
            builder.OpenElement(8, "div");
            builder.AddAttribute(9, "class", "row d-flex");

            builder.OpenElement(10, "h1");
            builder.AddAttribute(11, "class", "h1--header-space col-12 my-0");
            builder.AddContent(12, NetworkSettingsResource.NETWORK_SETTINGS_TITLE);
            builder.CloseElement();
            builder.AddMarkupContent(13, "\r\n            ");

            builder.OpenElement(14, "div");
            builder.AddAttribute(15, "class", "col-12 mb-4");
            builder.AddContent(16, NetworkSettingsResource.NETWORK_SETTINGS_SUBTITLE);
            builder.CloseElement();
            builder.AddMarkupContent(17, "\r\n            ");

            builder.OpenElement(18, "div");
            builder.AddAttribute(19, "class", "col-12 col-xl-8");
            builder.OpenComponent<Components.NetworkSettings>(20);
            builder.CloseComponent();
            builder.CloseElement();
            builder.AddMarkupContent(21, "\r\n            ");

            builder.OpenElement(22, "div");
            builder.AddAttribute(23, "class", "col-12 col-xl-3 ms-auto mt-4 mt-xl-0");
            builder.AddContent(24, NetworkStatus);
            builder.CloseElement();
            builder.AddMarkupContent(25, "\r\n            ");

            builder.OpenElement(26, "div");
            builder.AddAttribute(27, "class", "d-flex align-self-end justify-content-end gap-3 py-5 pt-xl-0");

            builder.OpenComponent<Button>(28);
            builder.AddComponentParameter(29, "Text", NetworkSettingsResource.NEXT);
            // Creating the callback with this as receiver makes Blazor re-render this component
            // after the click, once the event handlers have run.
            builder.AddComponentParameter(30, "OnClicked", EventCallback.Factory.Create(this, () =>
            {
                NextButtonClicked?.Invoke(this, EventArgs.Empty);
            }));
            builder.CloseComponent();
            builder.AddMarkupContent(31, "\r\n                ");

            builder.OpenComponent<Button>(32);
            builder.AddComponentParameter(33, "Text", NetworkSettingsResource.REVERT_CHANGES);
            builder.AddComponentParameter(34, "Type", Button.ButtonType.Secondary);
            builder.AddComponentParameter(35, "OnClicked", EventCallback.Factory.Create(this, () =>
            {
                // The null-conditional call means a click with no subscribers does nothing.
                RevertChangesButtonClicked?.Invoke(this, EventArgs.Empty);
            }));
            builder.CloseComponent();

            builder.CloseElement();
            builder.CloseElement();
        }
    }
}
