using System;
using System.Collections.Generic;
using System.Text;

using Ixdalin.CloudConnector.Akka.Messages.Contract;
using Ixdalin.Foundation;

namespace Ixdalin.CloudConnector.Akka.Messages.Events;

/// <summary>
/// Represents a cloud connector event.
/// </summary>
public record CloudConnectorNotification : MessageIdentifiable<Guid>
{
    /// <summary>
    /// Gets the topic for this notification event.
    /// </summary>
    public static readonly string TOPIC = nameof(CloudConnectorNotification);

    /// <summary>
    /// Status and data are each optional: the two-argument constructors leave the other one null.
    /// </summary>
    private readonly Enumeration status;

    private readonly object data;

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudConnectorNotification" /> record.
    /// </summary>
    /// <inheritdoc/>
    /// <param name="status">The status being event transmitted back.</param>
    /// <param name="data">The data transmitted through this event.</param>
    public CloudConnectorNotification(Guid correlationId, Enumeration status, object data) : base(correlationId)
    {
        // With the two-argument constructors, a literal null second argument binds to the status
        // overload because Enumeration is the more specific type, so data must be passed by name
        // to reach the other.
        this.Status = status;
        this.Data = data;
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudConnectorNotification" /> record.
    /// </summary>
    /// <inheritdoc/>
    /// <param name="status">The status being event transmitted back.</param>
    public CloudConnectorNotification(Guid correlationId, Enumeration status) : this(correlationId, status, null)
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="CloudConnectorNotification" /> record.
    /// </summary>
    /// <inheritdoc/>
    /// <param name="data">The data transmitted through this event.</param>
    public CloudConnectorNotification(Guid correlationId, object data) : this(correlationId, null, data)
    {
    }

    /// <summary>
    /// Gets the status transmitted through this event.
    /// </summary>
    public Enumeration Status
    {
        get
        {
            return this.status;
        }
        init
        {
            this.status = value;
        }
    }

    /// <summary>
    /// Gets the data transmitted through this event.
    /// </summary>
    public object Data
    {
        get
        {
            return this.data;
        }
        init
        {
            this.data = value;
        }
    }

    /// <inheritdoc/>
    public override string ToString()
    {
        // Overrides the base so the printed name is this type rather than MessageIdentifiable.
        StringBuilder stringBuilder = new StringBuilder();
        stringBuilder.Append("CloudConnectorNotification");
        stringBuilder.Append(" { ");
        if (PrintMembers(stringBuilder))
        {
            stringBuilder.Append(' ');
        }
        stringBuilder.Append('}');
        return stringBuilder.ToString();
    }

    /// <inheritdoc/>
    protected override bool PrintMembers(StringBuilder builder)
    {
        // The base prints CorrelationId and always returns true, so the separator is always added.
        if (base.PrintMembers(builder))
        {
            builder.Append(", ");
        }

        builder.Append("Status = ");
        builder.Append(this.Status);
        builder.Append(", Data = ");
        // StringBuilder appends nothing for null, so an empty notification prints as "Status = ,
        // Data = ".
        builder.Append(this.Data);
        return true;
    }

    /// <inheritdoc/>
    public override int GetHashCode()
    {
        // Multiply-and-add hash combine that relies on unchecked arithmetic wrapping on overflow;
        // data is hashed through its own GetHashCode.
        return ((base.GetHashCode() * -1521134295) + EqualityComparer<Enumeration>.Default.GetHashCode(this.status)) * -1521134295 + EqualityComparer<object>.Default.GetHashCode(this.data);
    }

    /// <inheritdoc/>
    public virtual bool Equals(CloudConnectorNotification other)
    {
        // Equal only when the concrete type, correlation id, status and data all match; data uses
        // its own Equals, so distinct objects without value equality never compare equal.
        return (ReferenceEquals(this, other) || (base.Equals(other) && EqualityComparer<Enumeration>.Default.Equals(this.status, other.status)) && EqualityComparer<object>.Default.Equals(this.data, other.data));
    }

    /// <summary>
    /// Copy constructor for record instances
    /// </summary>
    /// <param name="original">The record to copy values from</param>
    protected CloudConnectorNotification(CloudConnectorNotification original) : base(original)
    {
        // Used for with expressions; status and data are copied by reference.
        this.status = original.status;
        this.data = original.data;
    }
}
