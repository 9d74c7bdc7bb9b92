/*
 * Holds the settings for opening a message queue: read or write access, limits on message count
 * and size, and flags. Both constructors set dwSize to 0, and the one-argument form also zeroes
 * every limit and flag.
 */
namespace AllaRia2.Infrastructure.Messaging
{
    public struct MsgQueueOptions
    {
        public uint dwSize;
        public uint dwFlags;
        public uint dwMaxMessages;
        public uint cbMaxMessage;
        public bool bReadAccess;
        public MsgQueueOptions(bool forReading, int maxMessageLength, int maxMessages, int flags)
        {
            bReadAccess = forReading;
            // The int values are cast unchecked, so -1 becomes 4294967295.
            dwMaxMessages = (uint)maxMessages;
            cbMaxMessage = (uint)maxMessageLength;
            dwFlags = (uint)flags;
            dwSize = 0;
        }

        public MsgQueueOptions(bool forReading)
        {
            bReadAccess = forReading;
            dwMaxMessages = 0;
            cbMaxMessage = 0;
            dwFlags = 0;
            dwSize = 0;
        }
    }
}
