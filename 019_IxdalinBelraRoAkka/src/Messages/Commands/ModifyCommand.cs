using Ixdalin.BelraRo.Akka.DTO.Interface;

using Ixdalin.Foundation;
using System.Text.Json.Serialization;

namespace Ixdalin.BelraRo.Akka.Messages.Commands
{
    /// <summary>
    /// Represents a "modify" command whose content contains an
    /// instance of a Ditto operations details.
    /// </summary>
    public record ModifyCommand
    {
        private readonly IOperationDetails[] operations;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyCommand"/> class.
        /// </summary>
        /// <param name="operation">The name of an operation to perform.</param>
        public ModifyCommand(IOperationDetails operation) : this(new[] { operation })
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="ModifyCommand"/> class.
        /// </summary>
        /// <param name="operations">The operations.</param>
        public ModifyCommand(IOperationDetails[] operations)
        {
            // The array is stored as given, null included, and shared by reference with the
            // caller. The single-operation constructor wraps its argument in a one-element array,
            // so a null operation gives an array holding one null, not a null array.
            this.operations = operations;
        }

        /// <summary>
        /// Gets the operations.
        /// </summary>
        public IOperationDetails[] Operations
        {
            get
            {
                return operations;
            }
        }
    }
}
