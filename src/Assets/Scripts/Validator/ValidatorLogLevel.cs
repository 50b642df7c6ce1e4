/*
 * Severity levels, numbered so that a higher value is more severe.
 */
namespace Assets.Scripts.Validator
{
    public enum ValidatorLogLevel
    {
        Error = 4,
        Warning = 3,
        Debug = 2
    }
}
