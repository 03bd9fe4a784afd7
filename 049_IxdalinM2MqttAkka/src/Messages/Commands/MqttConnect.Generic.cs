using Ixdalin.Foundation;

namespace Ixdalin.M2Mqtt.Akka.Messages.Commands
{

  public record MqttConnect<TId> : MqttCommand<TId>
  {
    private readonly string clientId;
    private readonly string? userName;
    private readonly string? password;

    /// <summary>
    /// Only clientId is checked; user name and password may each be null, so a password without a
    /// user name is accepted.
    /// </summary>
    public MqttConnect(TId commandId, string clientId, string? userName, string? password) : base(commandId)
    {
      this.clientId = clientId.ThrowIfNullOrEmpty(nameof(clientId));
      this.userName = userName;
      this.password = password;
    }

    public string ClientId => clientId;

    public string? UserName => userName;

    public string? Password => password;
  }

  /// <summary>
  /// The older members of MqttConnect: a connect made without an id gets a new one, which is also its CommandId,
  /// so the MqttConnected reply carries it back.
  /// </summary>
  public partial record MqttConnect : IMqttCommand<Guid>
  {
    public MqttConnect(string clientId, string? userName, string? password) : this(Guid.NewGuid(), clientId, userName, password)
    {
    }

    public Guid CommandId => CorrelationId;
  }
}
