/*
 * Carries one dialog request's texts, optional extra content and optional element id from
 * ModalService.ShowAsync to the handler in ModalContainer.
 */
using Microsoft.AspNetCore.Components;

namespace SelreDor.UI.Components.Modals;

public sealed record ShowModalArgs
{
    public required string HeaderTitle { get; set; }

    public string BodyContent { get; set; }

    public required string AcceptButton { get; set; }

    public string BodyTitle { get; set; }

    public string CancelButton { get; set; }

    public RenderFragment? Content { get; set; }

    public string? Id { get; set; }
}
