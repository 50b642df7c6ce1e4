/*
 * Runs a developer overlay with a single static instance. It switches between sub-menus taken from
 * a container so that only one is shown at a time, and it toggles the main menu, the FPS counter
 * and the control buttons. Open records the current menu, which Close and the back button later
 * hide.
 */
using System.Threading.Tasks;
using Assets.Scripts.UI.Dev;
using JetBrains.Annotations;
using TalreBex.UI;
using TalreBex.UI.Canvas;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Scripts.UI
{
	public class DevPanel : MonoBehaviour
	{
		[SerializeField]
		private Button showHideMenuButton;
		[SerializeField]
		private Button backMenuButton;
		[SerializeField]
		private Button hideAllButton;
		[SerializeField]
		private RectTransform fps;
		[SerializeField]
		private MainDevMenu mainMenu;
		[SerializeField]
		private Text titleText;
		[SerializeField]
		private FpsCounter fpsCounter;

		private BaseUI lastOpenMenu;
		
		public BaseUIContainer MenuContainer;

		public static DevPanel Instance { get; private set; }
		
		[UsedImplicitly]
		private void Awake()
		{
			// If another instance is registered, calling its OnDestroy clears the static reference
			// before this one takes it.
			if (Instance != this)
			{
				if (Instance != null)
				{
					Instance.OnDestroy();
				}
				
				Instance = this;	
			}

			showHideMenuButton.gameObject.SetActive(true);
			backMenuButton.gameObject.SetActive(false);
		}

		[UsedImplicitly]
		private void OnDestroy()
		{
			if (Instance == this)
			{
				Instance = null;
			}
		}

		public void FpsSetActive(bool isActive)
		{
			fpsCounter.gameObject.SetActive(isActive);
		}
		
		public void OutputConsole(string message)
		{
			MenuContainer.GetUIElement<ConsoleDevMenu>().AddOutput(message);
		}

		public Task Open<TMenu>()
			where TMenu : BaseUI
		{
			var menu = MenuContainer.GetUIElement<TMenu>();
			if (menu != null)
			{
				// The back button appears for every menu except the main menu.
				backMenuButton.gameObject.SetActive(!(menu is MainDevMenu));

				// The previous menu is hidden only when it differs, so reopening the same menu
				// doesn't hide it and then show it again.
				if (lastOpenMenu != menu && lastOpenMenu != null)
				{
					lastOpenMenu.Hide();
				}

				lastOpenMenu = menu;
				titleText.text = typeof(TMenu).Name;

				return menu.Show();
			}

			// If the container has no such menu, nothing changes and a completed task is returned.
			return Task.FromResult<object>(null);
		}

		public void Close()
		{
			titleText.text = string.Empty;
			backMenuButton.gameObject.SetActive(false);

			if (lastOpenMenu != null)
			{
				lastOpenMenu.Hide();
				lastOpenMenu = null;
			}
		}

		public void OnShowHideDebugMenuClickButton()
		{
			if (mainMenu.ShowState == ShowStateType.Visible)
			{
				mainMenu.Hide();
			}
			else
			{
				mainMenu.Show();
			}
		}

		public void OnBackMenuClickButton()
		{
			if (lastOpenMenu != null)
			{
				Close();
			}
		}

		/// <summary>
		/// Only the buttons and the FPS panel are hidden, and any open menu stays as it is.
		/// </summary>
		public void HideAll()
		{
			showHideMenuButton.gameObject.SetActive(false);
			hideAllButton.gameObject.SetActive(false);
			fps.gameObject.SetActive(false);
			backMenuButton.gameObject.SetActive(false);
		}
		
		public void Show()
		{
			var component = gameObject.GetComponent<DevelopmentOnlyObject>();
            
			if (component != null)
			{
				Destroy(component);
			}

			gameObject.SetActive(true);
		}
	}
}
