/*
 * A batch of DMSCommand messages for one requester. The two-argument form leaves DMSInfo null and
 * is the form DMSActor stores. The three-argument form requires a non-null DMSInfo and is the form
 * DMSActor sends to the process child.
 */
using System;
using System.Collections.Generic;

using Ixdalin.Foundation;
using Ixdalin.Foundation.Akka.Commands;

namespace DMS.Akka.Messages.Commands;

[Serializable]
public sealed class DMSCommandSequence : Sequence<DMSCommand>
{
    public DMSCommandSequence(Guid requesterId, IEnumerable<DMSCommand> messages) : base(messages) =>
        RequesterId = requesterId;

    public DMSCommandSequence(Guid requesterId, IEnumerable<DMSCommand> messages, DMSInfo dmsInfo) :
        this(requesterId, messages) => DMSInfo = dmsInfo.ThrowIfNull(nameof(dmsInfo));

    public Guid RequesterId { get; }
    public DMSInfo DMSInfo { get; }
}
