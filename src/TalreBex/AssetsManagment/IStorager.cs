/*
 * Key-based storage of class objects: get and save both async and sync, delete one key or all, and
 * list keys.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalreBex.AssetsManagment
{
    public interface IStorager
    {
        void Delete( string key );
        Task<T> GetData<T>( string name ) where T : class;
        Task SaveData<T>( T data, string name ) where T : class;
        T GetDataSync<T>( string name ) where T :  class;
        void SaveDataSync<T>( T data, string name ) where T :  class;
        void DeleteAll();
        List <string> GetAllKeys();
    }

}
