/*
 * Request body for a contact message. It pairs an integer message type, email and description with
 * the game version and device details: device type, operating system and graphics device name.
 */
using System;

namespace Assets.Scripts.Game.ApiModels
{
    public class ContactUsRequestModel
    {
        public int MessageType
        {
            get; set;
        }

        public string Email
        {
            get; set;
        }

        public string Description
        {
            get; set;
        }

        public string GameVersion
        {
            get; set;
        }

        public string DeviceType
        {
            get; set;
        }

        public string OperatingSystem
        {
            get; set;
        }

        public string GraphicsDeviceName
        {
            get; set;
        }
    }
}
