/*
 * Keeps per-machine play statistics in memory and saves them through the storager under the key
 * MachinesData. InitLocalMachinesData must complete before the count and last/most-played methods
 * run, because they read the loaded object directly. Each increment saves the whole object again.
 */
namespace Slotmachine.LocalMachines {
    using TalreBex;
    using TalreBex.AssetsManagment;
    using Slotmachine.Loby;
    using System.Threading.Tasks;

    public class LocalMachinesController {
        private readonly IStorager storager;
        private readonly SlotmachineController slotmachineController;
        private MachinesLocalData machinesLocalData;

        public LocalMachinesController(IStorager storager, SlotmachineController slotmachineController) {
            this.storager = storager;
            this.slotmachineController = slotmachineController;
        }

        private Task SaveMachinesData(MachinesLocalData machinesData) {
            return this.storager.SaveData(machinesData, "MachinesData");
        }

        private Task<MachinesLocalData> GetMachinesData() {
            return this.storager.GetData<MachinesLocalData>("MachinesData");
        }

        /// <summary>
        /// Counts one showing of the machine and saves at once; the save task is not waited on.
        /// </summary>
        public void IncShownCount(string alias) {
            this.machinesLocalData.IncShownCount(alias);
            this.SaveLocalMachineData();
        }

        /// <summary>
        /// Requires an ActiveSlotmachine on the owning controller.
        /// </summary>
        public void IncShownCountCurrentMachine() {
            this.IncShownCount(slotmachineController.ActiveSlotmachine.Alias);
        }

        /// <summary>
        /// An unknown alias counts as zero.
        /// </summary>
        public int GetShownCount(string alias) {
            var md = this.machinesLocalData.MachinesData.Find(x => x.Alias == alias);
            return (md != null) ? md.ShownCount : 0;
        }

        public int GetShownCountCurrentMachine() {
            return this.GetShownCount(slotmachineController.ActiveSlotmachine.Alias);
        }

        /// <summary>
        /// Null until some machine's shown count has been increased.
        /// </summary>
        public string LastPlayed() {
            return this.machinesLocalData.LastPlayedAlias;
        }

        public string MostPlayed() {
            return this.machinesLocalData.MostPlayedAlias;
        }

        /// <summary>
        /// Loads only once; later calls return a completed task. When nothing is stored, it starts
        /// an empty record with no last-played alias.
        /// </summary>
        public Task InitLocalMachinesData() {
            if (this.machinesLocalData != null) {
                return Task.FromResult<object>(null);
            }
            return TaskHelpersThen.OkVoid(this.GetMachinesData(), delegate (MachinesLocalData data) {
                if (data == null) {
                    this.machinesLocalData = new MachinesLocalData {
                        LastPlayedAlias = null,
                        MachinesData = new System.Collections.Generic.List<MachinesLocalData.MachineLocalData>()
                    };
                } else {
                    this.machinesLocalData = data;
                }
            });
        }

        /// <summary>
        /// Before initialisation it saves nothing and returns a completed task.
        /// </summary>
        public Task SaveLocalMachineData() {
            return (this.machinesLocalData != null) ? this.SaveMachinesData(this.machinesLocalData) : Task.FromResult<object>(null);
        }
    }
}
