/*
 * Immutable record pairing a download source with its destination, read through IFileToDownload;
 * record equality compares both private fields.
 */
using SelreDor.UI.Akka.ValueObject.Contract;

namespace SelreDor.UI.Akka.ValueObject
{
    public record FileToDownload : IFileToDownload
    {
        private readonly string source;
        private readonly string destination;

        /// <summary>
        /// Neither argument is checked, so null values are stored as given.
        /// </summary>
        public FileToDownload(string source, string destination)
        {
            this.source = source;
            this.destination = destination;
        }

        public string Source
        {
            get
            {
                return source;
            }
        }

        public string Destination
        {
            get
            {
                return destination;
            }
        }
    }
}
