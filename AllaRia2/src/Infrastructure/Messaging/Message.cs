namespace AllaRia2.Infrastructure.Messaging
{
    /// <summary>
    /// One message of a P2PMessageQueue. An alert message is written with the MSGQUEUE_MSGALERT
    /// flag, and Receive sets IsAlert from the flags the message was read with.
    /// </summary>
    public class Message
    {
        public byte[] MessageBytes { get; set; }
        public bool IsAlert { get; set; }
    }

    public enum MessageQueueError
    {
        OK,
        Timeout,
        Failed
    }
}
