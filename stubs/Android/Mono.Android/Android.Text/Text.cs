// Stand-in for android.text: spannable text (the spans only colour it, so the stand-in keeps just the text), HTML
// parsing to plain text, input types and the text-change event arguments.
using System;
using System.Collections.Generic;
using System.Net;
using System.Text.RegularExpressions;
using Java.Lang;

namespace Android.Text
{
    /// <summary>
    /// Is24HourFormat is fixed at true here, where Android follows the device setting and locale.
    /// </summary>
    public interface ISpanned : ICharSequence
    {
    }

    public class SpannableStringBuilder : Java.Lang.Object, ISpanned
    {
        readonly string _text;

        public SpannableStringBuilder(string text)
        {
            _text = text ?? "";
        }

        public void SetSpan(Java.Lang.Object what, int start, int end, SpanTypes flags)
        {
        }

        public override string ToString() => _text;
    }

    public enum SpanTypes
    {
        ExclusiveExclusive = 33
    }

    public static class Html
    {
        public static ISpanned FromHtml(string source)
        {
            var text = Regex.Replace(source ?? "", @"<br\s*/?>|</p>", "\n", RegexOptions.IgnoreCase);
            // Android collapses whitespace and line breaks in the source; here they stay in the
            // text.
            return new SpannableStringBuilder(WebUtility.HtmlDecode(Regex.Replace(text, "<[^>]*>", "")));
        }
    }

    [Flags]
    public enum InputTypes
    {
        ClassNumber = 2,
        NumberFlagDecimal = 0x2000
    }

    public class TextChangedEventArgs : EventArgs
    {
        public TextChangedEventArgs(IEnumerable<char> text, int start, int beforeCount, int afterCount)
        {
            Text = text;
            Start = start;
            BeforeCount = beforeCount;
            AfterCount = afterCount;
        }

        public IEnumerable<char> Text { get; }

        public int Start { get; }

        public int BeforeCount { get; }

        public int AfterCount { get; }
    }

    public class AfterTextChangedEventArgs : EventArgs
    {
    }
}

namespace Android.Text.Format
{
    public static class DateFormat
    {
        public static bool Is24HourFormat(Content.Context context) => true;
    }
}

namespace Android.Text.Style
{
    public class ForegroundColorSpan : Java.Lang.Object
    {
        public ForegroundColorSpan(Graphics.Color color)
        {
        }
    }
}
