/*
 * Makes one request/reply call to an endpoint over the given binding. Invoke serializes the
 * request object with XmlSerializer, sends it as the message body under CFInvokeInfo.Action, and
 * deserializes the reply body into TRESPONSE. Each call builds, opens and closes its own channel
 * factory and channel, so no channel state carries over between calls. Parameters is passed to
 * every factory build, so a derived client adds its binding parameters there before calling
 * Invoke.
 */
using System;
using System.IO;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.ServiceModel.Security;
using System.Threading;
using System.Xml;
using System.Xml.Serialization;

namespace Microsoft.Tools.ServiceModel
{
    /// <summary>
    /// Базовый класс клиентов служб: отправляет запрос по каналу привязки (SOAP 1.1 по HTTP)
    /// и читает ответ; тела сообщений сериализуются XmlSerializer.
    /// </summary>
    public class CFClientBase<TChannel> where TChannel : class
    {
        public class CFInvokeInfo
        {
            public string Action;
            public bool RequestIsWrapped;
            public string ReplyAction;
            public bool ResponseIsWrapped;
        }

        private readonly Binding binding;
        private readonly EndpointAddress remoteAddress;
        protected BindingParameterCollection Parameters = new BindingParameterCollection();

        protected CFClientBase(Binding binding, EndpointAddress remoteAddress)
        {
            this.binding = binding;
            this.remoteAddress = remoteAddress;
        }

        protected TRESPONSE Invoke<TREQUEST, TRESPONSE>(CFInvokeInfo info, TREQUEST request)
        {
            MemoryStream body = new MemoryStream();
            new XmlSerializer(typeof(TREQUEST)).Serialize(body, request);
            // Rewinds the serialized body so the reader starts at its first byte. MoveToContent
            // skips the XML declaration, so the message body begins at the request element.
            body.Position = 0;
            XmlReader bodyReader = XmlReader.Create(body);
            bodyReader.MoveToContent();

            IChannelFactory<IRequestChannel> factory = binding.BuildChannelFactory<IRequestChannel>(Parameters);
            factory.Open();
            // Mono's HTTP channel may go on with the request on the caller's synchronization context; a screen's
            // thread waits here for the reply, so it would wait for itself until the time-out.
            SynchronizationContext context = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(null);
            try
            {
                IRequestChannel channel = factory.CreateChannel(remoteAddress);
                channel.Open();
                using (Message reply = channel.Request(Message.CreateMessage(binding.MessageVersion, info.Action, bodyReader)))
                {
                    channel.Close();
                    // A fault reply becomes a FaultException that carries the reply's action. Up
                    // to 0x10000 bytes are buffered to read the fault.
                    if (reply.IsFault)
                        throw new FaultException(MessageFault.CreateFault(reply, 0x10000), reply.Headers.Action);
                    using (XmlDictionaryReader reader = reply.GetReaderAtBodyContents())
                    {
                        return (TRESPONSE)new XmlSerializer(typeof(TRESPONSE)).Deserialize(reader);
                    }
                }
            }
            finally
            {
                // Runs whether the call returned, faulted or threw, so the caller's context is put
                // back and the factory is closed.
                SynchronizationContext.SetSynchronizationContext(context);
                factory.Close();
            }
        }

        public static bool IsSecureMessageBinding(Binding binding)
        {
            // True when the binding's elements include a message-security element.
            return binding.CreateBindingElements().Find<SecurityBindingElement>() != null;
        }

        public static void ApplyProtection(string action, ScopedMessagePartSpecification parts, bool protection)
        {
            // With protection on, the message body is added to the protected parts for that
            // action. With it off, parts stays unchanged.
            if (protection)
                parts.AddParts(new MessagePartSpecification(true), action);
        }
    }
}
