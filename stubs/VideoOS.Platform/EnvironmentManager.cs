// Stand-in for the VMS plug-in SDK (VideoOS.Platform): the environment a plug-in runs in, its log
// and its message passing. The host program sets the environment type and registers receivers.
using System;
using System.Collections.Generic;
using VideoOS.Platform.Messaging;

namespace VideoOS.Platform
{
    public class EnvironmentManager
    {
        public static readonly EnvironmentManager Instance = new EnvironmentManager();

        private readonly List<KeyValuePair<string, Action<Message>>> _receivers = new List<KeyValuePair<string, Action<Message>>>();

        private EnvironmentManager()
        {
        }

        public EnvironmentType EnvironmentType { get; set; }

        /// <summary>
        /// The site of the configuration: its FQID as Configuration reads it from the site file.
        /// </summary>
        public FQID MasterSite
        {
            get { return Configuration.Instance.ReadSite().FQID; }
        }

        /// <summary>
        /// Writes one line on the console.
        /// </summary>
        public void Log(bool error, string source, string message, Exception exception)
        {
            Console.WriteLine("{0:HH:mm:ss} {1} {2}: {3}{4}", DateTime.Now, error ? "Error" : "Info", source, message,
                exception == null ? "" : " (" + exception.Message + ")");
        }

        /// <summary>
        /// Has the receiver called with every message of this ID that is sent from now on. The
        /// returned object unregisters it.
        /// </summary>
        public object RegisterReceiver(Action<Message> receiver, string messageId)
        {
            KeyValuePair<string, Action<Message>> registration = new KeyValuePair<string, Action<Message>>(messageId, receiver);
            lock (_receivers)
            {
                _receivers.Add(registration);
            }
            return registration;
        }

        public void UnRegisterReceiver(object registration)
        {
            lock (_receivers)
            {
                _receivers.Remove((KeyValuePair<string, Action<Message>>)registration);
            }
        }

        /// <summary>
        /// Hands the message to each receiver registered for its ID, on the sender's thread.
        /// </summary>
        public void SendMessage(Message message)
        {
            List<KeyValuePair<string, Action<Message>>> receivers;
            lock (_receivers)
            {
                receivers = _receivers.FindAll(r => r.Key == message.MessageId);
            }
            foreach (KeyValuePair<string, Action<Message>> receiver in receivers)
            {
                receiver.Value(message);
            }
        }
    }
}

namespace VideoOS.Platform.Messaging
{
    public class Message
    {
        public Message(string messageId)
        {
            MessageId = messageId;
        }

        public string MessageId { get; private set; }
        public object Data { get; set; }
        public FQID RelatedFQID { get; set; }
    }

    public static class MessageId
    {
        public static class Server
        {
            /// <summary>
            /// Asks the event server to raise the event in Data.
            /// </summary>
            public const string NewEventCommand = "Server.NewEventCommand";
        }
    }
}
