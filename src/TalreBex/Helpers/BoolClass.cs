namespace TalreBex.Helpers
{
    /// <summary>
    /// A bool that is a reference type, so it can be the result of the task helpers, which take
    /// only classes. It converts to and from bool both ways; (BoolClass)true is True itself.
    /// </summary>
    public class BoolClass
    {
        public static readonly BoolClass True = new BoolClass(true);
        public static readonly BoolClass False = new BoolClass(false);

        public BoolClass(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }

        public static implicit operator bool(BoolClass value)
        {
            return value.Value;
        }

        public static implicit operator BoolClass(bool value)
        {
            return value ? True : False;
        }
    }
}
