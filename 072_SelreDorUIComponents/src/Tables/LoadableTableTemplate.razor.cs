using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Tables;

/// <summary>
/// A table that shows PlaceholderRows rows of ColumnCount placeholder cells while IsLoading is set
/// or no Items were given, and one RowTemplate row per item afterwards.
/// </summary>
public partial class LoadableTableTemplate<TItem> : ComponentBase
{
    [Parameter]
    public string? Id { get; set; }

    [Parameter]
    public string Class { get; set; } = string.Empty;

    [Parameter]
    public IEnumerable<TItem>? Items { get; set; }

    [Parameter]
    public bool IsLoading { get; set; }

    [Parameter]
    public int PlaceholderRows { get; set; } = 3;

    [Parameter]
    public int ColumnCount { get; set; } = 1;

    [Parameter]
    public RenderFragment? TableHeader { get; set; }

    [Parameter]
    public RenderFragment<TItem>? RowTemplate { get; set; }

    private bool Loading => IsLoading || Items is null;
}
