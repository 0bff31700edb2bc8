namespace RtuAdmin.App.Utilities
{
    /// <summary>
    /// A drop-down entry pairing text with an ImageList index. The index -1 means no icon.
    /// </summary>
    public class ComboBoxExItem
    {
        private string _text;

        public ComboBoxExItem() : this("")
        {
        }

        public ComboBoxExItem(string text)
            : this(text, -1)
        {
        }

        public ComboBoxExItem(string text, int imageIndex)
        {
            _text = text;
            ImageIndex = imageIndex;
        }

        public int ImageIndex { get; set; }

        public string Text {
            get { return _text; }
            set { _text = value; }
        }

        public override string ToString()
        {
            return _text;
        }

    }
}
