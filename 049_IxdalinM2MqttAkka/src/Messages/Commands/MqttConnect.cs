/*
 * Connect request carrying a client id and an optional user name and password, keyed by a
 * correlation id held in the base record.
 */
using Akka.Actor;
using Ixdalin.M2Mqtt.Akka.Messages.Contract;
using System;

namespace Ixdalin.M2Mqtt.Akka.Messages.Commands;

public partial record MqttConnect : MessageIdentifiable<Guid>
{
  

  public MqttConnect(Guid correlationId, string clientId, string? userName, string? password) : base(correlationId)
  {
    ArgumentNullException.ThrowIfNull(clientId, nameof(clientId));
    // Empty or whitespace ids also throw ArgumentNullException, so callers see one exception type.
    if(String.IsNullOrWhiteSpace(clientId))
      throw new ArgumentNullException();
    this.ClientId = clientId;
    this.UserName = userName;
    this.Password = password;
  }

  public string ClientId { get; }
  public string? UserName { get; }
  public string? Password { get; }
}
