/*
 * Exchanges commands with another process over two P2PMessageQueue instances, one it reads and one
 * it writes. Outgoing AllaRiaCommand objects are XML-serialized to bytes and sent as non-alert
 * messages. Incoming messages are drained whenever the receive queue raises DataOnQueueChanged,
 * deserialized back into AllaRiaCommand and passed to CommandRecieved subscribers. The constructor
 * flag swaps the queue names so that the two sides cross-connect, and Dispose, also called from
 * the finalizer, closes both queues.
 */
using System;
using System.IO;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Serialization;

namespace AllaRia2.Infrastructure.Messaging
{
    /// <summary>
    /// Wraps a pair of one-way queues. The two processes must construct this with opposite
    /// isAllaRiaSide values, so that each one reads the queue the other writes.
    /// </summary>
    public class AllaRiaCommandQueue : IDisposable
    {
        /// <summary>
        /// Both processes use this fixed pair of names, so changing either one on only one side
        /// breaks the connection.
        /// </summary>
        private const string ALLARIA_COMMAND_QUEUE_RECV ="36A9215C-8C1C-4e99-A67E-1FE99FD3BFBD";
        private const string ALLARIA_COMMAND_QUEUE_SEND ="577BC732-4854-4850-BB88-104D4A6804CB";

        /// <summary>
        /// Passed as the size argument when each of the two queues is created.
        /// </summary>
        private const int ALLARIA_COMMAND_MAX_MESSAGE_SIZE = 8192;
        private const int ALLARIA_COMMAND_MAX_MESSAGES_COUNT = 0;

        /// <summary>
        /// Command strings set by SendScanOneCompleted and SendScanOneRequest.
        /// </summary>
        public const string CMD_SCANONE_COMPLETED = "CMD_ALLARIA_SCANONECOMPLETED";
        public const string CMD_EXECUTE_SCANONE = "CMD_ALLARIA_EXECUTESCANONE";

        /// <summary>
        /// The message payload that XmlSerializer writes and reads through its public Command and
        /// Parameters properties. Parameters starts as an empty list.
        /// </summary>
        public class AllaRiaCommand
        {
            private string _command;
            public string Command
            {
                get { return _command; }
                set { _command = value; }
            }

            public List<string> Parameters
            {
                get { return _parameters; }
                set { _parameters = value; }
            }
            private List<string> _parameters = new List<string>();

        }

        P2PMessageQueue _msgRecvQueue;
        P2PMessageQueue _msgSendQueue;
        /// <summary>
        /// Static, so every instance shares it. It is built on first use by Serizliaer and used
        /// only when sending.
        /// </summary>
        private static XmlSerializer _serializer;

        public AllaRiaCommandQueue(bool isAllaRiaSide)
        {
            string recvQueue = null;
            string sendQueue = null;
            if (isAllaRiaSide)
            {
                recvQueue = ALLARIA_COMMAND_QUEUE_RECV;
                sendQueue = ALLARIA_COMMAND_QUEUE_SEND;
            }
            else
            {
                recvQueue = ALLARIA_COMMAND_QUEUE_SEND;
                sendQueue = ALLARIA_COMMAND_QUEUE_RECV;
            }

            // Only the receive queue gets the change handler. The first constructor argument is
            // true for the read queue and false for the write queue.
            _msgRecvQueue = new P2PMessageQueue(true, recvQueue, ALLARIA_COMMAND_MAX_MESSAGE_SIZE, ALLARIA_COMMAND_MAX_MESSAGES_COUNT);
            _msgRecvQueue.DataOnQueueChanged += new EventHandler(_msgRecvQueue_DataOnQueueChanged);
            _msgSendQueue = new P2PMessageQueue(false, sendQueue, ALLARIA_COMMAND_MAX_MESSAGE_SIZE, ALLARIA_COMMAND_MAX_MESSAGES_COUNT);
        }

        ~AllaRiaCommandQueue()
        {
            Dispose();
        }

        /// <summary>
        /// Creates the serializer on the first send and returns the same instance after that.
        /// </summary>
        private static XmlSerializer Serizliaer
        {
            get
            {
                if (_serializer == null)
                    _serializer = new XmlSerializer(typeof(AllaRiaCommand));
                return _serializer;
            }
        }

        public void SendCommand(AllaRiaCommand cmd)
        {
            // Serialize the command.
            using(MemoryStream stm = new MemoryStream())
            {
                Serizliaer.Serialize(stm, cmd);

                // ToArray copies the whole serialized document, whatever the current stream
                // position is.
                byte[] messageBytes = stm.ToArray();
            
                _msgSendQueue.Send( new Message(){IsAlert=false,MessageBytes=messageBytes});
            }
        }

        public void SendScanOneCompleted()
        {
            SendCommand(new AllaRiaCommand() { Command = CMD_SCANONE_COMPLETED });
        }

        public void SendScanOneRequest()
        {
            SendCommand(new AllaRiaCommand() { Command = CMD_EXECUTE_SCANONE });
        }

        public delegate void CommandRecievedEventHandler(AllaRiaCommand msg);

        public event CommandRecievedEventHandler CommandRecieved;


        /// <summary>
        /// Loops until MessagesInQueueNow reports zero. A Receive call that does not return OK
        /// within 100 ms skips that pass and checks the count again. When no handler is attached,
        /// messages are still taken off the queue and thrown away.
        /// </summary>
        void _msgRecvQueue_DataOnQueueChanged(object sender, EventArgs e)
        {
            while (_msgRecvQueue.MessagesInQueueNow > 0)
            {

                // Create our message structure.
                Message msg = new Message();

                // Snarf it up.
                if (_msgRecvQueue.Receive(msg, 100) != MessageQueueError.OK)
                    continue;


                if(CommandRecieved != null)
                {
                    // Setting XmlResolver to null keeps the reader from resolving external
                    // entities or DTDs in incoming bytes.
                    XmlSerializer deserialize = new XmlSerializer(typeof(AllaRiaCommand));

                    using (MemoryStream stream = new MemoryStream(msg.MessageBytes))
                    using (XmlReader reader = XmlReader.Create(stream, new XmlReaderSettings() { XmlResolver = null }))
                    {
                        
                        // Deserialize the received data
                        AllaRiaCommand value = (AllaRiaCommand)deserialize.Deserialize(reader);
                        CommandRecieved(value);
                        
                    }
                }
            }

            
        }
        #region IDisposable Members

        /// <summary>
        /// Nulls each queue after closing it, so repeated calls, including the one from the
        /// finalizer, skip queues that are already closed. Any exception from Close is swallowed.
        /// </summary>
        public void Dispose()
        {
            try
            {
                if (_msgRecvQueue != null)
                {
                    _msgRecvQueue.Close();
                    _msgRecvQueue = null;
                }
                if (_msgSendQueue != null)
                {
                    _msgSendQueue.Close();
                    _msgSendQueue = null;
                }
            }
            catch (Exception)
            {
                //Nothing to do!
            }
        }

        #endregion

    }

}
