// Stands in for the Unity engine: UnityEngine.TextEditor. Copy puts the selected text in CopyBuffer, the stand-in's clipboard.
namespace UnityEngine
{
	public class TextEditor
	{
		private int _selectStart;
		private int _selectEnd;

		public static string CopyBuffer { get; private set; }

		public GUIContent content { get; set; } = new GUIContent(string.Empty);

		public void SelectAll()
		{
			_selectStart = 0;
			_selectEnd = content.text == null ? 0 : content.text.Length;
		}

		public void Copy()
		{
			if (_selectEnd > _selectStart)
				CopyBuffer = content.text.Substring(_selectStart, _selectEnd - _selectStart);
		}
	}
}
