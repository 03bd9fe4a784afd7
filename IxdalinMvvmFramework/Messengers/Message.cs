namespace IxdalinMvvmFramework.Messengers
{
    /// <summary>
    /// A message carries its payload; a receiver marks it handled.
    /// </summary>
    public class Message
    {
        public object Payload { get; set; }

        public MessageHandledStatus HandledStatus { get; set; } = MessageHandledStatus.NotHandled;
    }
}
