using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Tables;

/// <summary>
/// LoadableTableTemplate under the parameter names that the network drives list passes: the
/// column count as NumberOfColumns and the table's id as ColumnNames.
/// </summary>
public class LoadableTable<TItem> : LoadableTableTemplate<TItem>
{
    [Parameter]
    public int NumberOfColumns
    {
        get => ColumnCount;
        set => ColumnCount = value;
    }

    [Parameter]
    public string? ColumnNames
    {
        get => Id;
        set => Id = value;
    }
}
