/*
 * Keeps the latest maintenance window reported by the server, stores it under the
 * "MaintenanceData" key and raises MaintenanceChanged when it changes. Init loads the stored value
 * and raises the event after loading. HandleMaintenance wraps a response task and applies any
 * Maintenance payload before handing the same task back, so callers can chain it onto any request.
 * IsMaintenanceTime then checks a seconds timestamp against whatever window is held at that
 * moment.
 */
using Assets.Scripts.Game.ApiModels;
using Assets.Scripts.Game.ApiModels.Data;
using Assets.Scripts.Game.EventModels;
using Assets.Scripts.Game.Events;
using TalreBex;
using TalreBex.Helpers;
using TeldaRen;
using System.Threading.Tasks;

namespace Assets.Scripts.Game {
    public class Maintainer {

        /// <summary>
        /// Starts as a no-op lambda so the delegate is non-null before anyone subscribes; the event
        /// accessors below add to and remove from this field.
        /// </summary>
        GameEventHandler<MaintenanceChangedEvent> maintenanceChangedHandler = (d) => { };

        public Maintainer() {

        }

        #region storage
        /// <summary>
        /// Reads and writes below must use the same storage key, or Init would never see what
        /// ApplyMaintenance saved.
        /// </summary>
        private Task<MaintenanceData> GetMaintenanceData() {
            return GameStorage.GetData<MaintenanceData>("MaintenanceData");
        }

        private Task SaveMaintenanceData(MaintenanceData maintenanceData) {
            return GameStorage.SaveData<MaintenanceData>(maintenanceData, "MaintenanceData");
        }
        #endregion

        /// <summary>
        /// Null means no maintenance window is known; only Init and ApplyMaintenance assign it.
        /// </summary>
        public MaintenanceData MaintenanceData { get; private set; }

        /// <summary>
        /// The new value replaces the old one first, then the two are compared on Description,
        /// EndDateTimeUtc and StartDateTimeUtc. Example: previous null and new non-null counts as a
        /// change; two objects with equal fields do not, so nothing is saved and no event fires.
        /// </summary>
        Task ApplyMaintenance(MaintenanceData maintenance) {
            MaintenanceData prevMaintenanceData = MaintenanceData;
            MaintenanceData = maintenance;

            bool isDataChanged = false;

            if (prevMaintenanceData == null && MaintenanceData == null) {
                isDataChanged = false;
            } else if (prevMaintenanceData == null || MaintenanceData == null) {
                isDataChanged = true;
            } else if (prevMaintenanceData.Description != MaintenanceData.Description) {
                isDataChanged = true;
            } else if (prevMaintenanceData.EndDateTimeUtc != MaintenanceData.EndDateTimeUtc) {
                isDataChanged = true;
            } else if (prevMaintenanceData.StartDateTimeUtc != MaintenanceData.StartDateTimeUtc) {
                isDataChanged = true;
            }

            if (!isDataChanged) {
                // An already completed task lets callers chain the same way whether or not
                // anything was saved.
                return Task.FromResult<object>(null);
            }

            // The event fires before the save is started, so handlers already see the new
            // MaintenanceData even if the save later fails.
            OnMaintenanceChanged(new MaintenanceChangedEvent());
            return SaveMaintenanceData(maintenance);
        }

        /// <summary>
        /// Reads Result only when the task is not faulted, and applies maintenance only when the
        /// response carries it; in every case the caller gets the original task back, after the
        /// save when one happens.
        /// </summary>
        public Task<T> HandleMaintenance<T>( Task<T> task) where T : BaseResponseModel {
            if (task.IsFaulted == false) {
                if (task.Result != null) {
                    if (task.Result.Maintenance != null) {
                        return ApplyMaintenance(task.Result.Maintenance).SThen<T>(t => {
                            return task;
                        });
                    }
                }
            }
            
            return task;
        }
        
        /// <summary>
        /// Both window ends are inclusive: with start 1000 and end 2000, timestamps 1000 and 2000
        /// return true and 2001 returns false. With no window held it is false.
        /// </summary>
        public bool IsMaintenanceTime(int secondsTimeStamp) {
            MaintenanceData maintenanceData = MaintenanceData;


            if (maintenanceData == null) {
                return false;
            }

            int currentTimeSecond = secondsTimeStamp;
            bool isMaintenanceTime = maintenanceData.StartDateTimeUtc <= currentTimeSecond && currentTimeSecond <= maintenanceData.EndDateTimeUtc;
            return isMaintenanceTime;
        }

        /// <summary>
        /// The loaded value replaces MaintenanceData without any comparison, and the event is
        /// raised even when nothing was stored.
        /// </summary>
        public Task Init() {
            return Task.FromResult<object>(null)
                         .OkTaskVoid(() => GetMaintenanceData()
                         .OkVoid((task) => {
                              MaintenanceData = task.Result;
                              OnMaintenanceChanged(new MaintenanceChangedEvent());
                          }));
        }


        #region Events

        public event GameEventHandler<MaintenanceChangedEvent> MaintenanceChanged {
            add { maintenanceChangedHandler += value; }
            remove { maintenanceChangedHandler -= value; }
        }

        /// <summary>
        /// Copies the delegate to a local before the call, the usual pattern so the null check and
        /// the invoke see the same delegate.
        /// </summary>
        protected virtual void OnMaintenanceChanged(MaintenanceChangedEvent e) {
            GameEventHandler<MaintenanceChangedEvent> handler = maintenanceChangedHandler;
            if (handler != null) {
                handler(e);
            }
        }

        #endregion

    }
}
