using Ixdalin.Ditto.Akka.Messages.Commands.Contract;

namespace Ixdalin.Ditto.Akka.Features.Thing.Messages.Commands;

/// <summary>
///     The Thing feature has operations like factory and hard reset, start and stop of subscription to needed features.
/// </summary>
/// <remarks>
///     Available fields are:<br />
///     <list type="bullet">
///         <item>
///             <term>CorrelationId</term>
///             <description>the correlationId</description>
///         </item>
///         <item>
///             <term>Content</term>
///             <description>content from the message</description>
///         </item>
///     </list>
/// </remarks>
public record MapRebootOperation(Guid correlationId, byte[] content) : MapFromDitto(correlationId, content);
