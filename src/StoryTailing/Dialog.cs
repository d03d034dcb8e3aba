/*
 * Plays a chat-style dialog. Each message from a DialogContext is spawned as a DialogMessage,
 * which pushes the older bubbles one position onward, and the dialog waits for all animations to
 * end before going on. Update drives the sequence itself: it steps the ShowNext enumerator once
 * per frame and counts down a hold timer between messages. Skip either fast-forwards running
 * animations or starts the next message at once. After the last message the dialog waits for one
 * more Skip, and then Hide fades the screen back and destroys this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace StoryTailing
{
    public class Dialog : MonoBehaviourExt
    {
        // Messages is sequence of messages, after messages sequence end, this script will destroy
        public GameObject MessagePrefabLeft;
        public GameObject MessagePrefabRight;
        public Vector3 StarMessagetPosition;
        public float HoldMessageTime = 0.8f;

        private DialogContext context;
        private int messageIndex;
        private float timerHoldMessage;
        private int anchorIndex;
        private bool isShowNext;
        private bool dialogDone;
        private bool dialogFinish;
        private IEnumerator proccess;
        private readonly List<DialogMessage> activeMessages = new List<DialogMessage>();

        public GameObject CurrentPrefab
        {
            get { return anchorIndex == 0 ? MessagePrefabLeft : MessagePrefabRight; }
        }

        // Unity callbacks

        protected void Awake()
        {
            CheckProperty(MessagePrefabLeft, "MessagePrefabLeft");
            CheckProperty(MessagePrefabRight, "MessagePrefabRight");
            // A negative timer means no countdown is running; Show sets it to zero so that the
            // first message is queued on the next frame.
            timerHoldMessage = -1f;
        }

        protected void Update()
        {
            // Once the last message is shown, nothing more is stepped. Only a Skip, which sets
            // dialogFinish, leads to Hide on a following frame.
            if (dialogDone)
            {
                if (timerHoldMessage < 0f)
                    timerHoldMessage = 0f;
                if (dialogFinish)
                    Hide();
                return;
            }

            if (proccess != null)
                proccess.MoveNext();

            // When the countdown drops below zero the next message is queued. With HoldMessageTime
            // 0.8, that happens on the first frame after 0.8 seconds of deltaTime have added up;
            // while ShowNext runs, the timer stays negative.
            if (timerHoldMessage >= 0f)
            {
                timerHoldMessage -= Time.deltaTime;
                if (timerHoldMessage < 0f)
                    proccess = ShowNext();
            }
        }

        public void Show(DialogContext context)
        {
            Tutorial.FadeOutScreen.Instance.Show();
            messageIndex = 0;
            timerHoldMessage = 0f;
            this.context = context;
        }

        public void Skip()
        {
            if (dialogDone)
            {
                dialogFinish = true;
                return;
            }

            // isShowNext is true from the start of ShowNext until its animations end, so a Skip in
            // that time completes animations instead of starting another message.
            if (isShowNext)
            {
                foreach (var message in activeMessages)
                    message.SkipAnimation();
            }
            else //prepare dialog for skip
            {
                // The pending timer and any queued step are cancelled so the same message is not started twice.
                timerHoldMessage = -1f;
                proccess = null;
                StartCoroutine(ShowNext());
            }
        }

        public void Hide()
        {
            Tutorial.FadeOutScreen.Instance.Hide();
            Destroy(gameObject);
        }

        IEnumerator ShowNext()
        {
            isShowNext = true;
            // The side switches only when the speaker changes. Speakers A, A, B put the first two
            // messages on one side and the third on the other.
            if (messageIndex > 0 && context.Messages[messageIndex - 1].RoleName != context.Messages[messageIndex].RoleName)
            {
                SwitchAnchor();
            }
            DialogMessage newMessage = CreateMessage(this.transform, CurrentPrefab);
            newMessage.Show(context.Messages[messageIndex]);

            foreach (DialogMessage message in activeMessages)
            {
                message.MoveToNextPosition();
            }
            activeMessages.Add(newMessage);
            while (activeMessages.Any(x => x.InAnimation))
            {
                yield return 0;
            }
            // A bubble is hidden after its third move, so after this cleanup at most the three
            // newest bubbles remain.
            activeMessages.FindAll(x => !x.IsVisible).ForEach(x => { Destroy(x.gameObject); });
            activeMessages.RemoveAll(x => !x.IsVisible);

            timerHoldMessage = HoldMessageTime;
            isShowNext = false;
            messageIndex++;
            if (messageIndex == context.Messages.Count)
            {
                dialogDone = true;
            }
        }

        DialogMessage CreateMessage(Transform anchor, GameObject prefab)
        {
            GameObject messageGO = Instantiate(prefab) as GameObject;
            messageGO.transform.parent = anchor;
            messageGO.transform.localPosition = StarMessagetPosition;
            messageGO.transform.localRotation = Quaternion.identity;
            messageGO.transform.localScale = Vector3.one;
            return messageGO.GetComponent<DialogMessage>();
        }

        void SwitchAnchor()
        {
            anchorIndex = (anchorIndex + 1) % 2;
        }
    }
}
