/*
 * Reveals text one character at a time as an enumerator that the caller steps. Each step passes
 * the handler the text split into an already typed part and a remaining part, wrapped in different
 * NGUI color tags, and then waits timeBeetwenChar before the next step. ImmediatelyWriteAll hands
 * over the whole text at once and makes the typing stop at its next step.
 */
using System;
using System.Collections;
using Common.States;

public class TypeTextWriter : IEnumerator
{
    public const string DefaultVisibleColor = "391815";
    public const string DefaultHideColor = "FEFED4";
    public const float DefaultTimeBeetwenChar = 0.03f;

    private readonly string visibleColor;
    private readonly string hideColor;
    private readonly float timeBeetwenChar;
    protected bool IsSkip;
    protected string Text;
    private readonly Action<string> applyTextHandler;
    private readonly IEnumerator typeTextProccess;

    public TypeTextWriter(string text, Action<string> applyTextHandler)
        : this(
            text, applyTextHandler, DefaultVisibleColor, DefaultHideColor, DefaultTimeBeetwenChar)
    {
    }

    public TypeTextWriter(string text, Action<string> applyTextHandler, string visibleColor, string hideColor)
        : this(text, applyTextHandler, visibleColor, hideColor, DefaultTimeBeetwenChar)
    {
    }

    public TypeTextWriter(string text, Action<string> applyTextHandler, string visibleColor, string hideColor,
        float timeBeetwenChar)
    {
        this.applyTextHandler = applyTextHandler;
        this.visibleColor = visibleColor;
        this.hideColor = hideColor;
        // The iterator body runs only on the first MoveNext, so the fields assigned after this
        // line are set by then.
        typeTextProccess = new RecursiveEnumerator(RefreshText(text)).Engine();
        this.timeBeetwenChar = timeBeetwenChar;
        IsSkip = false;
        Text = text;
    }

    private IEnumerator RefreshText(string text)
    {
        // For the text Hi!, the steps give H and then Hi in the typed color with the rest in the
        // other color, and the final line writes Hi! in full. An empty text only writes empty
        // tags.
        for (int i = 0; i < text.Length - 1; ++i)
        {
            if (IsSkip) yield break;
            string tapeText = GetColorText(new string(text.ToCharArray(0, i + 1)), visibleColor);
            tapeText += GetColorText(new string(text.ToCharArray(i + 1, text.Length - i - 1)), hideColor);
            applyTextHandler.Invoke(tapeText);
            yield return WaitSecond.WaitIgnoreTimeScale(timeBeetwenChar);
        }
        applyTextHandler.Invoke(GetColorText(text, visibleColor));
    }

    private string GetColorText(string text, string color)
    {
        return string.Format("[{0}]{1}[-]", color, text);
    }

    #region IEnumerator

    public bool MoveNext()
    {

        return typeTextProccess.MoveNext();
    }

    public void Reset()
    {
        typeTextProccess.Reset();
    }

    public object Current { get { return typeTextProccess.Current; } }

    #endregion

    public void ImmediatelyWriteAll()
    {
        applyTextHandler.Invoke(GetColorText(Text, visibleColor));
        IsSkip = true;
    }
}
