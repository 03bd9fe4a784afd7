/*
 * Carries a device's type, model, operation mode and named operation system details as a message
 * tied to the correlation Guid handed to the base MessageIdentifiable. The constructor stores each
 * value exactly as passed, with no null checks, so the dictionary instance is shared with the
 * caller.
 */
using Ixdalin.BelraRo.Akka.Features.Software.DTOs;
using Ixdalin.BelraRo.Akka.Messages.Contract;

namespace Ixdalin.BelraRo.Akka.Features.Software.Messages.Events;

public record MappedDeviceOperationStatus : MessageIdentifiable<Guid>
{
  private readonly DeviceType _type;
  private readonly string _deviceModel;
  private readonly string _operationMode;
  /// <summary>
  /// Record equality compares this field by reference, so two messages built from different
  /// dictionaries with the same entries are not equal.
  /// </summary>
  private readonly IReadOnlyDictionary<string, OperationSystemDetails> _operationSystems;

  public MappedDeviceOperationStatus(Guid CorrelationId, DeviceType Type, string DeviceModel, string OperationMode,
    IReadOnlyDictionary<string, OperationSystemDetails> OperationSystems) : base(CorrelationId)
  {
    _type = Type;
    _deviceModel = DeviceModel;
    _operationMode = OperationMode;
    _operationSystems = OperationSystems;
  }

  public DeviceType Type
  {
    get => _type;
    // The init accessors let a with expression replace a value on the copy.
    init => _type = value;
  }

  public string DeviceModel
  {
    get => _deviceModel;
    init => _deviceModel = value;
  }

  public string OperationMode
  {
    get => _operationMode;
    init => _operationMode = value;
  }

  public IReadOnlyDictionary<string, OperationSystemDetails> OperationSystems
  {
    get => _operationSystems;
    init => _operationSystems = value;
  }

  public void Deconstruct(out Guid CorrelationId, out DeviceType Type, out string DeviceModel, out string OperationMode,
    out IReadOnlyDictionary<string, OperationSystemDetails> OperationSystems)
  {
    CorrelationId = this.CorrelationId;
    Type = this.Type;
    DeviceModel = this.DeviceModel;
    OperationMode = this.OperationMode;
    OperationSystems = this.OperationSystems;
  }

  public static readonly string TOPIC = nameof(MappedDeviceOperationStatus);
}
