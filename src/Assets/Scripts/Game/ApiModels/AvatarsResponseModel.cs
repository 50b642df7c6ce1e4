/*
 * Response model holding avatar strings plus the inherited server time and maintenance fields.
 */
using System.Collections.Generic;

namespace Assets.Scripts.Game.ApiModels
{
    public class AvatarsResponseModel: BaseResponseModel
    {
        public List<string> Avatars
        {
            get; set;
        }
    }
}
