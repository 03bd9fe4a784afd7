/*
 * Failure kinds for things search: API problem or failed search.
 */
namespace DMS.Akka
{
    public enum ThingError
    {
        ProblemWithSearchThingsApi,
        SearchThingsFailed
    }
}
