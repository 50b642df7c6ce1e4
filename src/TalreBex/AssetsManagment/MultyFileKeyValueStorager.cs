/*
 * Implements IStorager by keeping one JSON file per key through a FileSaver rooted at the given
 * base folder. Values are serialised with the injected IJsonConvertor and written as UTF-8 bytes.
 * The asynchronous methods wrap the synchronous ones.
 */
using UnityEngine;
using TalreBex.Convertors;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalreBex.AssetsManagment
{
    public class MultyFileKeyValueStorager : IStorager
    {
        private readonly IJsonConvertor jsonConvertor;
        private readonly FileSaver fileSaver;
        public MultyFileKeyValueStorager(IJsonConvertor jsonConvertor, string baseFolder)
        {
            this.jsonConvertor = jsonConvertor;
            this.fileSaver = new FileSaver(baseFolder);

        }
        public void Delete(string key)
        {
            fileSaver.Delete(key);
        }

        public Task<T> GetData<T>(string name) where T : class
        {
            // The read happens synchronously on the calling thread. The task is already complete
            // when returned.
            return Task.FromResult<T>(GetDataSync<T>(name));
        }

        public Task SaveData<T>(T data, string name) where T : class
        {
            // Queues the write on the Unity thread, so it happens after this call returns.
            return UnityThread.Factory.StartNew(()=>SaveDataSync<T>(data, name));
        }

        public T GetDataSync<T>(string name) where T : class
        {
            T result = null;
            var json = fileSaver.LoadText(name);
            // A missing file (null from LoadText) or an empty file gives null, not a parse error.
            if (!string.IsNullOrEmpty(json))
            {
                result = jsonConvertor.ParseJson<T>(json);
            }
            return result;
        }

        public void SaveDataSync<T>(T data, string name) where T : class
        {
            string json = jsonConvertor.ToJson(data);
            var utf8 = new System.Text.UTF8Encoding();
            var bytes = utf8.GetBytes(json);

            fileSaver.Save(name, bytes);
        }

        public void DeleteAll()
        {
            fileSaver.DeleteAll();
        }

        /// <summary>
        /// Keys are the file names in the items folder. Unlike FileSaver.IsExists, this listing
        /// does not check temp markers.
        /// </summary>
        public List<string> GetAllKeys()
        {
            return fileSaver.GetFiles();
        }
    }
}
