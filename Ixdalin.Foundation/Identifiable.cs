/*
 * Base for objects that get an id at construction; the id cannot change afterward.
 */
using Ixdalin.Foundation.Traits;

namespace Ixdalin.Foundation;

[Serializable]
public abstract class Identifiable<TId> : IIdentifiable<TId>
{
    protected Identifiable(TId id)
    {
        Id = id;
    }

    public TId Id { get; }
}
