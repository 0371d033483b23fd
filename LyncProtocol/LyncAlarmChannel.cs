/*
 * Sends an alarm as a Lync instant message to the contacts listed in ConnectionString. SendAlarm
 * attaches to the client, hooks ConversationAdded and starts a conversation, then returns. The
 * ConversationAdded handler adds each listed contact, and Conversation_ParticipantAdded sends
 * MessageText once every recipient has joined. ConnectionString and MessageText are read inside
 * these later events, so both must be set before SendAlarm is called.
 */
using System;
using System.Collections.Generic;
using Microsoft.Lync.Model;
using Microsoft.Lync.Model.Conversation;
using Microsoft.Lync.Model.Extensibility;
using WatcherCommons.Interfaces;

namespace LyncProtocol
{
    public class LyncAlarmChannel : IAlarmChannel
    {
        
        /// <summary>
        /// Set by SendAlarm and read by the ConversationAdded handler to look up contacts.
        /// </summary>
        private LyncClient _lyncClient = null;
        private Automation _lyncAutomation = null;

        public LyncAlarmChannel() {}

        public string ConnectionString
        { get; set; }

        public string MessageText
        { get; set; }

        public void Initialice()
        {
           
        }

        public void SendAlarm()
        {
            _lyncAutomation = LyncClient.GetAutomation();
            
            // The client is stored in a field so the event handlers, which run later, can reach
            // its ContactManager.
            _lyncClient = LyncClient.GetClient(false);

            var manager = _lyncClient.ConversationManager;

            // Detaching first keeps repeated SendAlarm calls from stacking a second handler on the
            // same manager; removing a handler that is not attached does nothing.
            manager.ConversationAdded -= 
                new EventHandler<ConversationManagerEventArgs>(conversationManager_ConversationAdded);
            manager.ConversationAdded += 
                new EventHandler<ConversationManagerEventArgs>(conversationManager_ConversationAdded);

            // The rest of the work happens in the ConversationAdded event this raises, so the
            // message has not been sent when SendAlarm returns.
            manager.AddConversation();
        }

        public override string ToString()
        {
            // The protocol's display name comes from the resource string, not from the class name.
            return Properties.Resources.ID_PROTOCOL;
        }

        #region CallBack

        /// <summary>
        /// The modality arrives through AsyncState, as passed to BeginSendMessage; any exception
        /// from ending the send is discarded, so a failed send never reaches the caller.
        /// </summary>
        private void SendMessageCallback(IAsyncResult ar)
        {
            InstantMessageModality imModality = (InstantMessageModality)ar.AsyncState;
            try
            {
                imModality.EndSendMessage(ar);
            }
            catch
            {
            }
        }

        #endregion

        #region Event Handlers

        void conversationManager_ConversationAdded(object sender, ConversationManagerEventArgs e)
        {
            // Only the conversation this alarm adds is filled; a later one, such as an incoming
            // chat, is left alone.
            ((ConversationManager)sender).ConversationAdded -=
                new EventHandler<ConversationManagerEventArgs>(conversationManager_ConversationAdded);

            // Attached before the contacts are added, so each of their joins reaches
            // Conversation_ParticipantAdded.
            e.Conversation.ParticipantAdded +=
                    new EventHandler<ParticipantCollectionChangedEventArgs>(
                        Conversation_ParticipantAdded);
            
            // Every non-empty semicolon-separated piece is treated as a contact URI.
            foreach (String address in ConnectionString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                e.Conversation.AddParticipant(_lyncClient.ContactManager.GetContactByUri(address));
            }
        }

        private void Conversation_ParticipantAdded(object sender, ParticipantCollectionChangedEventArgs e)
        {
            // The local user's own join is skipped, so that event never triggers a send.
            if (!e.Participant.IsSelf)
            {
                //Subscribe to events in the Instant Message Modality
                if (((Conversation)sender).Modalities.ContainsKey(ModalityTypes.InstantMessage))
                {
                    ((InstantMessageModality)e.Participant.Modalities[ModalityTypes.InstantMessage]).InstantMessageReceived +=
                        new EventHandler<MessageSentEventArgs>(ConversationTest_InstantMessageReceived);

                    ((InstantMessageModality)e.Participant.Modalities[ModalityTypes.InstantMessage]).IsTypingChanged +=
                        new EventHandler<IsTypingChangedEventArgs>(ConversationTest_IsTypingChanged);
                }

                //Send the message
                Conversation activeConversation = (Conversation)sender;
                InstantMessageModality imModality =
                    (InstantMessageModality)activeConversation.Modalities[ModalityTypes.InstantMessage];

                // For example, with ConnectionString "a@x;b@x;" there are two recipients, so the
                // send fires when the participant count reaches three.
                IDictionary<InstantMessageContentType, String> message = new Dictionary<InstantMessageContentType, String>();
                message.Add(InstantMessageContentType.PlainText, MessageText);

                // The text goes out once, when the last recipient has joined (the local user is a
                // participant too), so each recipient gets it once.
                if (activeConversation.Participants.Count ==
                        ConnectionString.Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).Length + 1
                    && imModality.CanInvoke(ModalityAction.SendInstantMessage))
                {
                    imModality.BeginSendMessage(
                        message,
                            new AsyncCallback(SendMessageCallback),
                            imModality);
                }
            }
        }

        void ConversationTest_IsTypingChanged(object sender, IsTypingChangedEventArgs e)
        {
        }

        void ConversationTest_InstantMessageReceived(object sender, MessageSentEventArgs e)
        {
        }

        #endregion
    }
}
