// Stand-in for the Lync SDK (Microsoft.Lync.Model) and a running Lync client: only the members
// LyncProtocol calls. A message sent in a conversation is "delivered" to each remote participant
// by printing the participant's address and the text on standard output.
using System;
using System.Collections.Generic;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;

namespace Microsoft.Lync.Model
{
    public class LyncClient
    {
        static readonly LyncClient _client = new LyncClient();

        public static Automation GetAutomation()
        {
            return new Automation();
        }

        /// <summary>
        /// The one client of this machine, whatever sideBySide says.
        /// </summary>
        public static LyncClient GetClient(bool sideBySide)
        {
            return _client;
        }

        public ConversationManager ConversationManager { get; } = new ConversationManager();

        public ContactManager ContactManager { get; } = new ContactManager();
    }

    public class Contact
    {
        internal Contact(string uri)
        {
            Uri = uri;
        }

        public string Uri { get; }
    }

    public class ContactManager
    {
        public Contact GetContactByUri(string uri)
        {
            return new Contact(uri);
        }
    }

    public class ConversationManagerEventArgs : EventArgs
    {
        internal ConversationManagerEventArgs(Conversation.Conversation conversation)
        {
            Conversation = conversation;
        }

        public Conversation.Conversation Conversation { get; }
    }

    public class ConversationManager
    {
        public event EventHandler<ConversationManagerEventArgs> ConversationAdded;

        public Conversation.Conversation AddConversation()
        {
            var conversation = new Conversation.Conversation();
            ConversationAdded?.Invoke(this, new ConversationManagerEventArgs(conversation));
            return conversation;
        }
    }

    public enum ModalityTypes { InstantMessage }
}

namespace Microsoft.Lync.Model.Extensibility
{
    public class Automation
    {
    }
}

namespace Microsoft.Lync.Model.Conversation
{
    public enum ModalityAction { SendInstantMessage }

    public enum InstantMessageContentType { PlainText }

    public class MessageSentEventArgs : EventArgs
    {
    }

    public class IsTypingChangedEventArgs : EventArgs
    {
    }

    public class Participant
    {
        internal Participant(Contact contact, bool isSelf)
        {
            Contact = contact;
            IsSelf = isSelf;
            Modalities[ModalityTypes.InstantMessage] = new InstantMessageModality(null);
        }

        public Contact Contact { get; }

        public bool IsSelf { get; }

        public IDictionary<ModalityTypes, InstantMessageModality> Modalities { get; } =
            new Dictionary<ModalityTypes, InstantMessageModality>();
    }

    public class ParticipantCollectionChangedEventArgs : EventArgs
    {
        internal ParticipantCollectionChangedEventArgs(Participant participant)
        {
            Participant = participant;
        }

        public Participant Participant { get; }
    }

    public class Conversation
    {
        public IList<Participant> Participants { get; } = new List<Participant>();

        internal Conversation()
        {
            Participants.Add(new Participant(new Contact("self"), true));
            Modalities[ModalityTypes.InstantMessage] = new InstantMessageModality(this);
        }

        public event EventHandler<ParticipantCollectionChangedEventArgs> ParticipantAdded;

        public IDictionary<ModalityTypes, InstantMessageModality> Modalities { get; } =
            new Dictionary<ModalityTypes, InstantMessageModality>();

        public Participant AddParticipant(Contact contact)
        {
            var participant = new Participant(contact, false);
            Participants.Add(participant);
            ParticipantAdded?.Invoke(this, new ParticipantCollectionChangedEventArgs(participant));
            return participant;
        }
    }

    public class InstantMessageModality
    {
        readonly Conversation _conversation;

        internal InstantMessageModality(Conversation conversation)
        {
            _conversation = conversation;
        }

        public event EventHandler<MessageSentEventArgs> InstantMessageReceived;

        public event EventHandler<IsTypingChangedEventArgs> IsTypingChanged;

        /// <summary>
        /// Only a conversation's modality sends.
        /// </summary>
        public bool CanInvoke(ModalityAction action)
        {
            return _conversation != null;
        }

        public IAsyncResult BeginSendMessage(IDictionary<InstantMessageContentType, string> message,
            AsyncCallback callback, object state)
        {
            foreach (Participant p in _conversation.Participants)
            {
                if (!p.IsSelf)
                    Console.WriteLine("Lync message to " + p.Contact.Uri + ": " + message[InstantMessageContentType.PlainText]);
            }
            var result = new SentMessage(state);
            // The callback runs at once, on the calling thread, before this returns; in the SDK
            // the send completes later.
            callback?.Invoke(result);
            return result;
        }

        /// <summary>
        /// An empty body, so a failed send never shows here; in the SDK this is where a send's
        /// failure is thrown.
        /// </summary>
        public void EndSendMessage(IAsyncResult result)
        {
        }

        class SentMessage : IAsyncResult
        {
            public SentMessage(object state)
            {
                AsyncState = state;
            }

            public object AsyncState { get; }

            public System.Threading.WaitHandle AsyncWaitHandle { get; } = new System.Threading.ManualResetEvent(true);

            public bool CompletedSynchronously => true;

            public bool IsCompleted => true;
        }
    }
}
