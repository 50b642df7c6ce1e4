/*
 * Minimal clipboard abstraction that stores text and reads it back.
 */
namespace UniClipboard
{
    public interface IBoard
    {
        void SetText(string str);
        string GetText();
    }
}
