/*
 * Defines the flat license record carried in commands and overrides its text form to list all nine
 * values as Name = value pairs.
 */
using System.Diagnostics.Contracts;

namespace Ixdalin.Ditto.Akka.Features.SoftwareLicenses.DTOs
{
    public record SoftwareLicenseDetails(string LockingCode, string ProductFamily, string ProductSubFamily, string Manufacturer, string Model, string Major, string Minor, string Patch, string Build)
    {
        /// <inheritdoc />
        [Pure]
        public override string ToString()
        {
            var builder = new System.Text.StringBuilder();

            builder.Append("SoftwareLicenseDetails");
            builder.Append(" { ");

            // PrintMembers always returns true, so a space always comes before the closing brace,
            // giving for example SoftwareLicenseDetails { LockingCode = A1, ProductFamily = F, ...
            // Build = 7 }.
            if (PrintMembers(builder))
                builder.Append(' ');

            builder.Append('}');

            return builder.ToString();
        }

        /// <inheritdoc />
        protected virtual bool PrintMembers(System.Text.StringBuilder builder)
        {
            // Throws InsufficientExecutionStackException when the stack is close to exhausted,
            // instead of overflowing when printing nests deeply.
            System.Runtime.CompilerServices.RuntimeHelpers.EnsureSufficientExecutionStack();

            builder.Append($"{nameof(LockingCode)} = ");
            // A null value appends nothing, leaving for example "LockingCode = " followed directly
            // by the comma.
            builder.Append(LockingCode);

            builder.Append($", {nameof(ProductFamily)} = ");
            builder.Append(ProductFamily);

            builder.Append($", {nameof(ProductSubFamily)} = ");
            builder.Append(ProductSubFamily);

            builder.Append($", {nameof(Manufacturer)} = ");
            builder.Append(Manufacturer);

            builder.Append($", {nameof(Model)} = ");
            builder.Append(Model);

            builder.Append($", {nameof(Major)} = ");
            builder.Append(Major);

            builder.Append($", {nameof(Minor)} = ");
            builder.Append(Minor);

            builder.Append($", {nameof(Patch)} = ");
            builder.Append(Patch);

            builder.Append($", {nameof(Build)} = ");
            builder.Append(Build);

            return true;
        }
    }
}
