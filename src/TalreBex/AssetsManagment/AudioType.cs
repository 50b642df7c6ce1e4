/*
 * Audio categories numbered from 1; zero matches no named member.
 */
namespace TalreBex.AssetsManagment
{
    public enum AudioType
    {
        Background = 1,
        Voice = 2,
        Effect = 3
    }
}
