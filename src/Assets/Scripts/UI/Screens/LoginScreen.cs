/*
 * Shows the login screen by sliding its panel up after a short delay and playing the splash sound,
 * and starts either a Facebook or a guest sign-in. Both sign-in paths raise event "2004" first and
 * then register through the app fetcher. They switch to the lobby only when GameLogic reports a
 * logged-in state, and then chain event "2005" and an error handler tagged with the method name.
 */
using System.Threading.Tasks;
using Assets.Scripts.Game;
using TalreBex;
using TalreBex.AssetsManagment;
using TalreBex.Event;
using TalreBex.UI.Canvas;
using DG.Tweening;
using SpicyPixel.Threading.Tasks;
using UnityEngine;

namespace Assets.Scripts.UI.Screens
{
    public class LoginScreen : BaseScreen
    {
        [SerializeField]
        private RectTransform panelRT;

        #region Showing

        protected override void OnShown()
        {
            base.OnShown();
            PlaySoundSplashScreen();
        }

        protected override Task ShowAnimation()
        {
            // Wraps the tween coroutine in a task on the Unity thread, so the base screen can
            // await the end of the show animation.
            return UnityThread.Factory.StartNew(this.AnimateShow());
        }
		private System.Collections.IEnumerator AnimateShow()
        {
            // Starts 700 units below, so each showing replays the slide from off-screen; after 0.5
            // s the panel rises to -17 over 1 s, overshooting slightly with OutBack.
            panelRT.anchoredPosition = new Vector2(0,-700);
			yield return panelRT.DOAnchorPosY(-17,1).SetDelay(0.5f).SetEase(Ease.OutBack).WaitForCompletion();
		}
		#endregion

		#region Login/Register
		public void FacebookLogin()
        {
            EventHub.Instance.RaiseEvent("2004");
            // The token from the Facebook login task is passed on to RegisterFacebook, and the
            // lobby check waits for that registration to finish.
            GameLogic.Instance.FacebookLogin.LoginTask()
                   .OkTaskVoid(facebookToken => GameLogic.Instance.AppFetcher.RegisterFacebook(facebookToken, false, false))
                   .OkVoid(() =>
                   {
                       if (GameLogic.IsLogged)
                       {
                           GameLogic.Instance.GoToLobby();
                       }
                   })
                   .UThenRaiseEvent("2005")
                   .UCatchError("FacebookLogin");
        }

        public void GuestLogin()
        {
            EventHub.Instance.RaiseEvent("2004");

            GameLogic.Instance.AppFetcher.RegisterGuest()
                   .OkVoid(() =>
                   {
                       if (GameLogic.IsLogged)
                       {
                           GameLogic.Instance.GoToLobby();
                       }
                   })
                   .UThenRaiseEvent("2005")
                   .UCatchError("GuestLogin");

        }

        #endregion
        private void PlaySoundSplashScreen()
        {
            string soundPath = "General.SplashScreen";
            string pathElement = Assets.Scripts.UI.Sound.SoundManger.Instance.GetPath(soundPath);
            AudioGlobalManager.Instance.Audio.TryPlayEffect(pathElement, false, true);
        }
    }
}
