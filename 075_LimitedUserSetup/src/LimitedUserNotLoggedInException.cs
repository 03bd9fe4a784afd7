/*
 * Declares an Exception subclass that adds no members and only forwards the usual three
 * constructors to Exception.
 */
using System;

namespace LimitedUserSetup
{
    public class LimitedUserNotLoggedInException : Exception
    {
        public LimitedUserNotLoggedInException()
        {
        }

        public LimitedUserNotLoggedInException(string message) : base(message)
        {
        }

        public LimitedUserNotLoggedInException(string message, Exception inner) : base(message, inner)
        {
        }
    }
}
