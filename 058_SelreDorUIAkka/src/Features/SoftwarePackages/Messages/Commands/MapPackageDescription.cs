using System;

using SelreDor.UI.CrossCutting.Messages.Contract;

namespace SelreDor.UI.Akka.Features.SoftwarePackages.Messages.Commands;

public record MapPackageDescription: MessageIdentifiable<Guid>
{
	/// <summary>
	/// Initializes a new instance of the <see cref="MapPackageDescription"/> class.
	/// </summary>
	/// <param name="correlationId">The correlation identifier.</param>
	public MapPackageDescription(Guid correlationId, string content)
		: base(correlationId)
	{
		Content = content;
	}

	/// <summary>
	/// Starts a new correlation, so this message shares no identifier with any earlier one.
	/// </summary>
	public MapPackageDescription(string content)
		: this(Guid.NewGuid(), content)
	{
	}


	public string Content { get; }
}
