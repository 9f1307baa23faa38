// UrielGuy.SyntaxHighlightingTextBox, a replacement doing the work: a RichTextBox that colours the
// words it is given each time its text changes. A word is a run between separator characters; a
// descriptor either matches a whole word, or a word's beginning and then colours to the end of the
// line. Written from the one caller (the LP model's definition box); only the members it uses.
using System.Drawing;
using System.Windows.Forms;

namespace UrielGuy.SyntaxHighlightingTextBox
{
    public enum DescriptorRecognition { WordMatch, BeginsWith }

    public enum DescriptorType { Simple, ToEOL }

    public class HighlightDescriptor
    {
        public HighlightDescriptor(string token, Color color, Font font, DescriptorType descriptorType, DescriptorRecognition recognition, bool useForAutoComplete)
        {
            Token = token;
            Color = color;
            Font = font;
            DescriptorType = descriptorType;
            DescriptorRecognition = recognition;
            UseForAutoComplete = useForAutoComplete;
        }

        public string Token { get; }
        public Color Color { get; }
        public Font Font { get; }
        public DescriptorType DescriptorType { get; }
        public DescriptorRecognition DescriptorRecognition { get; }
        public bool UseForAutoComplete { get; }
    }

    public class SyntaxHighlightingTextBox : RichTextBox
    {
        bool _highlighting;

        public List<char> Seperators { get; } = new List<char>();

        public List<HighlightDescriptor> HighlightDescriptors { get; } = new List<HighlightDescriptor>();

        /// <summary>Whether completion offers only words that match the typed text; kept for the caller.</summary>
        public bool FilterAutoComplete { get; set; }

        public void AddHighlightDescriptor(DescriptorRecognition recognition, string token, DescriptorType type, Color color, Font font, bool useForAutoComplete)
            => HighlightDescriptors.Add(new HighlightDescriptor(token, color, font, type, recognition, useForAutoComplete));

        public void SetText(string text) => Text = text;

        public void ClearUndoStack() => ClearUndo();

        protected override void OnTextChanged(EventArgs e)
        {
            if (!_highlighting)
            {
                _highlighting = true;
                try
                {
                    highlight();
                }
                finally
                {
                    _highlighting = false;
                }
            }
            base.OnTextChanged(e);
        }

        /// <summary>Resets the whole text to the box's colour and font, then colours every match.</summary>
        void highlight()
        {
            string text = Text;
            int selectionStart = SelectionStart, selectionLength = SelectionLength;
            SelectAll();
            SelectionColor = ForeColor;
            SelectionFont = Font;
            int start = 0;
            while (start < text.Length)
            {
                if (Seperators.Contains(text[start]))
                {
                    start++;
                    continue;
                }
                int end = start;
                while (end < text.Length && !Seperators.Contains(text[end]))
                    end++;
                string word = text.Substring(start, end - start);
                foreach (HighlightDescriptor descriptor in HighlightDescriptors)
                {
                    bool match = descriptor.DescriptorRecognition == DescriptorRecognition.WordMatch
                        ? word == descriptor.Token
                        : word.StartsWith(descriptor.Token, StringComparison.Ordinal);
                    if (!match)
                        continue;
                    int length = end - start;
                    if (descriptor.DescriptorType == DescriptorType.ToEOL)
                    {
                        int eol = text.IndexOf('\n', start);
                        end = eol < 0 ? text.Length : eol;
                        length = end - start;
                    }
                    Select(start, length);
                    SelectionColor = descriptor.Color;
                    SelectionFont = descriptor.Font;
                    break;
                }
                start = end;
            }
            Select(selectionStart, selectionLength);
        }
    }
}
