/*
 * Exercises the shared UI components with bUnit, one component or service per test. The
 * constructor fills the test context's services, and each test renders a component (tables,
 * inputs, stepper, alert and modal containers) or resolves a service from that container. It then
 * drives the component with changes and clicks, and asserts on the markup or on the values its
 * callbacks hand back. The alert service, modal service and component bus come from the same
 * container the rendered containers use, so whatever a test raises through a service shows up in
 * the rendered component. xUnit builds a new instance for each test, so no test shares rendered
 * state with another.
 */
using Microsoft.AspNetCore.Components;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using SelreDor.UI.Components.Alerts;
using SelreDor.UI.Components.Configurations;
using SelreDor.UI.Components.Inputs;
using SelreDor.UI.Components.Messaging;
using SelreDor.UI.Components.Modals;
using SelreDor.UI.Components.Models;
using SelreDor.UI.Components.Steppers;
using SelreDor.UI.Components.Tables;
using SelreDor.UI.Resources;

namespace UIComponents.Tests;

public class ComponentsTests : BunitContext
{
    public ComponentsTests()
    {
        // Registers the components' services with an empty configuration, so no settings section
        // supplies them any values.
        Services.AddSelreDorUIComponents(new ConfigurationBuilder().Build());
        // Loose mode answers any JavaScript interop call with a default result instead of failing,
        // so components that call into JavaScript render without per-call set-up.
        JSInterop.Mode = JSRuntimeMode.Loose;
    }

    [Fact]
    public void LoadableTableTemplate_shows_placeholder_rows_while_loading_and_the_item_rows_after()
    {
        // Writes each item into a single cell, so the cells can later be read back in item order.
        RenderFragment<string> row = item => builder =>
        {
            builder.OpenElement(0, "td");
            builder.AddContent(1, item);
            builder.CloseElement();
        };

        var cut = Render<LoadableTableTemplate<string>>(p => p
            .Add(x => x.Items, new[] { "first", "second" })
            .Add(x => x.IsLoading, true)
            .Add(x => x.PlaceholderRows, 5)
            .Add(x => x.ColumnCount, 3)
            .Add(x => x.RowTemplate, row));

        // Five placeholder rows, each with one loading placeholder per column: 5 × 3 = 15
        // placeholders.
        Assert.Equal(5, cut.FindAll("tbody tr.placeholder-row").Count);
        Assert.Equal(15, cut.FindAll("tbody td .placeholder-loading").Count);

        // Renders again with only IsLoading changed; the other parameters keep the values set
        // above.
        cut.Render(p => p.Add(x => x.IsLoading, false));

        Assert.Empty(cut.FindAll("tr.placeholder-row"));
        Assert.Equal(new[] { "first", "second" }, cut.FindAll("tbody td").Select(x => x.TextContent));
    }

    [Fact]
    public void LoadableTableTemplate_without_items_is_loading()
    {
        // Sets neither Items nor IsLoading, yet placeholders still show: a missing item list
        // counts as loading.
        var cut = Render<LoadableTableTemplate<string>>(p => p.Add(x => x.PlaceholderRows, 2));

        Assert.Equal(2, cut.FindAll("tr.placeholder-row").Count);
    }

    [Fact]
    public void FieldState_raises_ValueChanged_only_for_a_new_value_and_ClearError_resets_the_error()
    {
        var field = new FieldState<string>("10.0.0.1") { ErrorMessage = NetworkSettingsResource.INVALID_IP_ADDRESS };
        var changes = new List<string>();
        field.ValueChanged += (_, value) => changes.Add(value);

        field.Value = "10.0.0.1";
        field.Value = "10.0.0.2";
        var shown = Render<InputText>(p => p.Add(x => x.Id, "ip").Add(x => x.ErrorMessage, field.ErrorMessage));
        field.ClearError();
        var cleared = Render<InputText>(p => p.Add(x => x.Id, "ip").Add(x => x.ErrorMessage, field.ErrorMessage));

        Assert.Equal(new[] { "10.0.0.2" }, changes);
        Assert.Equal("The IP address is not valid.", shown.Find("#ip-error").TextContent);
        Assert.Empty(cleared.FindAll("#ip-error"));
    }

    [Fact]
    public void InputNumber_brings_an_entry_outside_its_bounds_to_the_nearest_bound()
    {
        var values = new List<int>();
        var cut = Render<InputNumber>(p => p
            .Add(x => x.MinNumber, 0)
            .Add(x => x.MaxNumber, 23)
            .Add(x => x.ValueChanged, (int v) => values.Add(v)));

        // 30 lies above the maximum of 23 and becomes 23; -4 becomes 0; 7 is inside the bounds and
        // passes unchanged.
        cut.Find("input").Change("30");
        cut.Find("input").Change("-4");
        cut.Find("input").Change("7");
        // Not a number: the test expects the last accepted value, 7, to be raised again.
        cut.Find("input").Change("seven");

        Assert.Equal(new[] { 23, 0, 7, 7 }, values);
    }

    [Fact]
    public void InputSelect_hands_back_the_option_whose_value_was_chosen()
    {
        TimeZoneInfo chosen = null;
        var zones = new[] { TimeZoneInfo.CreateCustomTimeZone("A", TimeSpan.Zero, "Zone A", "Zone A"),
                            TimeZoneInfo.CreateCustomTimeZone("B", TimeSpan.FromHours(1), "Zone B", "Zone B") };
        // Option values are the zones' Ids, so choosing "B" in the select must map back to the
        // zone object with that Id.
        var cut = Render<InputSelect<TimeZoneInfo>>(p => p
            .Add(x => x.Options, zones)
            .Add(x => x.Value, zones[0])
            .Add(x => x.OptionValueSelector, z => z.Id)
            .Add(x => x.OptionTextSelector, z => z.DisplayName)
            .Add(x => x.ValueChanged, (TimeZoneInfo z) => chosen = z));

        Assert.True(cut.Find("option[value=A]").HasAttribute("selected"));

        cut.Find("select").Change("B");

        // Same, not Equal: the exact instance from Options must be handed back.
        Assert.Same(zones[1], chosen);
    }

    [Fact]
    public void Stepper_goes_back_to_an_earlier_step_but_not_forward()
    {
        var selected = new List<string>();
        var cut = Render<Stepper>(p => p
            .Add(x => x.Steps, new List<string> { "Network", "Time", "Software" })
            .Add(x => x.StepSelected, "Time")
            .Add(x => x.StepSelectedChanged, (string s) => selected.Add(s)));

        // Step 2 comes after the selected step 1 ("Time"), so this click raises nothing; step 0
        // comes before it and is raised.
        cut.Find("#step-2").Click();
        cut.Find("#step-0").Click();

        Assert.Equal(new[] { "Network" }, selected);
        // StepSelected is never fed back from the callback, so the component itself marks the
        // clicked earlier step as active.
        Assert.Contains("active", cut.Find("#step-0").ClassList);
    }

    [Fact]
    public void AlertContainer_shows_what_the_alert_service_raises_until_that_message_is_hidden()
    {
        var alerts = Services.GetRequiredService<IAlertService>();
        var cut = Render<AlertContainer>();

        alerts.ShowError("Disk full");
        cut.WaitForAssertion(() => Assert.Equal("Disk full", cut.Find("#alert-container-banner span").TextContent));
        Assert.Contains("style-error", cut.Find("#alert-container-banner").ClassList);

        // Hiding a message that is not shown leaves the current banner in place.
        alerts.Hide("Other message");
        cut.WaitForAssertion(() => Assert.Single(cut.FindAll("#alert-container-banner")));

        alerts.Hide("Disk full");
        cut.WaitForAssertion(() => Assert.Empty(cut.FindAll("#alert-container-banner")));
    }

    [Fact]
    public async Task AlertContainer_keeps_an_error_shown_after_the_timeout_of_an_earlier_timed_success()
    {
        var alerts = Services.GetRequiredService<IAlertService>();
        var cut = Render<AlertContainer>();

        alerts.ShowTimedSuccess("Settings saved");
        cut.WaitForAssertion(() => Assert.Equal("Settings saved", cut.Find("#alert-container-banner span").TextContent));
        alerts.ShowError("Disk full");
        cut.WaitForAssertion(() => Assert.Equal("Disk full", cut.Find("#alert-container-banner span").TextContent));

        // Past the timed alert's five seconds: the error stays until it is hidden.
        await Task.Delay(TimeSpan.FromSeconds(6));

        Assert.Equal("Disk full", Assert.Single(cut.FindAll("#alert-container-banner span")).TextContent);
    }

    /// <summary>
    /// A message type of the test's own, used to check that the bus dispatches by type.
    /// </summary>
    private sealed record DriveFound(string Path) : IMessage;

    [Fact]
    public void ModalContainer_shows_the_dialog_that_the_answer_to_the_dialog_before_opens()
    {
        var cut = Render<ModalContainer>();
        var service = Services.GetRequiredService<ModalService>();
        Task<bool>? second = null;
        // Runs on the renderer's dispatcher and is not awaited. The first ShowAsync completes only
        // once its dialog is answered, and the second dialog is opened from that continuation.
        cut.InvokeAsync(async () =>
        {
            if (await service.ShowAsync(new ShowModalArgs { HeaderTitle = "First", AcceptButton = "Next" }))
            {
                second = service.ShowAsync(new ShowModalArgs { HeaderTitle = "Second", AcceptButton = "Done" });
            }
        });

        cut.FindAll("button").First(button => button.TextContent.Contains("Next")).Click();
        cut.WaitForAssertion(() => Assert.Contains("Second", cut.Markup));
        cut.FindAll("button").First(button => button.TextContent.Contains("Done")).Click();
        // Checked at once, with no wait, right after the Done click.
        Assert.True(second!.IsCompletedSuccessfully && second.Result);
    }

    [Fact]
    public async Task ComponentBus_hands_a_published_message_to_the_subscribers_of_its_type()
    {
        var bus = Services.GetRequiredService<IComponentBus>();
        var received = new TaskCompletionSource<DriveFound>();
        // TrySetResult, so a repeated delivery cannot throw from inside the subscriber.
        bus.Subscribe<DriveFound>(message => received.TrySetResult(message));

        bus.Publish(new DriveFound(@"\\server\share"));

        // The five-second bound makes an undelivered message fail the test instead of hanging it.
        Assert.Equal(@"\\server\share", (await received.Task.WaitAsync(TimeSpan.FromSeconds(5))).Path);
    }
}
