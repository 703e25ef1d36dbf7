// Stand-in for the Firebase App SDK's exception: an error code (an AuthError value for the sign-in service) and a message.
using System;

namespace Firebase
{
    public class FirebaseException : Exception
    {
        public FirebaseException()
        {
        }

        public FirebaseException(int errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; }
    }
}
