/*
 * Yes/no dialog. A context carries the header, body, button captions and a bool callback. Show
 * stores the context and copies its strings into the labels, and Confirm or Cancel close the
 * window and then report true or false.
 */
using CymeVik;

public class ConfirmationPopUp : ModalWindow<ConfirmationPopUp.ConfirmationPopUpContext>
{
    public class ConfirmationPopUpContext
    {
        public readonly string Header;
        public readonly string Text;
        public readonly System.Action<bool> DialogResultCallback;
        public readonly string ConfirmButtonText;
        public readonly string CancelButtonText;

        /// <summary>
        /// In this short form the button captions come from the localized OK and Cancel strings;
        /// the five-argument form takes them exactly as given.
        /// </summary>
        public ConfirmationPopUpContext(string header, string text, System.Action<bool> dialogResultCallback)
        {
            Header = header;
            Text = text;
            DialogResultCallback = dialogResultCallback;
            ConfirmButtonText = Localization.LocalizedString("UI_BTN_OK");
            CancelButtonText = Localization.LocalizedString("UI_BTN_CANCEL");
        }
        public ConfirmationPopUpContext(string header, string text, string confirmButtonText, string cancelButtonText, System.Action<bool> dialogResultCallback)
        {
            Header = header;
            Text = text;
            DialogResultCallback = dialogResultCallback;
            ConfirmButtonText = confirmButtonText;
            CancelButtonText = cancelButtonText;
        }
    }

    protected ConfirmationPopUpContext Context;

    public UILabel Header;
    public UILabel Text;
    public UILabel ConfirmButtonText;
    public UILabel CancelButtonText;


    protected override void Awake()
    {
        base.Awake();
        CheckProperty(Header, "Header");
        CheckProperty(Text, "Text");
    }

    /// <summary>
    /// Context must be stored before FillDialog, which reads every label value from it; a null
    /// context would throw there.
    /// </summary>
    public override void Show(ConfirmationPopUpContext context)
    {
        base.Show(context);
        Context = context;

        FillDialog();
    }

    private void FillDialog()
    {
        Header.text = Context.Header;
        Text.text = Context.Text;
        ConfirmButtonText.text = Context.ConfirmButtonText;
        CancelButtonText.text = Context.CancelButtonText;
    }

    public void Confirm()
    {
        // Close runs before the callback, so a popup the callback opens, even this one with a new
        // context, stays visible. With a null callback the button only closes.
        Close();

        // Yes callback call
        if (Context.DialogResultCallback != null)
            Context.DialogResultCallback(true);

    }

    public void Cancel()
    {
        Close();

        // No callback call
        if (Context.DialogResultCallback != null)
            Context.DialogResultCallback(false);

    }
}
