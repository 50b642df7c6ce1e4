/*
 * Describes one popup as a plain property bag implementing IUIElementConfiguration: its identity
 * and template, resources, priority, open trigger, level and time conditions, offers, an active
 * time window, trigger ids, texts and action buttons. It only holds values, and nothing here
 * checks or fills them.
 */
using System;
using System.Collections.Generic;
using TalreBex;
using TalreBex.UI.Canvas;

namespace Assets.Scripts.Game.ApiModels.Data
{
    public class PopupConfiguration : IUIElementConfiguration
    {
        public string Id { get; set; }
        public string Type { get; set; }
        public string Name { get; set; }
        public string Template { get; set; }
        public List<ResourceItemData> Resources { get; set; }
        public int Priority { get; set; }

        public OpenTriggerConfiguration OpenTrigger { get; set; }
        public ConditionsConfiguration Conditions { get; set; }

        public List<OfferItemConfiguration> OfferList { get; set; }

        public int ActiveTimeFrom { get; set; }
        public int ActiveTimeTill { get; set; }

        public bool HasTimer { get; set; }

        public List<int> TriggerIds { get; set; }

        public string PresentToUser { get; set; }
        public string SubjectText { get; set; }

        public List<ActionItem> Actions { get; set; }
    }
}
