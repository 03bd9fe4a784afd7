/*
 * Command asking the mapper to validate a bucket, with empty paths selecting the local bucket.
 */
using Ixdalin.Scoop.Akka.Messages.Contract;
using System;

namespace Ixdalin.Scoop.Akka.Features.Manifest.Messages.Commands;


public record ValidateManifestsRepository(Guid CorrelationId, string RepositoryPath) : MessageIdentifiable<Guid>(CorrelationId);
