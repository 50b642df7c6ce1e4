namespace Assets.Scripts.Game.ApiModels.Data
{
	/// <summary>
	/// Popup trigger and how often it may be shown.
	/// </summary>
	public class TriggerItem
	{
		public TriggerItem()
		{ }

        //string that represents which popup to show
		public string TriggerName {
			get;
			set;
		}

        //how many times opened popup.
		public int MaxPopupsCount {
			get;
			set;
		}

        /// <summary>
        /// that can be any parameter... but it should be mathching with our gameplay logic...
        /// </summary>
		public int TriggerParameter
		{
			get;
			set;
		}

        /// <summary>
        /// used in popups config - so for example game knows that it should show 4 bale popup on this screen or another...
        /// </summary>
        public int TriggerId
        {
            get;
            set;
        }
	}
}
