/*
 * A request to map DMS things for one requester, which DMSActor receives from the event stream.
 */
using System;

namespace DMS.Akka.Messages.Commands;

public sealed record MapDMSInfo(Guid RequesterId);
