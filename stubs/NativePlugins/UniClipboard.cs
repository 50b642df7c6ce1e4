// Stand-in for UniClipboard (the system clipboard is not here): the text is kept in memory.
namespace UniClipboard
{
    /// <summary>The clipboard; it holds its text in memory.</summary>
    public class UniClipboard
    {
        private static readonly IBoard board = new MemoryBoard();

        public static void SetText(string str)
        {
            board.SetText(str);
        }

        private class MemoryBoard : IBoard
        {
            private string text;

            public void SetText(string str)
            {
                this.text = str;
            }

            public string GetText()
            {
                return this.text;
            }
        }
    }
}
