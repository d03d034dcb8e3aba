/*
 * Message box with a header and text. Show stores the context and fills both labels, and Ok closes
 * the window and then runs the optional parameterless callback.
 */
using UnityEngine;

public class InfoPopUp : ModalWindow<InfoPopUp.InfoPopUpContext>
{
    public class InfoPopUpContext
    {
        public readonly string Header;
        public readonly string Text;
        public readonly System.Action DialogResultCallback;

        /// <summary>
        /// The callback defaults to null, in which case Ok only closes.
        /// </summary>
        public InfoPopUpContext(string header, string text, System.Action dialogResultCallback = null)
        {
            Header = header;
            Text = text;
            DialogResultCallback = dialogResultCallback;
        }
    }

    protected InfoPopUpContext Context;

    public UILabel Header;
    public UILabel Text;

    protected override void Awake()
    {
        base.Awake();
        CheckProperty(Header, "Header");
        CheckProperty(Text, "Text");
    }

    public override void Show(InfoPopUpContext context)
    {
        base.Show(context);
        Context = context;

        FillDialog();
    }

    private void FillDialog()
    {
        Header.text = Context.Header;
        Text.text = Context.Text;
    }

    public void Ok()
    {
        // Close runs first, so if the callback shows this same popup again with a new context, it
        // stays visible.
        Close();

        if (Context.DialogResultCallback != null)
            Context.DialogResultCallback();
    }
}
