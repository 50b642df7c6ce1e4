/*
 * Checks whether a resource item is stored and reads its raw bytes.
 */
using System.Threading.Tasks;
using TalreBex;

namespace TalreBex.Storage
{
    public interface IStorageReader
    {
        bool IsExists( ResourceItemData referenceItem );
        Task<byte[]> GetRaw( ResourceItemData referenceItem );
    }
}
