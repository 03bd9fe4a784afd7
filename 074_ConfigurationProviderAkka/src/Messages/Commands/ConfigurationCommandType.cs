/*
 * Three values naming add, remove and modify configuration command kinds.
 */
namespace ConfigurationProvider.Akka.Messages.Commands
{
    public enum ConfigurationCommandType
    {
        add, remove, modify
    }
}
