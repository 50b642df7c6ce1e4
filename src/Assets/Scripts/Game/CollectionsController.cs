/*
 * Keeps a player's collection items in two lists reached through the constructor's delegates: one
 * holding owned counts and one holding counts marked as new, both matched by Id. Adding,
 * subtracting and spending methods change the Count of entries in those lists in place. Several of
 * them then call GameLogic.Instance.PlayerStorage.NotifyStatsChanged so that stored stats update.
 * Query methods turn counts into totals, 0-or-1 ownership flags and completeness checks over lists
 * of CollectionsSpawnProbabilityData, comparing each collection_name with Id. Static helpers pick
 * random entries and gather qualities, and a one-shot flag defers opening the map collection popup
 * until CheckIfOpenCollectionsMapPopup runs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.UI.Popups;
using Context.Collections;
using TalreBex.Helpers;
using TalreBex.UI.Canvas;
using TeldaRen;

namespace Assets.Scripts.Game
{
    public class CollectionsController
    {
        /// <summary>
        /// Returns the owned-items list; it is called anew on every lookup, so the controller works
        /// on whatever list the delegate currently returns and never caches it.
        /// </summary>
        private readonly Func<List<CollectionUserType>> collectionFunc;
        /// <summary>
        /// Returns the list of items marked as new; an entry counts as new only while its Count is
        /// above 0, and clearing sets Count to 0 instead of removing the entry.
        /// </summary>
        private readonly Func<List<CollectionUserType>> newCollectionFunc;
        /// <summary>
        /// One-shot request flag, set by NeedOpenMapCollectionPopup and cleared by
        /// CheckIfOpenCollectionsMapPopup.
        /// </summary>
        private bool openMapCollectionPopup;

        public CollectionsController(Func<List<CollectionUserType>> func,
            Func<List<CollectionUserType>> newCollectionFunc)
        {
            this.collectionFunc = func;
            this.newCollectionFunc = newCollectionFunc;
        }

        /// <summary>
        /// Adds amount to the owned entry whose Id equals name, or creates matching entries in both
        /// the owned and new lists when none is owned. If the owned entry exists with Count 0,
        /// every new-list entry with the same Id and Count 0 is raised by amount too, so a
        /// re-acquired item shows as new. An existing owned entry keeps its stored Quality.
        /// Example: owned x at 0 and new x at 0 with amount 2 give owned 2 and new 2; owned x at 3
        /// gives owned 5 and leaves new unchanged.
        /// </summary>
        public void AddCollectionItem(string name, int amount, string quality)
        {
            var userCollection = GetUserCollectionById(name);
            if (userCollection != null)
            {
                if(userCollection.Count == 0){
                    for (int i = 0; i < newCollectionFunc().Count; i++)
                    {
                        if(newCollectionFunc() [i].Id == userCollection.Id && newCollectionFunc() [i].Count == 0){
                            newCollectionFunc() [i].Count += amount;
                        }
                    }
                }
                userCollection.Count += amount;
                GameLogic.Instance.PlayerStorage.NotifyStatsChanged();
                return;
            }

            // When nothing is owned, separate objects are created for the two lists so that later
            // changes to one Count do not show up in the other.
            userCollection = new CollectionUserType
            {
                Id = name,
                Count = amount,
                Quality = quality
            };
            this.collectionFunc().Add(userCollection);

            var newUserCollection = new CollectionUserType
            {
                Id = name,
                Count = amount,
                Quality = quality
            };
            this.newCollectionFunc().Add(newUserCollection);

            GameLogic.Instance.PlayerStorage.NotifyStatsChanged();
        }

        /// <summary>
        /// Groups the entries by collection_name and counts repeats, using the first entry of each
        /// name as the dictionary key and as the source of its quality. Before each add, a positive
        /// new count for that name is reset to 0, so AddCollectionItem's new-marking decides the
        /// fresh value. Example: [x, y, x] becomes {x: 2, y: 1}, followed by AddCollectionItem(x,
        /// 2, ...) and AddCollectionItem(y, 1, ...).
        /// </summary>
        public void AddCollectionItemsList(List<CollectionsSpawnProbabilityData> dataList)
        {
            Dictionary<CollectionsSpawnProbabilityData, int> tempDataList = new Dictionary<CollectionsSpawnProbabilityData, int>();
            foreach (CollectionsSpawnProbabilityData temp in dataList)
            {
                bool added = false;
                // A linear scan by name instead of a key lookup, because grouping is by
                // collection_name and not by the data object itself.
                foreach (KeyValuePair<CollectionsSpawnProbabilityData, int> tempData in tempDataList)
                {
                    if (tempData.Key.collection_name == temp.collection_name)
                    {
                        tempDataList[tempData.Key]++;
                        added = true;
                        break;
                    }
                }
                if (!added)
                {
                    tempDataList.Add(temp, 1);
                }
            }

            foreach (KeyValuePair<CollectionsSpawnProbabilityData, int> tempData in tempDataList)
            {
                foreach (CollectionUserType userCollectionNewTemp in newCollectionFunc()) {
                    if(userCollectionNewTemp.Id == tempData.Key.collection_name && userCollectionNewTemp.Count > 0){
                        userCollectionNewTemp.Count = 0;
                    }
                }
                this.AddCollectionItem(tempData.Key.collection_name, tempData.Value, tempData.Key.collection_quality);
            }
        }

        /// <summary>
        /// Returns the first owned entry whose Id equals id, or null when none matches; the other
        /// owned lookups and counts build on it.
        /// </summary>
        public CollectionUserType GetUserCollectionById(string id)
        {
            CollectionUserType userCollection = null;
            foreach (CollectionUserType userCollectionTemp in collectionFunc())
            {
                if (userCollectionTemp.Id == id)
                {
                    userCollection = userCollectionTemp;
                    break;
                }
            }

            return userCollection;
        }

        /// <summary>
        /// The same first-match lookup over the new list, giving null when the id is absent.
        /// </summary>
        public CollectionUserType GetNewUserCollectionById(string id)
        {
            CollectionUserType userCollection = null;
            foreach (CollectionUserType userCollectionTemp in newCollectionFunc())
            {
                if (userCollectionTemp.Id == id)
                {
                    userCollection = userCollectionTemp;
                    break;
                }
            }
            return userCollection;
        }

        /// <summary>
        /// Subtracts amount exactly as given, with no lower bound check. An unknown name changes
        /// nothing, and no stats notification is raised.
        /// </summary>
        public void SubstractCollectionItem(string name, int amount)
        {
            CollectionUserType userCollection = GetUserCollectionById(name);
            if (userCollection != null)
            {
                userCollection.Count -= amount;
                return;
            }
        }

        /// <summary>
        /// Returns the owned Count for name, and 0 for null, empty or unknown names.
        /// </summary>
        public int GetCollectionAmount(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            int collectionAmount = 0;
            CollectionUserType collection = GetUserCollectionById(name);
            if (collection != null)
            {
                collectionAmount = collection.Count;
            }
            return collectionAmount;
        }

        /// <summary>
        /// Reads the new list instead of the owned one, so a result above 0 means the item is
        /// currently marked new.
        /// </summary>
        public int GetNewCollectionAmount(string name)
        {
            if (string.IsNullOrEmpty(name))
            {
                return 0;
            }
            int collectionAmount = 0;
            CollectionUserType collection = GetNewUserCollectionById(name);
            if (collection != null)
            {
                collectionAmount = collection.Count;
            }
            return collectionAmount;
        }

        /// <summary>
        /// Clears the new mark by setting Count to 0 and notifies only when the item was marked;
        /// unknown or already-cleared names do nothing.
        /// </summary>
        public void RemoveNewCollectionInfo(string name)
        {
            if (GetNewCollectionAmount(name) > 0)
            {
                CollectionUserType collection = GetNewUserCollectionById(name);
                collection.Count = 0;
                GameLogic.Instance.PlayerStorage.NotifyStatsChanged();
            }
        }

        /// <summary>
        /// Clears the new mark for every collection_name in the list, notifying once for each entry
        /// that was actually cleared.
        /// </summary>
        public void RemoveAllNewCollectionInfoByIslandData(List<CollectionsSpawnProbabilityData> dataList)
        {
            foreach (CollectionsSpawnProbabilityData data in dataList)
            {
                RemoveNewCollectionInfo(data.collection_name);
            }
        }

        /// <summary>
        /// Turns an owned count into an ownership flag: 3 becomes 1, 1 stays 1 and 0 stays 0, while
        /// values below 1 pass through unchanged.
        /// </summary>
        public int GetCollectionCount0or1(string type)
        {
            int collectionCount =  GetCollectionAmount(type);
            return collectionCount > 1 ? 1 : collectionCount;
        }

        /// <summary>
        /// Counts how many of the given names are owned at least once, so each owned name adds 1
        /// regardless of its count. Example: counts {a: 3, b: 0, c: 1} for [a, b, c] give 2.
        /// </summary>
        public int GetCollectionsAmountOfTypes(List<string> types)
        {
            if (types == null || types.Count == 0)
            {
                return 0;
            }
            int amount = 0;
            for (int i = 0; i < types.Count; i++)
            {
                amount += GetCollectionCount0or1(types[i]);
            }
            return amount;
        }

        /// <summary>
        /// Reads collection_name from each entry; null or empty input yields 0.
        /// </summary>
        public int GetCollectionsAmountOfTypes(List<CollectionsSpawnProbabilityData> probabilityData)
        {
            if (probabilityData == null || probabilityData.Count == 0)
            {
                return 0;
            }
            int amount = 0;
            for (int i = 0; i < probabilityData.Count; i++)
            {
                amount += GetCollectionCount0or1(probabilityData[i].collection_name);
            }
            return amount;
        }

        /// <summary>
        /// Returns the number of entries in the room's CollectionsList regardless of what the
        /// player owns, and 0 for a null room or list.
        /// </summary>
        public int GetCollectionsTotalCountForRoom(BingoLobbyConfigItem room)
        {
            if (room == null || room.CollectionsList == null || room.CollectionsList.Count == 0)
            {
                return 0;
            }
            return room.CollectionsList.Count;
        }

        /// <summary>
        /// With non-negative counts, true only when every listed entry is owned at least once; null
        /// or empty lists are never complete. Example: three entries with counts 2, 1 and 0 give
        /// flags summing to 2, which is not 3, so the result is false.
        /// </summary>
        public bool IsCollectionComplete(List<CollectionsSpawnProbabilityData> collectionSpawnData)
        {
            int count = 0;
            if (collectionSpawnData == null || collectionSpawnData.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < collectionSpawnData.Count; i++)
            {
                CollectionsSpawnProbabilityData info = collectionSpawnData[i];
                count += GetCollectionCount0or1(info.collection_name);

            }
            return count == collectionSpawnData.Count;
        }

        /// <summary>
        /// Returns true as soon as any listed name has a positive new count, and false for null or
        /// empty lists.
        /// </summary>
        public bool IsCollectionHasNewItems(List<CollectionsSpawnProbabilityData> collectionSpawnData)
        {
            if (collectionSpawnData == null || collectionSpawnData.Count == 0)
            {
                return false;
            }
            for (int i = 0; i < collectionSpawnData.Count; i++)
            {
                CollectionsSpawnProbabilityData info = collectionSpawnData[i];
                if (GetNewCollectionAmount(info.collection_name) > 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Hands Randoms.GetRandomOption a filter on collection_quality and uses probability as
        /// each entry's weight; a null availableQualityNames lets every quality through.
        /// </summary>
        public static CollectionsSpawnProbabilityData GetRandomCollection(List<CollectionsSpawnProbabilityData> collectionsSpawnProbability, List<string> availableQualityNames)
        {
            return Randoms.GetRandomOption(collectionsSpawnProbability, o=>availableQualityNames == null || availableQualityNames.Contains(o.collection_quality), o => o.probability);
        }

        /// <summary>
        /// Returns null for null or empty input and skips null entries while matching
        /// collection_quality against quality.
        /// </summary>
        public static List<string> GetBoostersByQuality(List<CollectionsSpawnProbabilityData> collectionsSpawnProbability, string quality)
        {
            if (collectionsSpawnProbability == null)
            {
                return null;
            }

            if (collectionsSpawnProbability.Count == 0)
            {
                return null;
            }
            List<string> result = new List<string>();
            for (int i = 0; i < collectionsSpawnProbability.Count; i++)
            {
                CollectionsSpawnProbabilityData collection = collectionsSpawnProbability[i];
                if (collection == null)
                {
                    continue;                    
                }
                if (collection.collection_quality == quality)
                {
                    result.Add(collection.collection_quality);
                }
            }

            return result;
        }

        /// <summary>
        /// Scans the whole list, so the last entry whose collection_name equals id wins; returns an
        /// empty string when none matches.
        /// </summary>
        public string GetCollectionQuality(List<CollectionsSpawnProbabilityData> collectionsSpawnProbability, string id){
            string quality = string.Empty;
            foreach (var item in collectionsSpawnProbability)
            {
                if(id == item.collection_name){
                    quality = item.collection_quality;
                }
            }
            return quality;
        }

        /// <summary>
        /// Collects each distinct collection_quality in first-seen order, skipping null entries;
        /// returns null, not an empty list, for null or empty input.
        /// </summary>
        public static List<string> GetBoosterQualities(List<CollectionsSpawnProbabilityData> collectionsSpawnProbability)
        {
            if (collectionsSpawnProbability == null)
            {
                return null;
            }

            if (collectionsSpawnProbability.Count == 0)
            {
                return null;
            }
            List<string> result = new List<string>();
            for (int i = 0; i < collectionsSpawnProbability.Count; i++)
            {
                CollectionsSpawnProbabilityData collection = collectionsSpawnProbability[i];
                if (collection == null)
                {
                    continue;                    
                }
                if(!result.Contains(collection.collection_quality)){
                    result.Add(collection.collection_quality);
                }
            }

            return result;
        }

        /// <summary>
        /// Spends one of each listed item, but only when the set is complete; otherwise it logs an
        /// error and changes nothing, so a partial set is never consumed.
        /// </summary>
        public void DecrementCollectionValues(List<CollectionsSpawnProbabilityData> collectionSpawnData)
        {
            if (!IsCollectionComplete(collectionSpawnData))
            {
                LLogger.Current.Error("[CollectionsController] Can't decrement collections!");
                return;
            }

            foreach (CollectionsSpawnProbabilityData data in collectionSpawnData)
            {
                this.SubstractCollectionItem(data.collection_name, 1);
            }
        }

        /// <summary>
        /// The flag is cleared before the popup is shown, so one request opens it once even if this
        /// method is called repeatedly.
        /// </summary>
        public void CheckIfOpenCollectionsMapPopup()
        {
            if(openMapCollectionPopup){
                openMapCollectionPopup = false;
                CollectionOnMapPopup popup = PopupsContainer.Get<CollectionOnMapPopup>("Popup.CollectionOnMap");
                popup.Init();
                popup.Show(true);
            }
        }

        public void NeedOpenMapCollectionPopup(){
            openMapCollectionPopup = true;
        }

        /// <summary>
        /// Uses the same last-match scan as GetCollectionQuality and returns an empty string when
        /// nothing matches.
        /// </summary>
        public string GetCollectionQualityByAlias(List<CollectionsSpawnProbabilityData> dataList, string name){
            string quality = string.Empty;
            foreach (var item in dataList)
            {
                if(item.collection_name == name){
                    quality = item.collection_quality;
                }
            }
            return quality;
        }

        /// <summary>
        /// Spares are the copies beyond the first of each owned item of the given quality: counts
        /// 1, 3 and 4 give 0 + 2 + 3 = 5.
        /// </summary>
        public int GetSpareCountByQuality(string quality)
        {
            int spareCount = 0;
            foreach (var userCollection in this.collectionFunc())
            {
                if(userCollection.Quality == quality && userCollection.Count > 1)
                {
                    spareCount = spareCount + (userCollection.Count - 1);
                }
            }
            return spareCount;
        }

        /// <summary>
        /// Removes amount spare copies of the given quality, never taking an item below Count 1,
        /// and refuses with a logged error when there are too few spares. Items are drained in list
        /// order, and the last one drained may be only partly used. Example: counts A 4 and B 3
        /// with amount 4: A gives 3 and drops to 1, then B is limited to 1 and drops to 2, for a
        /// total of 4.
        /// </summary>
        public void DecreaseSpareCollections(string quality, int amount)
        {
            int count = GetSpareCountByQuality(quality);
            if (count < amount)
            {
                UnityEngine.Debug.LogError("Can't decrease spare collections: " + quality + " " + amount + " because not enough!");
                return;
            }
            int amountTemp = 0;
            foreach (var userCollection in this.collectionFunc())
            {
                if (amountTemp == amount)
                    break;

                if (amountTemp > amount)
                    return;

                if (userCollection.Quality == quality && userCollection.Count > 1)
                {
                    int amountDeleted = userCollection.Count - 1;
                    // Shrinks this item's share so that the running total never passes amount.
                    while (amountTemp + amountDeleted > amount)
                    {
                        amountDeleted--;
                    }
                    userCollection.Count -= amountDeleted;
                    amountTemp += amountDeleted;
                }
            }
            GameLogic.Instance.PlayerStorage.NotifyStatsChanged();
        }

        /// <summary>
        /// Gathers the entries whose collection_quality matches, then picks one of them by an index
        /// from Randoms.RandomRange.
        /// </summary>
        public CollectionsSpawnProbabilityData GetRandomItemByQuality(List<CollectionsSpawnProbabilityData> dataList, string quality)
        {
            List<CollectionsSpawnProbabilityData> tempDataList = new List<CollectionsSpawnProbabilityData>();
            foreach (var tempData in dataList)
            {
                if (tempData.collection_quality == quality)
                {
                    tempDataList.Add(tempData);
                }
            }
            int randomIndex = Randoms.RandomRange(0, tempDataList.Count);
            return tempDataList[randomIndex];
        }

        /// <summary>
        /// True for an id that is not owned at all, or that is owned with a positive new count;
        /// false for an owned item that is not marked new. Only the first owned match is checked.
        /// </summary>
        public bool IsCollectionItemNew(string id){
            bool result = true;
            foreach (var item in this.collectionFunc())
            {
                if(item.Id == id){
                    result = false;
                    foreach (var itemNew in this.newCollectionFunc())
                    {
                        if(itemNew.Id == id && itemNew.Count > 0){
                            result = true;
                            return result;
                        }
                    }
                    break;
                }
            }
            return result;
        }

        /// <summary>
        /// For each entry, lowers the first owned match by one without going below 0 and clears the
        /// first new match. Names found in neither list are skipped, and one notification follows
        /// all the changes.
        /// </summary>
        public void DecreaseCollectionsAmount(List<CollectionsSpawnProbabilityData> data){
            foreach (var item in data)
            {
                foreach (var itemOld in this.collectionFunc())
                {
                    if(item.collection_name == itemOld.Id){
                        if(itemOld.Count > 0){
                            itemOld.Count--;
                        }
                        break;
                    }
                }
                foreach (var itemNew in this.newCollectionFunc())
                {
                    if(item.collection_name == itemNew.Id){
                        if(itemNew.Count > 0){
                            itemNew.Count = 0;
                        }
                        break;
                    }
                }
            }

            GameLogic.Instance.PlayerStorage.NotifyStatsChanged();
        }
    }
}
