namespace SelreDor.UI.Akka.Configurations
{
    /// <summary>
    /// Represents the Source.UI.Akka project.
    /// </summary>
    public struct SelreDorUIAkka
    {
        /// <summary>
        /// Topics used by this subsystem.
        /// </summary>
        public struct Topics
        {
            /// <summary>
            /// Events used by this subsystem.
            /// </summary>
            public struct Events
            {
                /// <summary>
                /// The dip hardware details available event.
                /// </summary>
                public const string DipHardwareDetailsAvailable = nameof(DipHardwareDetailsAvailable);
            }
        }
    }
}
