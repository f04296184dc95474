// Stand-in for the MSHTML document that Inspector.HTMLEditor gives: the members read late-bound
// (document.selection.createRange().text), over the text selected in the inspector's body.
namespace mshtml
{
	public class HTMLDocument
	{
		private string selected;
		internal HTMLDocument(string selected) { this.selected = selected; }
		public HTMLSelectionObject selection { get { return new HTMLSelectionObject(selected); } }
	}

	public class HTMLSelectionObject
	{
		private string selected;
		internal HTMLSelectionObject(string selected) { this.selected = selected; }
		public HTMLTxtRange createRange() { return new HTMLTxtRange { text = selected }; }
	}

	public class HTMLTxtRange
	{
		public string text { get; internal set; }
	}
}
