namespace BelneLia.APED
{
    using System;

    /// <summary>
    /// A failure of the data provider; the message is the server's reason.
    /// </summary>
    public class GatewayException : Exception
    {
        public GatewayException(string message) : base(message)
        {
        }

        public GatewayException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
