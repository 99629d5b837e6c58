namespace FenraNo.CustomControls
{
    /// <summary>
    /// A hyperlink found in the text of a <see cref="SiCRichTextBox"/>: where it stands, its label and its address.
    /// </summary>
    public class HyperLinkdData
    {
        public HyperLinkdData(int index, string label, string address, SiCHyperlink link, bool isWithLabel = true)
        {
            HyperLinkIndex = index;
            Label = label;
            Address = address;
            Link = link;
            IsWithLabel = isWithLabel;
        }

        /// <summary>
        /// Position of the link in the plain text.
        /// </summary>
        public int HyperLinkIndex { get; set; }

        public string Label { get; }

        public string Address { get; }

        public SiCHyperlink Link { get; }

        /// <summary>
        /// <c>false</c> when the address itself is shown as the label.
        /// </summary>
        public bool IsWithLabel { get; }
    }
}
