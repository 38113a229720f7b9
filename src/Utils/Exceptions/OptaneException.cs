using System;

namespace Utils.Exceptions
{
    /// <summary>
    /// A failure of the Optane volume's middleware that the program reports to the user.
    /// </summary>
    public class OptaneException : Exception
    {
        public OptaneException(string message, Exception innerException = null)
            : base(message, innerException)
        {
        }
    }
}
