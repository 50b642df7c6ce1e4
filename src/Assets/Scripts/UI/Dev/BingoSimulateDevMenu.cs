/*
 * A developer overlay for the bingo screen that auto-daubs the player's cards every second while
 * the bot toggle is on, shows the active round's debug text, and builds a settings panel that
 * writes simulation parameters and booster balances. Two IntervalInvoker timers drive the periodic
 * work: both start in OnShown, and each stops itself once the menu is no longer Visible. The
 * settings and info panels are mutually exclusive: opening one closes the other. The round and
 * screen references are fetched again through UpdateRefs before each use. IntervalInvoker at the
 * end is a repeating timer that is cancelled through a flag checked after each wait.
 */
using Context.CardResult;
using Assets.Scripts.UI.Screens;
using Bingo;
using TalreBex;
using TalreBex.DynamicLayout;
using TalreBex.UI.Canvas;
using SpicyPixel.Threading;
using SpicyPixel.Threading.Tasks;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Assets.Scripts.UI.Dev
{
	/// <summary>
	/// Overlay menu shown on top of its sibling UI elements. Settings panel widgets are created
	/// lazily, the first time that panel opens.
	/// </summary>
	public class BingoSimulateDevMenu : BaseUI
	{
		/// <summary>
		/// Both references go stale between rounds, so UpdateRefs refreshes them before any tick or
		/// daub reads them; either may be null.
		/// </summary>
		BingoRound round;
		BingoScreen bingoScreen;

		/// <summary>
		/// Mirror the active state of the two panels. The ShowHide methods use them to ignore
		/// repeated requests and to keep the panels exclusive.
		/// </summary>
		bool settingShown;
		bool infoShown;

		/// <summary>
		/// One-second timers created in the constructor. They are started only in OnShown, and the
		/// info timer is also restarted when the info panel opens.
		/// </summary>
		readonly IntervalInvoker autoDaubInvoker;
		readonly IntervalInvoker infoUpdateInvoker;
		/// <summary>
		/// Filled in the same order as listBoosterTypes, because UpdateSettingPanel pairs the two
		/// lists by index.
		/// </summary>
		readonly List<InputField> boostersInputFields = new List<InputField>();

		/// <summary>
		/// Booster keys that get an input row in the settings panel; their order fixes the order of
		/// boostersInputFields.
		/// </summary>
		readonly List<string> listBoosterTypes = new List<string>()
		{
			"free_spot_booster",
			"extra_coins_booster",
			"golden_bag_booster",
			"double_free_spot_booster",
			"double_xp_booster",
			"collection_booster",
			"instant_booster",
			"anti_cooldown_booster",
			"bomb_booster"
		};

		/// <summary>
		/// True only when the bingo screen exists, a round exists, and that round reports it can be
		/// played at the current pausable-clock time in milliseconds.
		/// </summary>
		bool IsActiveRound
		{
			get
			{
				var now = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
				return bingoScreen != null
					&& round != null
					&& round.IsCanPlay(now);
			}
		}

		/// <summary>
		/// The invokers are built here and not in a field initializer because their callbacks are
		/// instance methods.
		/// </summary>
		public BingoSimulateDevMenu()
		{
			IsGameObjectSetActiveState = true;
			IsBlockWhileAnimated = true;

			infoUpdateInvoker = new IntervalInvoker(1, InfoUpdateInvokeAction);
			autoDaubInvoker = new IntervalInvoker(1, AutoDaubInvokeAction);
		}

		#region [BaseUI Methods]
		/// <summary>
		/// Runs before the show animation. It refreshes references and closes any panel still
		/// flagged open, so the menu opens with both panels hidden.
		/// </summary>
		protected override void OnShowing()
		{
			base.OnShowing();

			// Moves the menu to the end of its parent's child list so Unity UI draws it above the
			// other siblings.
			transform.SetAsLastSibling();
			UpdateRefs();
			// These calls act only when the flag is currently true; a panel whose flag is already
			// false is left as it is.
			ShowHideSetting(false);
			ShowHideInfo(false);
		}

		/// <summary>
		/// Timers start after the menu is fully shown, so their first check of ShowState already
		/// sees Visible.
		/// </summary>
		protected override void OnShown()
		{
			base.OnShown();

			infoUpdateInvoker.Start();
			autoDaubInvoker.Start();
		}
		#endregion

		/// <summary>
		/// Per-second tick of the bot. It redraws the bingo screen only when AutoDaub reports at
		/// least one daub, which avoids a redraw on every idle tick.
		/// </summary>
		void AutoDaubInvokeAction()
		{
			// Stop takes effect after the next wait, so the timer ends on its following tick
			// instead of polling a hidden menu.
			if (ShowState != ShowStateType.Visible)
			{
				autoDaubInvoker.Stop();
				return;
			}

			if (toggleBot.isOn && AutoDaub())
			{
				bingoScreen.Redraw(false);
			}
		}

		/// <summary>
		/// Per-second refresh of the info text. It ends the timer when the menu is hidden or the
		/// info panel is closed, and OnInfoShown starts it again.
		/// </summary>
		void InfoUpdateInvokeAction()
		{
			if (ShowState != ShowStateType.Visible)
			{
				infoUpdateInvoker.Stop();
				return;
			}

			if (!infoShown)
			{
				infoUpdateInvoker.Stop();
				return;
			}

			UpdateInfoPanel();
		}

		void UpdateRefs()
		{
			bingoScreen = ScreensContainer.Instance.GetUIElement<BingoScreen>();
			// Null when there is no bingo island; IsActiveRound and UpdateInfoPanel both handle a
			// null round.
			round = GameLogic.Instance.BingoIsland == null ? null : GameLogic.Instance.BingoIsland.ActiveBingoRound;
		}

		#region [Auto Daub]
		/// <summary>
		/// Daubs every unmarked, non-free cell on all player cards whose number matches a called
		/// ball. It returns true if anything was daubed. A positive daubLimit stops after that many
		/// daubs; for example, with limit 2 and three matching cells it daubs two and returns true.
		/// With the default of -1 there is no limit.
		/// </summary>
		bool AutoDaub(int daubLimit = -1)
		{
			UpdateRefs();

			if (!IsActiveRound)
				return false;

			// This local starts at -1 on each call, so every called ball is compared with every
			// cell on every call.
			int lastAutoCalledBallIndex = -1;
			bool noChanges = true;
			long now = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
			var cards = round.PlayerCards;
			var ballList = round.CalledBalls;

			int daubCounter = 0;
			// With the index at -1 this is just Count > 0; with no balls called yet nothing is
			// scanned and the method returns false.
			if (ballList.Count > lastAutoCalledBallIndex + 1)
			{
				for (int iCard = 0; iCard < cards.Count; ++iCard) // Check each card
				{
					BingoRoundLogic.Card card = cards[iCard];
					for (int c = 0; c < BingoRoundLogic.Card.ColumnsCount; ++c)
					{
						for (int r = 0; r < BingoRoundLogic.Card.RowsCount; ++r)
						{
							BingoRoundLogic.CardCell cell = card.Cells[c, r];
							// Cells are compared with the called balls in call order. For a 5-cell
							// card and 3 called balls, that is 15 comparisons.
							for (int iBall = lastAutoCalledBallIndex + 1; iBall < ballList.Count; ++iBall) // Check not daubed balls
							{
								// Marked and free cells are skipped, so cells that are already
								// daubed are not counted again on later ticks.
								if (cell.Number == ballList[iBall].Number && !cell.IsMarked && !cell.IsFree)
								{
									round.Daub(iCard, c, r, now);
									++daubCounter;
									noChanges = false;

									// Returns early without reaching the index update below; true
									// is right here because at least one daub happened.
									if (daubLimit > 0 && daubCounter >= daubLimit)
									{
										return true;
									}
								}
							}
						}
					}
				}
				lastAutoCalledBallIndex = ballList.Count - 1;
			}
			// Reports whether any cell was daubed, so the caller knows when to redraw.
			return !noChanges;
		}
		#endregion

		#region [Settings and Info]
		/// <summary>
		/// Shows or hides the settings panel, building and refreshing its contents on show. Opening
		/// it closes the info panel; the recursion ends because the inner call sees settingShown
		/// and does not call back.
		/// </summary>
		public void ShowHideSetting(bool isShow)
		{
			// Guard against repeated requests; it also stops the mutual calls between the two
			// ShowHide methods from looping.
			if (settingShown == isShow) return;

			settingsPanel.gameObject.SetActive(isShow);
			settingShown = isShow;

			if (settingShown) OnSettingsShown();

			if (settingShown && infoShown) ShowHideInfo(false);
		}

		/// <summary>
		/// Mirror of ShowHideSetting for the info panel. Opening it starts the refresh timer and
		/// renders the text at once, then closes settings if they were open.
		/// </summary>
		public void ShowHideInfo(bool isShow)
		{
			if (infoShown == isShow) return;

			infoPanel.gameObject.SetActive(isShow);
			infoShown = isShow;

			if (infoShown) OnInfoShown();

			if (infoShown && settingShown) ShowHideSetting(false);
		}

		public void OnShowHideSettingClickButton()
		{
			ShowHideSetting(!settingShown);
		}

		public void OnShowHideInfoClickButton()
		{
			ShowHideInfo(!infoShown);
		}

		[SerializeField]
		Toggle toggleBot;
		[SerializeField]
		RectTransform infoPanel;
		[SerializeField]
		RectTransform settingsPanel;
		[SerializeField]
		Text infoText;
		[SerializeField]
		InspectorScrollPanels inspectorScrollPanelsPrefab;
		/// <summary>
		/// Holds the instantiated panel; while it is non-null, InitSettingPanel returns
		/// immediately, so widgets and listeners are created only once.
		/// </summary>
		InspectorScrollPanels inspectorScrollPanels = null;

		[SerializeField]
		Button toogleTimeButton;
		/// <summary>
		/// Flips the pausable bingo clock and relabels the button. For example, if the clock is
		/// paused, it resumes, isToggleOn becomes false, and the label reads "Pause Time".
		/// </summary>
		public void OnToggleTimeClickButton()
		{
			// Captures the paused state before the flip; it stays false when there is no GameLogic
			// instance, and then nothing changes.
			bool isToggleOn = GameLogic.Instance != null && GameLogic.Instance.BingoPausableTime.IsPaused;
			if (GameLogic.Instance != null)
			{
				if (isToggleOn)
				{
					GameLogic.Instance.BingoPausableTime.Resume();
				}
				else
				{
					GameLogic.Instance.BingoPausableTime.Pause();
				}
				isToggleOn = !isToggleOn;

				// The label names the action the next click will take, not the current state.
				toogleTimeButton.GetComponentInChildren<Text>().text = !isToggleOn ? "Pause Time" : "Resume Time";
			}
		}

		/// <summary>
		/// Build first, then fill. UpdateSettingPanel indexes boostersInputFields, which only
		/// InitSettingPanel populates.
		/// </summary>
		void OnSettingsShown()
		{
			InitSettingPanel();
			UpdateSettingPanel();
		}

		void OnInfoShown()
		{
			infoUpdateInvoker.Start();

			UpdateInfoPanel();
		}


		/// <summary>
		/// Creates one inspector row per simulation option. Each row has a toggle that writes the
		/// option's Is flag, plus inputs that write the value only when it parses and lies in the
		/// shown range. Otherwise the input writes a default and puts text back into the field.
		/// </summary>
		void InitSettingPanel()
		{
			if (inspectorScrollPanels != null)
				return;

			// Instantiated without a parent and then reparented with worldPositionStays false, so
			// the prefab keeps its local layout inside the settings panel.
			InspectorScrollPanels scrollPanel = GameObject.Instantiate(inspectorScrollPanelsPrefab);
			scrollPanel.transform.SetParent(settingsPanel, false);
			inspectorScrollPanels = scrollPanel.GetComponent<InspectorScrollPanels>();

			// All listeners below capture this context object and write into it directly whenever
			// a widget changes.
			var bingoSimulationContext = GameLogic.Instance.BingoContext.BingoSimulationContext;
			// IsRoundStartsIntervalSeconds
			{
				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();
				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				// Toggles start off, and the context flag changes only when the user flips the
				// toggle.
				toggleComponent.onValueChanged.AddListener((isRoundStartsIntervalSeconds) =>
				{
					bingoSimulationContext.IsRoundStartsIntervalSeconds = isRoundStartsIntervalSeconds;
				});
				toggleText.text = "IsRoundStartsIntervalSeconds";


				// Declared outside the lambda and used as the out target of TryParse, so the
				// captured variable is shared by every invocation of this listener.
				int roundStartsIntervalSeconds;
				var inputFieldGo = inspectorPanel.AddInput();
				var inputField = inputFieldGo.GetComponent<InputField>();
				inputField.characterValidation = InputField.CharacterValidation.Integer;
				inputField.onEndEdit.AddListener((str) =>
				{
					// Accepts 1 to 10 inclusive. For example, "15" or an empty string sets 1 and
					// rewrites the field to "1".
					if (int.TryParse(str, out roundStartsIntervalSeconds) && roundStartsIntervalSeconds >= 1 && roundStartsIntervalSeconds <= 10)
					{
						bingoSimulationContext.RoundStartsIntervalSeconds = roundStartsIntervalSeconds;
					}
					else
					{
						bingoSimulationContext.RoundStartsIntervalSeconds = 1;
						inputField.text = "1";
					}
				});

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "range [1,10]";
			}
			// IsBingoLastWinBall
			{
				int bingoLastWinBall;

				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				toggleComponent.onValueChanged.AddListener((isBingoLastWinBall) =>
				{
					bingoSimulationContext.IsBingoLastWinBall = isBingoLastWinBall;
				});
				toggleText.text = "IsBingoLastWinBall";


				var inputFieldGo = inspectorPanel.AddInput();
				var inputField = inputFieldGo.GetComponent<InputField>();
				inputField.characterValidation = InputField.CharacterValidation.Integer;
				inputField.onEndEdit.AddListener((str) =>
				{
					// Accepts 20 to 40 inclusive; anything else falls back to 20.
					if (int.TryParse(str, out bingoLastWinBall) && bingoLastWinBall >= 20 && bingoLastWinBall <= 40)
					{
						bingoSimulationContext.BingoLastWinBall = bingoLastWinBall;
					}
					else
					{
						bingoSimulationContext.BingoLastWinBall = 20;
						inputField.text = "20";
					}
				});

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "range [20,40]";
			}
			// IsBingoWinRatio
			{
				double bingoWinRatio;
				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				toggleComponent.onValueChanged.AddListener((isBingoWinRatio) =>
				{
					bingoSimulationContext.IsBingoWinRatio = isBingoWinRatio;
				});
				toggleText.text = "IsBingoWinRatio";


				var inputFieldGo = inspectorPanel.AddInput();
				var inputField = inputFieldGo.GetComponent<InputField>();
				inputField.characterValidation = InputField.CharacterValidation.Decimal;
				inputField.onEndEdit.AddListener((str) =>
				{
					// Zero is excluded and 1.0 is included; an invalid entry falls back to 0.5.
					if (double.TryParse(str, out bingoWinRatio) && bingoWinRatio > 0.0 && bingoWinRatio <= 1.0)
					{
						bingoSimulationContext.BingoWinRatio = bingoWinRatio;
					}
					else
					{
						bingoSimulationContext.BingoWinRatio = 0.5;
						inputField.text = "0.5";
					}
				});

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "range (0.0,1.0]";
			}
			// IsPlayersRange
			{
				double playersRangeFrom;
				double playersRangeTo;
				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				toggleComponent.onValueChanged.AddListener((isPlayersRange) =>
				{
					bingoSimulationContext.IsPlayersRange = isPlayersRange;
				});
				toggleText.text = "IsPlayersRange";


				var inputFieldFromGo = inspectorPanel.AddInput();
				var inputFieldFrom = inputFieldFromGo.GetComponent<InputField>();
				inputFieldFrom.characterValidation = InputField.CharacterValidation.Decimal;
				inputFieldFrom.onEndEdit.AddListener((str) =>
				{
					// The From value is checked against 50 to 500 only, not against the current To
					// value.
					if (double.TryParse(str, out playersRangeFrom) && playersRangeFrom >= 50 && playersRangeFrom <= 500)
					{
						bingoSimulationContext.PlayersRangeFrom = playersRangeFrom;
					}
					else
					{
						bingoSimulationContext.PlayersRangeFrom = 50;
						inputFieldFrom.text = "50";
					}
				});


				var inputFieldToGo = inspectorPanel.AddInput();
				var inputFieldTo = inputFieldToGo.GetComponent<InputField>();
				inputFieldTo.characterValidation = InputField.CharacterValidation.Decimal;
				inputFieldTo.onEndEdit.AddListener((str) =>
				{
					// To must also be at least the current From. For example, with From 100,
					// entering 80 stores 500 and shows "500".
					if (double.TryParse(str, out playersRangeTo) && playersRangeTo >= 50 && playersRangeTo <= 500 && bingoSimulationContext.PlayersRangeFrom <= playersRangeTo)
					{
						bingoSimulationContext.PlayersRangeTo = playersRangeTo;
					}
					else
					{
						bingoSimulationContext.PlayersRangeTo = 500;
						inputFieldTo.text = "500";
					}
				});

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "range [50,500]";
			}
			// IsCardMultiplierRange
			{
				double cardMultiplierRangeFrom;
				double cardMultiplierRangeTo;
				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				toggleComponent.onValueChanged.AddListener((isCardMultiplierRange) =>
				{
					bingoSimulationContext.IsCardMultiplierRange = isCardMultiplierRange;
				});
				toggleText.text = "IsCardMultiplierRange";


				var inputFieldFromGo = inspectorPanel.AddInput();
				var inputFieldFrom = inputFieldFromGo.GetComponent<InputField>();
				inputFieldFrom.characterValidation = InputField.CharacterValidation.Decimal;
				inputFieldFrom.onEndEdit.AddListener((str) =>
				{
					// Same scheme as the players range, with bounds of 1 to 4.
					if (double.TryParse(str, out cardMultiplierRangeFrom) && cardMultiplierRangeFrom >= 1 && cardMultiplierRangeFrom <= 4)
					{
						bingoSimulationContext.CardMultiplierRangeFrom = cardMultiplierRangeFrom;
					}
					else
					{
						bingoSimulationContext.CardMultiplierRangeFrom = 1;
						inputFieldFrom.text = "1";
					}
				});


				var inputFieldToGo = inspectorPanel.AddInput();
				var inputFieldTo = inputFieldToGo.GetComponent<InputField>();
				inputFieldTo.characterValidation = InputField.CharacterValidation.Decimal;
				inputFieldTo.onEndEdit.AddListener((str) =>
				{
					// Rejects values below the current From and falls back to the upper bound 4.
					if (double.TryParse(str, out cardMultiplierRangeTo) && cardMultiplierRangeTo >= 1 && cardMultiplierRangeTo <= 4 && bingoSimulationContext.CardMultiplierRangeFrom <= cardMultiplierRangeTo)
					{
						bingoSimulationContext.CardMultiplierRangeTo = cardMultiplierRangeTo;
					}
					else
					{
						bingoSimulationContext.CardMultiplierRangeTo = 4;
						inputFieldTo.text = "4";
					}
				});

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "range [1,4]";
			}
			// IsBonusSpotSpawn
			{
				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				toggleComponent.onValueChanged.AddListener((isBonusSpotSpawn) =>
				{
					bingoSimulationContext.IsBonusSpotSpawn = isBonusSpotSpawn;
				});
				toggleText.text = "IsBonusSpotSpawn";


				// Dropdown index maps to this list by position, so index 0 stores null.
				List<string> listOptions = new List<string> { null, "golden_bag_spot", "xp_spot", "coins_spot" };
				List<string> listResult = new List<string> { null, null, null, null, null, null, null, null, null, null };
				// The context receives this same list instance, so later dropdown changes are seen
				// through the context without assigning it again.
				bingoSimulationContext.BonusSpotSpawn = listResult;
				for (int i = 0; i < 10; ++i)
				{
					// Copy of the loop index, so each listener writes its own slot instead of the
					// loop variable's final value.
					int fi = i;

					var dropdown = inspectorPanel.AddDropDown();
					var drawSourceDropDown = dropdown.GetComponent<Dropdown>();
					drawSourceDropDown.ClearOptions();
					drawSourceDropDown.AddOptions(listOptions);
					drawSourceDropDown.onValueChanged.AddListener((int index) =>
					{
						listResult[fi] = listOptions[index];
					});
				}

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "list of bonus spot for each card at round start";
			}
			// IsCardResultItems
			{
				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				toggleComponent.onValueChanged.AddListener((isCardResultItems) =>
				{
					bingoSimulationContext.IsCardResultItems = isCardResultItems;
				});
				toggleText.text = "IsCardResultItems";

				// Result presets that the dropdowns choose from. Each entry must stay at the same
				// index as its label in listOptions below.
				List<CardResultItem> listOptionsObjects = new List<CardResultItem>
				{
					new CardResultItem
					{
						is_win_with_booster = false,
						is_win_without_booster = false,
						lose_miss_cells_count = 9,
						win_booster_name = null
					},
					new CardResultItem
					{
						is_win_with_booster = false,
						is_win_without_booster = false,
						lose_miss_cells_count = 7,
						win_booster_name = null
					},
					new CardResultItem
					{
						is_win_with_booster = false,
						is_win_without_booster = false,
						lose_miss_cells_count = 5,
						win_booster_name = null
					},
					new CardResultItem
					{
						is_win_with_booster = false,
						is_win_without_booster = true,
						lose_miss_cells_count = 0,
						win_booster_name = null
					},
					new CardResultItem
					{
						is_win_with_booster = true,
						is_win_without_booster = true,
						lose_miss_cells_count = 0,
						win_booster_name = "free_spot_booster"
					},
					new CardResultItem
					{
						is_win_with_booster = true,
						is_win_without_booster = true,
						lose_miss_cells_count = 0,
						win_booster_name = "double_free_spot_booster"
					},
					new CardResultItem
					{
						is_win_with_booster = true,
						is_win_without_booster = true,
						lose_miss_cells_count = 0,
						win_booster_name = "instant_booster"
					}
				};

				List<string> listOptions = new List<string>
				{
					"lose_far",
					"lose_close",
					"lose_almost",
					"win",
					"win_win_free_spot_booster",
					"win_win_double_free_spot_booster",
					"win_win_instant_booster"
				};
				// Four slots, one dropdown each. A slot stays null until its dropdown's
				// onValueChanged fires.
				List<CardResultItem> listResult = new List<CardResultItem> { null, null, null, null };
				bingoSimulationContext.CardResultItems = listResult;
				for (int i = 0; i < listResult.Count; ++i)
				{
					int fi = i;

					var dropdown = inspectorPanel.AddDropDown();
					var drawSourceDropDown = dropdown.GetComponent<Dropdown>();
					drawSourceDropDown.ClearOptions();
					drawSourceDropDown.AddOptions(listOptions);
					drawSourceDropDown.onValueChanged.AddListener((int index) =>
					{
						// Stores the shared preset instance, not a copy, so every slot that picks
						// the same option refers to one object.
						listResult[fi] = listOptionsObjects[index];
					});
				}

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "cardResult for each card";
			}
			// IsCardPosition
			{
				int cardPosition;

				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				toggleComponent.onValueChanged.AddListener((isCardPosition) =>
				{
					bingoSimulationContext.IsCardPosition = isCardPosition;
				});
				toggleText.text = "IsCardPosition";


				var inputFieldGo = inspectorPanel.AddInput();
				var inputField = inputFieldGo.GetComponent<InputField>();
				inputField.characterValidation = InputField.CharacterValidation.Integer;
				inputField.onEndEdit.AddListener((str) =>
				{
					// Accepts 1 to 100; an invalid entry falls back to 10.
					if (int.TryParse(str, out cardPosition) && cardPosition >= 1 && cardPosition <= 100)
					{
						bingoSimulationContext.CardPosition = cardPosition;
					}
					else
					{
						bingoSimulationContext.CardPosition = 10;
						inputField.text = "10";
					}
				});

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "range [1,100]";
			}
			// IsImproveCardPositions
			{
				int improveCardPositions;

				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var trueFalseButton = inspectorPanel.AddToggle();
				var toggleComponent = trueFalseButton.GetComponent<Toggle>();
				var toggleText = toggleComponent.GetComponentInChildren<Text>();
				toggleComponent.isOn = false;
				toggleComponent.onValueChanged.AddListener((isImproveCardPositions) =>
				{
					bingoSimulationContext.IsImproveCardPositions = isImproveCardPositions;
				});
				toggleText.text = "IsImproveCardPositions";


				var inputFieldGo = inspectorPanel.AddInput();
				var inputField = inputFieldGo.GetComponent<InputField>();
				inputField.characterValidation = InputField.CharacterValidation.Integer;
				inputField.onEndEdit.AddListener((str) =>
				{
					// Accepts 0 to 5. On invalid input the stored value is 1 while the field shows
					// "0".
					if (int.TryParse(str, out improveCardPositions) && improveCardPositions >= 0 && improveCardPositions <= 5)
					{
						bingoSimulationContext.ImproveCardPositions = improveCardPositions;
					}
					else
					{
						bingoSimulationContext.ImproveCardPositions = 1;
						inputField.text = "0";
					}
				});

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "range [0,5]";
			}
			// Boosters Balance
			{
				var inspectorPanel = inspectorScrollPanels.AddInspectorPanel();

				var textDescription = inspectorPanel.AddText();
				var text = textDescription.GetComponent<Text>();
				text.text = "boosters balance of player";

				// The player's live booster dictionary is captured, so edits change it directly,
				// and the notifications let listeners react.
				var boosterBalance = GameLogic.Instance.PlayerStorage.BoosterBalance;
				for (int i = 0; i < listBoosterTypes.Count; ++i)
				{
					int boosterCount;
					string boosterKey = listBoosterTypes[i];

					var textKeyDescription = inspectorPanel.AddText();
					var textKey = textKeyDescription.GetComponent<Text>();
					textKey.text = boosterKey;

					var inputFieldGo = inspectorPanel.AddInput();
					var inputField = inputFieldGo.GetComponent<InputField>();
					// Added before the listener is wired, keeping index i aligned with
					// listBoosterTypes[i].
					boostersInputFields.Add(inputField);

					inputField.characterValidation = InputField.CharacterValidation.Integer;
					inputField.onEndEdit.AddListener((str) =>
					{
						// A valid count from 0 to 100000 updates an existing key or adds a missing
						// one.
						if (int.TryParse(str, out boosterCount) && boosterCount >= 0 && boosterCount <= 100000)
						{
							if (boosterBalance.ContainsKey(boosterKey))
							{
								boosterBalance[boosterKey] = boosterCount;
							}
							else
							{
								boosterBalance.Add(boosterKey, boosterCount);
							}
							GameLogic.Instance.PlayerStorage.NotifyBoosterChanged();
							GameLogic.Instance.PlayerStorage.NotifyStatsChanged();
						}
						else
						{
							// Invalid input zeroes the balance only if the key already exists; a
							// missing key is not added. Notifications are sent either way.
							if (boosterBalance.ContainsKey(boosterKey))
							{
								boosterBalance[boosterKey] = 0;
							}
							inputField.text = "0";
							GameLogic.Instance.PlayerStorage.NotifyBoosterChanged();
							GameLogic.Instance.PlayerStorage.NotifyStatsChanged();
						}
					});
				}
			}
		}

		/// <summary>
		/// Copies current balances into the input fields, showing 0 for keys the player does not
		/// hold. It requires InitSettingPanel to have filled boostersInputFields.
		/// </summary>
		void UpdateSettingPanel()
		{
			var boosterBalance = GameLogic.Instance.PlayerStorage.BoosterBalance;
			for (int i = 0; i < listBoosterTypes.Count; ++i)
			{
				string boosterKey = listBoosterTypes[i];
				var inputField = boostersInputFields[i];
				inputField.text = (boosterBalance.ContainsKey(boosterKey) ? boosterBalance[boosterKey] : 0).ToString();
			}
		}

		/// <summary>
		/// Rebuilds the info text from scratch on each call.
		/// </summary>
		void UpdateInfoPanel()
		{
			UpdateRefs();

			// Covers both "no bingo island" and "no active round", since UpdateRefs maps both to
			// null.
			if (round == null)
			{
				infoText.text = "Round doesn't exist";
				return;
			}
			StringBuilder result = new StringBuilder();
			long now = GameLogic.Instance.BingoPausableTime.MillisecondsTimeStamp();
			// The round appends its own debug lines, using the pausable clock's current time in
			// milliseconds.
			round.GetDebugInfo(result, now);

			infoText.text = result.ToString();
		}
		#endregion
	}

	/// <summary>
	/// Repeating timer that calls InvokeAction every IntervalSeconds until Stop is requested. At
	/// most one routine runs per instance, tracked by IsActive.
	/// </summary>
	public class IntervalInvoker
	{
		/// <summary>
		/// Checked only after each wait, so Stop takes effect at the end of the current interval
		/// and not immediately.
		/// </summary>
		bool isInvokedToStop = false;

		public IntervalInvoker(float intervalSeconds, Action invokeAction)
		{
			IntervalSeconds = intervalSeconds;
			InvokeAction = invokeAction;
		}

		/// <summary>
		/// True from Start until the routine sees the stop flag and exits; it blocks a second
		/// concurrent routine.
		/// </summary>
		public bool IsActive { get; private set; }
		public float IntervalSeconds { get; set; }
		public Action InvokeAction { get; set; }

		public void Stop()
		{
			isInvokedToStop = true;
		}

		/// <summary>
		/// Clears any pending stop and starts a routine only if none is running. Calling Start
		/// after Stop but before the wait ends keeps the existing routine going.
		/// </summary>
		public void Start()
		{
			isInvokedToStop = false;
			if (!IsActive)
			{
				IsActive = true;
				// Schedules the enumerator through UnityThread.Factory, so the waits and callbacks
				// are driven by that scheduler.
				UnityThread.Factory.StartNew(IntevalRoutine());
			}
		}

		IEnumerator IntevalRoutine()
		{
			while (true)
			{
				// The wait comes before the first call, so the action first runs one interval
				// after Start.
				yield return new YieldForSeconds(IntervalSeconds);
				if (isInvokedToStop)
				{
					IsActive = false;
					yield break;
				}
				// A null action keeps the loop ticking without doing anything; replacing
				// InvokeAction takes effect on the next tick.
				if (InvokeAction != null)
					InvokeAction();
			}
		}
	}
}
