/*
 * Wraps a Windows CE point-to-point message queue so that messages can be passed as byte arrays,
 * and sets Message.IsAlert from the alert flag. The constructor creates the queue and fails with
 * an exception if no handle is returned. A reading queue also starts Watch, which shares hQue and
 * the closing flag with the calling thread. Receive waits on the handle, then reads without
 * waiting into a buffer of the maximum length. Close must be the last call: it stops the watcher,
 * then releases the handle.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace AllaRia2.Infrastructure.Messaging
{
    /// <summary>
    /// A named point-to-point message queue of Windows CE. Two processes that create a queue with
    /// the same name share it; one opens it for reading, the other for writing. A reading queue
    /// watches its handle on a background thread and raises DataOnQueueChanged from that thread
    /// whenever messages are waiting.
    /// </summary>
    public class P2PMessageQueue
    {
        private const int MSGQUEUE_MSGALERT = 1;
        private const int WAIT_OBJECT_0 = 0;
        private const int WAIT_TIMEOUT = 0x102;

        /// <summary>
        /// The fields must match the native structure in order and size; dwSize is set before each
        /// call, and only dwCurrentMessages is read.
        /// </summary>
        private struct MSGQUEUEINFO
        {
            public uint dwSize;
            public uint dwFlags;
            public uint dwMaxMessages;
            public uint cbMaxMessage;
            public uint dwCurrentMessages;
            public uint dwMaxQueueMessages;
            public ushort wNumReaders;
            public ushort wNumWriters;
        }

        [DllImport("coredll.dll", SetLastError = true, CharSet = CharSet.Unicode)]
        private static extern IntPtr CreateMsgQueue(string lpszName, ref MsgQueueOptions lpOptions);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool WriteMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, int cbDataSize, int dwTimeout, int dwFlags);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool ReadMsgQueue(IntPtr hMsgQ, byte[] lpBuffer, int cbBufferSize, out int lpNumberOfBytesRead, int dwTimeout, out int pdwFlags);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool GetMsgQueueInfo(IntPtr hMsgQ, ref MSGQUEUEINFO lpInfo);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern bool CloseMsgQueue(IntPtr hMsgQ);

        [DllImport("coredll.dll", SetLastError = true)]
        private static extern int WaitForSingleObject(IntPtr hHandle, int dwMilliseconds);

        /// <summary>
        /// Raised on the watching thread, not on the UI thread.
        /// </summary>
        public event EventHandler DataOnQueueChanged;

        /// <summary>
        /// Becomes zero after Close, which makes a second Close do nothing.
        /// </summary>
        private IntPtr hQue;
        private readonly int maxLength;
        private Thread watcher;
        /// <summary>
        /// Volatile so that the watcher thread sees the flag as soon as Close sets it on another
        /// thread.
        /// </summary>
        private volatile bool closing;

        public P2PMessageQueue(bool forReading, string name, int maxMessageLength, int maxMessages)
        {
            maxLength = maxMessageLength;
            var options = new MsgQueueOptions(forReading, maxMessageLength, maxMessages, 0);
            options.dwSize = (uint)Marshal.SizeOf(typeof(MsgQueueOptions));
            hQue = CreateMsgQueue(name, ref options);
            if (hQue == IntPtr.Zero)
                throw new ApplicationException("CreateMsgQueue " + name + ": ошибка " + Marshal.GetLastWin32Error());
            if (forReading)
            {
                // A background thread, so it does not keep the process running after the UI exits.
                watcher = new Thread(Watch) { IsBackground = true };
                watcher.Start();
            }
        }

        /// <summary>
        /// The read handle is signalled while messages are waiting. The short wait lets Close stop
        /// the loop within half a second.
        /// </summary>
        private void Watch()
        {
            while (!closing)
            {
                // The closing check after the wait stops an event from being raised once Close has
                // begun. The handle stays signalled until the messages are read, so the event
                // repeats while they wait.
                if (WaitForSingleObject(hQue, 500) != WAIT_OBJECT_0 || closing)
                    continue;
                // Copied to a local so that an unsubscribe between the check and the call cannot
                // leave it null.
                var handler = DataOnQueueChanged;
                if (handler != null)
                    handler(this, EventArgs.Empty);
                else
                    Thread.Sleep(100);
            }
        }

        public int MessagesInQueueNow
        {
            get
            {
                var info = new MSGQUEUEINFO();
                info.dwSize = (uint)Marshal.SizeOf(typeof(MSGQUEUEINFO));
                // A failed query gives 0, the same as an empty queue.
                return GetMsgQueueInfo(hQue, ref info) ? (int)info.dwCurrentMessages : 0;
            }
        }

        public MessageQueueError Receive(Message message, int timeout)
        {
            // Only a timeout returns here; any other wait result goes on to a non-waiting read,
            // which gives Failed if nothing can be read.
            if (WaitForSingleObject(hQue, timeout) == WAIT_TIMEOUT)
                return MessageQueueError.Timeout;
            var buffer = new byte[maxLength];
            int read, flags;
            if (!ReadMsgQueue(hQue, buffer, buffer.Length, out read, 0, out flags))
                return MessageQueueError.Failed;
            // Trimmed to the bytes read. For example, 10 bytes read into a 256-byte buffer give a
            // 10-element array.
            Array.Resize(ref buffer, read);
            message.MessageBytes = buffer;
            message.IsAlert = (flags & MSGQUEUE_MSGALERT) != 0;
            return MessageQueueError.OK;
        }

        /// <summary>
        /// Does not wait: a full queue gives Timeout.
        /// </summary>
        public MessageQueueError Send(Message message)
        {
            // A null body is sent as an empty message.
            var bytes = message.MessageBytes ?? new byte[0];
            if (WriteMsgQueue(hQue, bytes, bytes.Length, 0, message.IsAlert ? MSGQUEUE_MSGALERT : 0))
                return MessageQueueError.OK;
            // Error 1460 is reported as Timeout; any other error is reported as Failed.
            return Marshal.GetLastWin32Error() == 1460 ? MessageQueueError.Timeout : MessageQueueError.Failed;
        }

        public void Close()
        {
            if (hQue == IntPtr.Zero)
                return;
            closing = true;
            // If Close is called from a handler on the watcher thread, it skips Join, because the
            // thread cannot wait for itself.
            if (watcher != null && watcher != Thread.CurrentThread)
                watcher.Join();
            CloseMsgQueue(hQue);
            hQue = IntPtr.Zero;
        }
    }
}
