/*
 * Modal tutorial popup that shows its text in either the left or right character container, chosen
 * by the context, and hides the other. The context extends the info popup context with a position
 * flag that defaults to left. Closing runs the base close first, then the context's callback if
 * one was given.
 */
using System;

namespace Tutorial
{
    public class TutorialMessagePopup : ModalWindow<TutorialMessagePopup.TutorialMessageContext>
    {
        public class TutorialMessageContext : InfoPopUp.InfoPopUpContext
        {
            public readonly bool IsRightPosition;
            /// <summary>
            /// The three-argument form passes false, selecting the left container.
            /// </summary>
            public TutorialMessageContext(string header, string text, Action dialogResultCallback) : this(header, text, dialogResultCallback, false)
            {
            }

            public TutorialMessageContext(string header, string text, Action dialogResultCallback, bool isRightPosition) : base(header, text, dialogResultCallback)
            {
                IsRightPosition = isRightPosition;
            }
        }

        /// <summary>
        /// Kept from Show so Close can reach the callback.
        /// </summary>
        protected TutorialMessageContext Context;


        public TutorialMessagePopupContainer LeftContariner;
        public TutorialMessagePopupContainer RightContariner;

		protected override void Awake()
        {
 			base.Awake();

            CheckProperty(LeftContariner, "LeftContariner");
            CheckProperty(RightContariner, "RightContariner");
        }

        public override void Show(TutorialMessageContext context)
        {
            Context = context;
            if (Context.IsRightPosition)
            {
                RightContariner.Show(Context.Text);
                LeftContariner.Hide();
            }
            else
            {
                LeftContariner.Show(Context.Text);
                RightContariner.Hide();
            }
            // Containers are set up before the base Show runs.
            base.Show(context);
        }

        public override void Close()
        {
            base.Close();
            // Null checks let Close run before any Show, or with no callback.
            if (Context != null && Context.DialogResultCallback != null)
            {
                Context.DialogResultCallback();
            }
        }
    }
}
