/*
 * Implements IStorager on Unity's PlayerPrefs, keeping each value as a JSON string under its key.
 * The Task versions run their PlayerPrefs access through UnityThread.Factory. The synchronous
 * versions run on the calling thread. Key enumeration is not supported.
 */
using UnityEngine;
using TalreBex.Convertors;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace TalreBex.AssetsManagment
{
    public class PlayerPrefsStorager : IStorager
    {
        private readonly IJsonConvertor jsonConvertor;
        public PlayerPrefsStorager(IJsonConvertor jsonConvertor)
        {
            this.jsonConvertor = jsonConvertor;
        }
        public void Delete(string key)
        {
            if (PlayerPrefs.HasKey(key))
            {
                PlayerPrefs.DeleteKey(key);
            }
        }

        public Task<T> GetData<T>(string name) where T : class
        {
            return UnityThread.Factory.StartNew(() =>
                                {
                                    T result = null;
                                    // PlayerPrefs.GetString returns an empty string for a missing
                                    // key, so the result stays null in that case.
                                    var json = PlayerPrefs.GetString(name);
                                    if (!string.IsNullOrEmpty(json))
                                    {
                                        result = jsonConvertor.ParseJson<T>(json);
                                    }
                                    return result;
                                });
        }

        public Task SaveData<T>(T data, string name) where T : class
        {
            return UnityThread.Factory.StartNew(() =>
                                {
                                    string json = jsonConvertor.ToJson<T>(data);
                                    PlayerPrefs.SetString(name, json);
                                });
        }

        public T GetDataSync<T>(string name) where T : class
        {
            T result = null;
            var json = PlayerPrefs.GetString(name);
            if (!string.IsNullOrEmpty(json))
            {
                result = jsonConvertor.ParseJson<T>(json);
            }
            return result;
        }

        public void SaveDataSync<T>(T data, string name) where T : class
        {
            string json = jsonConvertor.ToJson(data);
            PlayerPrefs.SetString(name, json);
        }

        /// <summary>
        /// Clears every PlayerPrefs entry of the application, not only the keys written through
        /// this class.
        /// </summary>
        public void DeleteAll()
        {
            PlayerPrefs.DeleteAll();
        }

        /// <summary>
        /// Always throws NotSupportedException, so callers that need the key list must use a
        /// different IStorager.
        /// </summary>
        public List<string> GetAllKeys()
        {
            throw new NotSupportedException("PlayerPrefs keys can not be enumerated");
        }
    }
}
