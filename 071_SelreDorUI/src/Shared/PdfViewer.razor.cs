/*
 * Shows a PDF file inline by reading it into a base64 data URL for an object element, with the
 * toolbar turned off through the #toolbar=0 fragment.
 */
using System;
using System.IO;
using Microsoft.AspNetCore.Components;
using Microsoft.AspNetCore.Components.Rendering;

#pragma warning disable BL0006 // Do not use RenderTree types
namespace SelreDor.UI.Shared;

public class PdfViewer : ComponentBase
{
	[Parameter, EditorRequired]
	public string ReleaseNotesPath { get; set; }

	private string _content;

	protected override void BuildRenderTree(RenderTreeBuilder builder)
	{
		builder.OpenElement(0, "object");
		builder.AddAttribute(1, "data", "data:application/pdf;base64," + _content + "#toolbar=0");
		builder.AddAttribute(2, "type", "application/pdf");
		builder.AddAttribute(3, "width", "100%");
		builder.AddAttribute(4, "height", "99%");
		builder.AddAttribute(5, "title", "Embedded PDF Viewer");
		builder.CloseElement();
	}

	protected override void OnInitialized()
	{
		try
		{
			// The file is read once, on init. Any failure is swallowed and leaves _content null,
			// so the data URL has no payload.
			_content = Convert.ToBase64String(File.ReadAllBytes(ReleaseNotesPath));
		}
		catch { }
	}
}
#pragma warning restore BL0006 // Do not use RenderTree types
