/*
 * Abstract base of every feature payload, written as a definition list plus a properties block
 * that derived constructors fill.
 */
using Newtonsoft.Json;
using System.Collections.Generic;
using System.Linq;

namespace Ixdalin.Ditto.Akka.Payloads.Contract
{
    internal abstract class FunctionBlock
    {
        [JsonProperty("definition")]
        public IEnumerable<string> Definition { get; set; }

        [JsonProperty("properties")]
        public Properties Properties { get; set; }

        /// <summary>
        /// Json.NET calls this method by naming convention and leaves out the definition key when
        /// the list is empty, as in the hard drive and network features.
        /// </summary>
        public bool ShouldSerializeDefinition() => this.Definition.Any();
    }
}
