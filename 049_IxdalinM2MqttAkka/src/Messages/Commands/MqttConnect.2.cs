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
}
