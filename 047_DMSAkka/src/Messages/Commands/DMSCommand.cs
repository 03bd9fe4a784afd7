/*
 * A command for a Guid requester and a DMSCommandType that adds an id, a URL, a username and a
 * password character array. The shorter constructors fill the missing values with empty strings
 * and an empty array, so none of them is null. Equality is inherited and ignores these four
 * values.
 */
using System;

namespace DMS.Akka.Messages.Commands;

public sealed class DMSCommand : DMSCommand<Guid, DMSCommandType>
{
    public DMSCommand(Guid requesterId, DMSCommandType command) : base(requesterId, command) =>
        (Id, Url, Username, Password) = (string.Empty, string.Empty, string.Empty, Array.Empty<char>());

    public DMSCommand(Guid requesterId, DMSCommandType command, string id) : base(requesterId, command) =>
        (Id, Url, Username, Password) = (id, string.Empty, string.Empty, Array.Empty<char>());

    public DMSCommand(Guid requesterId, DMSCommandType command, string id, string url, string username,
        char[] password) :
        base(requesterId, command) =>
        (Id, Url, Username, Password) = (id, url, username, password);

    public string Id { get; }
    public string Url { get; }
    public string Username { get; }
    public char[] Password { get; }
}
