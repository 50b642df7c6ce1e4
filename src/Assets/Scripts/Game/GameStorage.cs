/*
 * Gives static access to local key-value data stored through one lazily created storager under a
 * fixed name. Migarate moves saved auth data out of Unity PlayerPrefs into that storager and
 * removes the old entry only afterwards.
 */
using System.Threading.Tasks;
using Assets.Scripts.Game.Models;
using TalreBex.AssetsManagment;
using UnityEngine;

namespace Assets.Scripts.Game
{
    public class GameStorage
    {
        private static IStorager _playerPrefsStorager;

        /// <summary>
        /// Created on first access and reused afterwards; GetData and SaveData both go through this
        /// single instance.
        /// </summary>
        public static IStorager PlayerPrefsStorager
        {
            get
            {
                return _playerPrefsStorager ?? (_playerPrefsStorager = new MultyFileKeyValueStorager(GameApp.JsonConvertor, "BIS_gameLocalData"));
            }
        }
        
        public static Task<T> GetData<T>(string name) where T : class
        {
            return PlayerPrefsStorager.GetData<T>(name);
        }

        public static Task SaveData<T>(T data, string name) where T : class
        {
            return PlayerPrefsStorager.SaveData<T>(data, name);
        }

        /// <summary>
        /// Because the method is async void, callers cannot await it or catch its exceptions, and
        /// they get no signal when the move has finished. It does nothing when the PlayerPrefs key
        /// is absent.
        /// </summary>
        public static async void Migarate()
        {
            // from PlayerPrefsStorage to MultyFileKeyValueStorager
            if (PlayerPrefs.HasKey("PlayerAuthData"))
            {
                PlayerPrefsStorager playerPrefsStorager = new PlayerPrefsStorager(GameApp.JsonConvertor);
                PlayerAuthData playerAuthData = playerPrefsStorager.GetDataSync<PlayerAuthData>("PlayerAuthData");
                // The old key is deleted only after the save finishes.
                await GameStorage.PlayerPrefsStorager.SaveData<PlayerAuthData>(playerAuthData, "PlayerAuthData");
                PlayerPrefs.DeleteKey("PlayerAuthData");
            }
        }
        
    }
}
