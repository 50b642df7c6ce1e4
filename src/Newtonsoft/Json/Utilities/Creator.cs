/*
 * Delegate that builds and returns a T from no arguments.
 */
namespace Newtonsoft.Json.Utilities
{
    internal delegate T Creator<T>();
}
