namespace LimitedUserSetup
{
    public static class Constants
    {
        public static class CommadLineArgument
        {
            /// <summary>
            /// Prefix of the argument "BVMSDESKTOPPATH=&lt;rooted path of the desktop program's .exe&gt;".
            /// </summary>
            public const string BVMSDESKTOPPATH = "BVMSDESKTOPPATH";
        }
    }
}
