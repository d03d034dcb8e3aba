/*
 * Holds the ordered list of messages a Dialog plays, each with its text, speaker name and emotion,
 * built either from a given sequence or from a localized mission story.
 */
using UnityEngine;
using System.Collections.Generic;

namespace StoryTailing
{
    public class DialogContext
    {
        public class Message
        {
            public readonly string Text;
            public readonly string RoleName;
            public readonly string RoleEmotion;

            public Message(string text, string roleName, string roleEmotion)
            {
                Text = text;
                RoleName = roleName;
                RoleEmotion = roleEmotion;
            }
        }

        public List<Message> Messages { get; private set; }

        public DialogContext(IEnumerable<Message> messages)
        {
            Messages = new List<Message>();
            Messages.AddRange(messages);
        }

        public  DialogContext(CymeVik.Localization.MissionStory messages)
        {
            Messages = new List<Message>();
            foreach (CymeVik.Localization.MissionStory.Message message in  messages.Messages)
            {
                // A story message's Character becomes the RoleName that Dialog uses to pick sides
                // and DialogMessage uses to pick avatars.
                Messages.Add(new Message(message.Text, message.Character, message.Emotion));
            }
        }
    }
}
