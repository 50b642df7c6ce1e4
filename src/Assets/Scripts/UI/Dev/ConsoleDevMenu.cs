/*
 * Drives a developer console panel. Start registers a fixed set of named commands with a
 * CommandManager. The run button echoes the typed line, passes it to ExecuteCommand and appends
 * whatever the handler returns. AddOutput keeps the shared log text within a character limit. Most
 * handlers call game singletons directly, write their own status line through AddOutput and return
 * either nothing or a list built in a StringBuilder. A handler's own AddOutput runs before the run
 * button appends its return value, so status lines appear above listed results, and an empty
 * return still adds a blank line.
 */
namespace Assets.Scripts.UI.Dev
{
    using System;
    using JetBrains.Annotations;
    using TalreBex.UI.Canvas;
    using UnityEngine;
    using UnityEngine.UI;

    public class ConsoleDevMenu : BaseUI
    {
        public ConsoleDevMenu()
        {
            IsGameObjectSetActiveState = true;
            IsBlockWhileAnimated = true;
        }

        [SerializeField]
        private InputField inputField;

        [SerializeField]
        private Text receivedMessages;

        /// <summary>
        /// Owned by this menu; commands are registered into it once, from Start.
        /// </summary>
        private readonly CommandManager commandManager = new CommandManager();

        /// <summary>
        /// Upper bound on the log text length that AddOutput enforces by dropping older text from
        /// the front.
        /// </summary>
        private const int maxCharacters = 1000;

        protected override void OnShowing()
        {
            base.OnShowing();
            // Moving the panel to the last sibling makes Unity UI draw it above its siblings.
            transform.SetAsLastSibling();
            // The message text is shown only while the console is visible; OnHiding hides it
            // again.
            receivedMessages.gameObject.SetActive(true);
        }

        protected override void OnHiding()
        {
            receivedMessages.gameObject.SetActive(false);
            base.OnHiding();
        }

        [UsedImplicitly]
        private void Start()
        {
            receivedMessages.text = string.Empty;
            inputField.onEndEdit.AddListener(OnInputFieldFinished);
            // Registration happens once here. Running it again would throw, since RegisterCommand
            // adds names to a dictionary that rejects duplicates.
            Register();
        }

        private void Register()
        {
            // Names are matched without regard to case at run time, so typing "pkeys" also reaches
            // "pKeys".
            commandManager.RegisterCommand(
                "fps",
                CommandShowFps);
            commandManager.RegisterCommand(
                "logout",
                LogoutCommand);
            commandManager.RegisterCommand(
                "restart",
                RestartAppCommand);
            commandManager.RegisterCommand(
                "popup",
                ShowPopupCommand);
            commandManager.RegisterCommand(
                "exp",
                AddExpCommand);
            commandManager.RegisterCommand(
                "pKeys",
                ShowAllPopupKeysCommand);
            commandManager.RegisterCommand(
                "booster",
                AddBoosterCommand);
            commandManager.RegisterCommand(
                "bKeys",
                ShowAllBoosterKeys);
            commandManager.RegisterCommand(
                "help",
                ShowCommands);
            commandManager.RegisterCommand(
                "deeplink",
                ShowDeeplinkData);
        }

        private void OnInputFieldFinished(string message)
        {
        }

        public void OnCopyClickButton()
        {
            if (receivedMessages != null)
            {
                // Copies the whole log, including the echoed command lines, to the system
                // clipboard.
                UniClipboard.UniClipboard.SetText(receivedMessages.text);
            }
        }

        public void OnRunClickButton()
        {
            string message = inputField.text;
            AddOutput($"> {message}");
            // The field is cleared before execution, so handlers see only the split array, never
            // the field itself.
            inputField.text = string.Empty;
            // An empty line yields an empty result, so pressing run with nothing typed logs "> "
            // followed by a blank line.
            string result = commandManager.ExecuteCommand(message);
            AddOutput(result);
        }

        public void OnClearClickButton()
        {
            if (receivedMessages != null)
            {
                ClearOutput();
            }
        }

        public void ClearOutput()
        {
            receivedMessages.text = string.Empty;
        }

        /// <summary>
        /// Every message is appended on a new line; on an empty log the text therefore starts with
        /// a newline.
        /// </summary>
        public void AddOutput(string message)
        {
            int currentLength = receivedMessages.text.Length;
            int newCount = currentLength + message.Length;
            int messageLength = message.Length;

            string newText;
            // Past the limit only the tail is kept. With the 1000 limit, a 900-char log plus a
            // 200-char message keeps the last 800 old chars, a newline and the message: 1001 chars
            // in all. A 1500-char message alone keeps its own last 1000 chars and drops the old
            // log.
            if (newCount > maxCharacters)
            {
                if (maxCharacters <= messageLength)
                {
                    newText = message.Substring(messageLength - maxCharacters, maxCharacters);
                }
                else
                {
                    int numFromOldLogger = maxCharacters - messageLength;
                    // This branch runs only when currentLength plus messageLength exceeds the
                    // limit. That makes currentLength larger than numFromOldLogger, so the
                    // Substring start is never negative.
                    newText = receivedMessages.text.Substring(currentLength - numFromOldLogger, numFromOldLogger) + "\n" + message;
                }
            }
            else
            {
                newText = receivedMessages.text + "\n" + message;
            }

            receivedMessages.text = newText;
        }

        private string CommandShowFps(string[] commandInput)
        {   
            // Status is logged directly and an empty string is returned, so the run button appends
            // a blank line after it.
            DevPanel.Instance.FpsSetActive(true);
            AddOutput("! fps show done");
            return string.Empty;
        }

        private string LogoutCommand(string[] commandInput)
        {
            // Writes no status line, so only the echo and a blank line appear.
            GameLogic.Instance.AppFetcher.Logoff();
            return string.Empty;
        }

        private string RestartAppCommand(string[] commandInput)
        {
            GameLogic.Restart();
            AddOutput("! restart invoke done");
            return string.Empty;
        }

        private string ShowPopupCommand(string[] commandInput)
        {
            // Expects the popup name as the first argument after the command. When Get returns
            // null, nothing is shown, but the done message is still logged.
            var popup = PopupsContainer.Get(commandInput[1]);
            if (popup != null)
            {
                popup.Show(true);
            }

            AddOutput($"! show popup '{commandInput[1]}' done");
            return string.Empty;
        }

        private string AddExpCommand(string[] commandInput)
        {
            int exp = 0;
            // A word that does not parse leaves exp at 0 and the reward is still applied. For
            // example, "exp abc" logs add exp '0', while "exp 250" adds 250.
            Int32.TryParse(commandInput[1], out exp);
            GameLogic.Instance.PlayerStorage.ApplyReward(new Game.ApiModels.Data.RewardItem()
            {
                Experience = exp,
            });

            AddOutput($"! add exp '{exp}' done");
            return string.Empty;
        }

        private string ShowAllPopupKeysCommand(string[] commandInput)
        {
            var sb = new System.Text.StringBuilder();
            // Each key goes on its own line. The returned list is printed after the done line
            // logged below.
            foreach (var key in PopupKeys.GetKeys())
            {
                sb.Append(key);
                sb.AppendLine();
            }

            AddOutput($"! show all key done");
            return sb.ToString();
        }

        private string AddBoosterCommand(string[] commandInput)
        {
            // Takes the booster key and then the amount, as in "booster name 3". A non-numeric
            // amount becomes 0 and is still applied.
            string boosterName = commandInput[1];
            int amount = 0;
            Int32.TryParse(commandInput[2], out amount);

            GameLogic.Instance.PlayerStorage.ApplyReward(new Game.ApiModels.Data.RewardItem()
            {
                Boosters = new System.Collections.Generic.Dictionary<string, int>()
                {
                    { boosterName, amount }
                }
            });

            AddOutput($"! add booster '{boosterName} {amount}' done");
            return string.Empty;
        }

        private string ShowDeeplinkData(string[] commandInput)
        {
            var sb = new System.Text.StringBuilder();
            // Reads the parsed open attribution held by the AppsFlyer callbacks. When it is null,
            // only a short notice is logged and returned.
            var attr = AppsFlyerTrackerCallbacks.Instance.AppOpenAttribution;
            if (attr == null)
            {
                sb.Append($"Open attribution was null");
                sb.AppendLine();
                AddOutput($"! Open attrib was null");
                return sb.ToString();
            }

            // Attribution fields are printed only when non-null, except install_time, which is
            // always printed.
            sb.Append($"WHAT IS PARSED: " + attr.ToString());
            sb.AppendLine();
            if (!string.IsNullOrEmpty(Game.GameApp.RawAppOpenAttribution))
            {
                sb.Append($"RAW : " + Game.GameApp.RawAppOpenAttribution);            
                sb.AppendLine();
            }   
            else
            {
                sb.Append($"RAW : WAS NULL");
                sb.AppendLine();
            }

            if (attr.af_deeplink != null)
            {
                sb.Append($"af_deeplink : " + attr.af_deeplink);
                sb.AppendLine();
            }

            if (attr.af_status != null)
            {
                sb.Append($"af_status : " + attr.af_status);
                sb.AppendLine();
            }

            if (attr.campaign != null)
            {
                sb.Append($"campaign : " + attr.campaign);
                sb.AppendLine();
            }

            if (attr.host != null)
            {
                sb.Append($"host : " + attr.host);
                sb.AppendLine();
            }

            sb.Append($"install_time : {attr.install_time}");
            sb.AppendLine();

            if (attr.media_source != null)
            {
                sb.Append($"media_source : " + attr.media_source);
                sb.AppendLine();
            }

            if (attr.path != null)
            {
                sb.Append($"path : " + attr.path);
                sb.AppendLine();
            }

            if (attr.scheme != null)
            {
                sb.Append($"scheme : " + attr.scheme);
                sb.AppendLine();
            }

            if (attr.link != null)
            {
                sb.Append($"link : " + attr.link);
                sb.AppendLine();
            }

            // The link is parsed with System.Uri and its parts are dumped. The constructor throws
            // UriFormatException for text that is not an absolute URI, and that exception leaves
            // this method.
            if (attr.link != null)
            {
                var uri = new Uri(attr.link);

                if (uri.AbsolutePath != null)
                {
                    sb.Append($"uri.AbsolutePath: " + uri.AbsolutePath);
                    sb.AppendLine();
                }

                if (uri.AbsoluteUri != null)
                {
                    sb.Append($"uri.AbsoluteUri: " + uri.AbsoluteUri);
                    sb.AppendLine();
                }

                if (uri.Authority != null)
                {
                    sb.Append($"uri.Authority: " + uri.Authority);
                    sb.AppendLine();
                }

                if (uri.DnsSafeHost != null)
                {
                    sb.Append($"uri.DnsSafeHost: " + uri.DnsSafeHost);
                    sb.AppendLine();
                }

                if (uri.Fragment != null)
                {
                    sb.Append($"uri.Fragment: " + uri.Fragment);
                    sb.AppendLine();
                }

                if (uri.Host != null)
                {
                    sb.Append($"uri.Host: " + uri.Host);
                    sb.AppendLine();
                }

                // HostNameType and Port are always printed; the boolean flags below appear only
                // when true.
                sb.Append($"uri.HostNameType: {uri.HostNameType}");
                sb.AppendLine();

                if (uri.IsAbsoluteUri)
                {
                    sb.Append($"uri.IsAbsoluteUri: " + uri.IsAbsoluteUri);
                    sb.AppendLine();
                }

                if (uri.IsDefaultPort)
                {
                    sb.Append($"uri.IsDefaultPort: " + uri.IsDefaultPort);
                    sb.AppendLine();
                }

                if (uri.IsFile)
                {
                    sb.Append($"uri.IsFile: " + uri.IsFile);
                    sb.AppendLine();
                }

                if (uri.IsLoopback)
                {
                    sb.Append($"uri.IsLoopback: " + uri.IsLoopback);
                    sb.AppendLine();
                }

                if (uri.IsUnc)
                {
                    sb.Append($"uri.IsUnc: " + uri.IsUnc);
                    sb.AppendLine();
                }

                if (uri.LocalPath != null)
                {
                    sb.Append($"uri.LocalPath: " + uri.LocalPath);
                    sb.AppendLine();
                }

                if (uri.OriginalString != null)
                {
                    sb.Append($"uri.OriginalString: " + uri.OriginalString);
                    sb.AppendLine();
                }

                if (uri.PathAndQuery != null)
                {
                    sb.Append($"uri.PathAndQuery: " + uri.PathAndQuery);
                    sb.AppendLine();
                }

                sb.Append($"uri.Port: " + uri.Port);
                sb.AppendLine();

                if (uri.Query != null)
                {
                    sb.Append($"uri.Query: " + uri.Query);
                    sb.AppendLine();
                }

                if (uri.Scheme != null)
                {
                    sb.Append($"uri.Scheme: " + uri.Scheme);
                    sb.AppendLine();
                }

                if (uri.Segments != null)
                {
                    // Segments are numbered from 0; for a path /a/b they are "/", "a/" and "b".
                    int i = 0;
                    foreach (var segment in uri.Segments)
                    {
                        sb.Append($"uri.Segment: " + i + " : " + segment);
                        sb.AppendLine();
                        i++;
                    }
                }

                if (uri.UserEscaped)
                {
                    sb.Append($"uri.UserEscaped: " + uri.UserEscaped);
                    sb.AppendLine();
                }

                if (uri.UserInfo != null)
                {
                    sb.Append($"uri.UserInfo: " + uri.UserInfo);
                    sb.AppendLine();
                }
            }


            AddOutput($"! show deeplink data done");
            return sb.ToString();
        }

        private string ShowAllBoosterKeys(string[] commandInput)
        {
            var sb = new System.Text.StringBuilder();
            // One key per line, returned for the run button to print after the done line.
            foreach (var key in Game.Bingo.Boosters.BoostersKeys.Keys)
            {
                sb.Append(key);
                sb.AppendLine();
            }

            AddOutput($"! show all boosters done");
            return sb.ToString();
        }


        private string ShowCommands(string[] commandInput)
        {
            var sb = new System.Text.StringBuilder();
            // Lists registered names with their original casing, in the dictionary's enumeration
            // order. This handler is itself registered as "help", so "help" appears in the list.
            foreach (var key in commandManager.RegisteredCommands)
            {
                sb.Append(key.Key);
                sb.AppendLine();
            }

            AddOutput($"! show all actions done");
            return sb.ToString();
        }
    }
}
