using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;
using SelreDor.UI.About.ViewModels;

namespace SelreDor.UI.About;

/// <summary>
/// The About page's content: the DIVAR IP's details, its operating system, the installed System Management version
/// and the operation mode the page hands in. Each view model fills in as its actor answers, and the view follows.
/// </summary>
public class Container : ComponentBase, IDisposable
{
    [Parameter]
    public string OperationMode { get; set; } = string.Empty;

    [Inject]
    private IDivarIPDetailsViewModel DivarIPDetails { get; set; }

    [Inject]
    private IOperatingSystemDetailsViewModel OperatingSystemDetails { get; set; }

    [Inject]
    private ISelreDorDetailsViewModel SelreDorDetails { get; set; }

    protected override void OnInitialized()
    {
        DivarIPDetails.PropertyChanged += OnPropertyChanged;
        OperatingSystemDetails.PropertyChanged += OnPropertyChanged;
        SelreDorDetails.PropertyChanged += OnPropertyChanged;
    }

    // The view models raise their events from actor and task threads, so the re-render goes through InvokeAsync.
    private void OnPropertyChanged(object? sender, EventArgs e) => InvokeAsync(StateHasChanged);

    protected override void BuildRenderTree(RenderTreeBuilder builder)
    {
        builder.OpenElement(0, "div");
        builder.AddAttribute(1, "id", "about");
        Section(builder, 10, "about-divar-ip", "DIVAR IP",
            ("Computer name", DivarIPDetails.ComputerName),
            ("Family name", DivarIPDetails.FamilyName),
            ("Commercial type number", DivarIPDetails.CommercialTypeNumber),
            ("Serial number", DivarIPDetails.SerialNumber),
            ("Operation mode", OperationMode));
        Section(builder, 20, "about-operating-system", "Operating system",
            ("Operating system", string.Join(" / ", OperatingSystemDetails.OperativeSystem ?? [])),
            ("Edition", OperatingSystemDetails.Edition),
            ("Version", OperatingSystemDetails.Version),
            ("Build number", OperatingSystemDetails.BuildNumber),
            ("Install date", OperatingSystemDetails.InstallDate));
        Section(builder, 30, "about-system-management", "System Management",
            ("Version", SelreDorDetails.Version));
        builder.CloseElement();
    }

    private static void Section(RenderTreeBuilder builder, int sequence, string id, string title, params (string Label, string Value)[] rows)
    {
        builder.OpenRegion(sequence);
        builder.OpenElement(0, "section");
        builder.AddAttribute(1, "id", id);
        builder.AddAttribute(2, "class", "mb-4");
        builder.OpenElement(3, "h5");
        builder.AddAttribute(4, "class", "fw-bold");
        builder.AddContent(5, title);
        builder.CloseElement();
        builder.OpenElement(6, "dl");
        foreach (var (label, value) in rows)
        {
            builder.OpenElement(7, "dt");
            builder.AddContent(8, label);
            builder.CloseElement();
            builder.OpenElement(9, "dd");
            builder.AddContent(10, value);
            builder.CloseElement();
        }
        builder.CloseElement();
        builder.CloseElement();
        builder.CloseRegion();
    }

    public void Dispose()
    {
        DivarIPDetails.PropertyChanged -= OnPropertyChanged;
        OperatingSystemDetails.PropertyChanged -= OnPropertyChanged;
        SelreDorDetails.PropertyChanged -= OnPropertyChanged;
        // Made for this page (transient): its bus subscription ends with it. The device details are the application's.
        OperatingSystemDetails.Dispose();
    }
}
