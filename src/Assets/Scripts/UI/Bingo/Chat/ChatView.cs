/*
 * Runs a scripted bingo chat. The player picks canned messages from a grid, and bot messages are
 * queued in response to the game phase, elapsed time, player messages and bingo wins. Each frame,
 * Update starts at most one queued message, with player messages first. It then has UpdateScenario
 * pick the Start, Middle or End phase from the active round and run CheckCurrentScenario over the
 * pending reply copies. Last, CheckTriggers turns new won bingos into TriggerEvent calls. Pending
 * replies live in replys, and scenarioTime and the trigger cooldown fields are shared by these
 * methods.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Assets.Scripts.Game.Bingo.Chat;
using Assets.Scripts.UI.Sound;
using Bingo;
using DG.Tweening;
using JetBrains.Annotations;
using TalreBex;
using TalreBex.AssetsManagment;
using SpicyPixel.Threading.Tasks;
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

namespace Assets.Scripts.UI.Bingo.Chat
{
    public class ChatView : MonoBehaviour
    {
        [SerializeField] private Button           chatButtonClose;
        [SerializeField] private Button           chatButtonOpen;
        [SerializeField] private GridLayoutGroup  chooseMessageGrid;
        [SerializeField] private GameObject       infoPanelView;
        [SerializeField] private ChooseMessageView chooseMessageViewPrefab;
        [SerializeField] private MessageView      receivedMessageView;
        [SerializeField] private MessageView      myMessageView;
        /// <summary>
        /// Visual styles for bot bubbles; Update picks one at random for each bot message, so the
        /// list needs at least one entry.
        /// </summary>
        [SerializeField] private List<BotViewData> botViewDatas;
        
        private int prevBingoLeftCount;
        /// <summary>
        /// Phase now running (Start, Middle or End of chat.ChatConfig); UpdateScenario compares it
        /// by reference so each phase switch happens once.
        /// </summary>
        private ChatScenarioConfiguration         scenario;
        /// <summary>
        /// Seconds since the last phase switch; AUTO_SEND and PLAYER_SILENT replies fire once it
        /// reaches their Delay.
        /// </summary>
        private float                             scenarioTime;
        private float                             timer;
        /// <summary>
        /// Last message dequeued for display; while it is a player message, CheckCurrentScenario
        /// matches PLAYER_TALK replies against it.
        /// </summary>
        private Message                           currentMessage;
        private bool                              isInit;
        /// <summary>
        /// Bingos-left threshold at or below which the End phase starts; rolled in Init.
        /// </summary>
        private int                               endScenarioCountBingos;
        /// <summary>
        /// Cooldown for currentTrigger: while above zero, TriggerEvent ignores repeats of the same
        /// event name; UpdateTriggers counts it down.
        /// </summary>
        private float                             currentTriggerDelay;
        /// <summary>
        /// Number of won bingos already turned into a trigger; CheckTriggers raises it by one per
        /// frame, and entering Start resets it.
        /// </summary>
        private int                               countWonBingos = 0;

        private ChatMessages                      chat = new ChatMessages();
        /// <summary>
        /// False while a bubble is animating; shared by both bubbles so only one message is on
        /// screen at a time.
        /// </summary>
        private bool                              canShowNext = true;
        /// <summary>
        /// Pending copies of reply configurations for the current phase, consumed by
        /// CheckCurrentScenario.
        /// </summary>
        private List<ChatScenarioReplyConfiguration> replys = new List<ChatScenarioReplyConfiguration>();
        private string                               currentTrigger = string.Empty; 

        private void Awake()
        {
            chatButtonOpen.onClick.AddListener(OnChatButtonClicked);
            chatButtonClose.onClick.AddListener(OnChatCloseButtonClicked);
        }

        /// <summary>
        /// Collapses the chat back to the info panel, the same layout OnMessageClicked sets after
        /// sending.
        /// </summary>
        private void OnChatCloseButtonClicked()
        {
            EventTrackingManager.UiInteraction("chat", "close", string.Empty, this.gameObject);

            chatButtonClose.gameObject.SetActive(false);
            chatButtonOpen.gameObject.SetActive(true);
            infoPanelView.SetActive(true);
            chooseMessageGrid.gameObject.SetActive(false);
        }

        private void Start()
        {
            // Both bubbles start at zero scale so nothing shows until ShowAnimationInstruction
            // scales one up.
            receivedMessageView.transform.localScale = Vector3.zero;
            myMessageView.transform.localScale       = Vector3.zero;
        }

        public void Init()
        {
            // Integer Random.Range excludes the upper bound: From 2, To 5 gives 2, 3 or 4. The
            // threshold is re-rolled on every call, unlike the button setup below.
            endScenarioCountBingos = Random.Range(chat.ChatConfig.End.FromBingoLeftCount, chat.ChatConfig.End.ToBingoLeftCount);

            // Guards CreateMessages so repeated Init calls do not add a second set of buttons.
            if(!isInit)
            {
                isInit = true;

                CreateMessages();
            }
        }

        /// <summary>
        /// Handles at most one pending reply per frame. Every branch that removes from replys
        /// breaks right after, so the foreach never advances over a changed list; a branch whose
        /// time has not come continues to the next reply.
        /// </summary>
        private void CheckCurrentScenario()
        {
            if (replys == null || replys.Count == 0)
            {
                return;
            }

            // The phase clock advances only while replies are pending.
            scenarioTime += Time.deltaTime;

            ChatMessagesConfiguration playerMessage = null;
            
            // Bot messages and an empty display never match PLAYER_TALK; the player message is
            // looked up by its text to get its MessageID.
            if (currentMessage != null  && !currentMessage.FromBot)
            {
                playerMessage = chat.GetMessageByText(currentMessage.Text);
            }
            
            foreach (var reply in replys)
            {
                // Replies flagged RemoveAfterDelay expire on their own countdown; an expiring
                // PLAYER_SILENT reply still sends its bot reply, and any other is dropped
                // silently.
                if (reply.RemoveAfterDelay)
                {
                    // Counts Delay down on the pending copy; the configuration keeps its delay.
                    reply.Delay -= Time.deltaTime;

                    if (reply.Delay <= 0)
                    {
                        if (reply.Trigger.ToLower() == ChatTriggersEnum.PLAYER_SILENT.ToString().ToLower())
                        {
                            GenerateBotReplys(reply.BotReply);
                        }

                        replys.Remove(reply);
                        break;
                    }
                }

                if (playerMessage != null)
                {
                    // The player sent the message this reply waits for, so the bot answers, and
                    // the first pending PLAYER_SILENT reply is dropped because the player is no
                    // longer silent.
                    if (reply.PlayerMessageID == playerMessage.MessageID)
                    {
                        if (reply.Trigger.ToLower() == ChatTriggersEnum.PLAYER_TALK.ToString().ToLower())
                        {
                            GenerateBotReplys(reply.BotReply);
                            
                            replys.Remove(reply);

                            foreach (var t in replys)
                            {
                                if (t.Trigger.ToLower() == ChatTriggersEnum.PLAYER_SILENT.ToString().ToLower())
                                {
                                    replys.Remove(t);
                                    break;
                                }
                            }
                            break;
                        }
                        
                    }
                }

                // AUTO_SEND fires once scenarioTime reaches Delay: Delay 4 fires on the first
                // frame at least 4 seconds after the phase switch.
                if (reply.Trigger.ToLower() == ChatTriggersEnum.AUTO_SEND.ToString().ToLower())
                {
                    if (scenarioTime < reply.Delay) continue;
                    
                    GenerateBotReplys(reply.BotReply);
                    
                    replys.Remove(reply);
                    
                    break;
                }

                // PLAYER_SILENT fires on the same clock unless a PLAYER_TALK match removed it
                // first.
                if (reply.Trigger.ToLower() == ChatTriggersEnum.PLAYER_SILENT.ToString().ToLower())
                {
                    if (scenarioTime < reply.Delay) continue;
                    
                    GenerateBotReplys(reply.BotReply);
                    
                    replys.Remove(reply);
                    
                    break;
                }

                // Event-driven replies added by TriggerEvent fire on the next check with no delay,
                // and their follow-up replies are queued as fresh copies so a chain can continue.
                if (reply.EventCondition && reply.BotReply != null && reply.BotReply.Count > 0)
                {
                    GenerateBotReplys(reply.BotReply);
                    
                    if (reply.Reply != null && reply.Reply.Count > 0)
                    {
                        foreach (var next in reply.Reply)
                        {
                            replys.Add(next.Copy());
                        }
                    }
                    
                    replys.Remove(reply);
                    
                    break;
                    
               }
            }
        }

        /// <summary>
        /// Builds the bot messages for a reply list and queues them in chat. A config with From 1
        /// and To 1 yields one fixed message, queued after the rest. Any other config is repeated
        /// Random.Range(From, To) times (From 2, To 4 gives 2 or 3 copies), and all those copies
        /// are shuffled together. The parameter shadows the replys field, so the pending list is
        /// not touched here.
        /// </summary>
        private void GenerateBotReplys(List<ChaBotReplyConfiguration> replys)
        {  
            var list = new List<string>();
            var botMessages = new List<string>();

            foreach (var botReply in replys)
            {
                var current = Random.Range(botReply.FromBotCount, botReply.ToBotCount);

                if (botReply.FromBotCount == 1 && botReply.ToBotCount == 1)
                {
                    var chatMessagesConfiguration = chat.GetMessageById(botReply.MessageID);
                    botMessages.Add(chatMessagesConfiguration.Message);
                    continue;
                }

                for (int i = 0; i < current; i++)
                {
                    var chatMessagesConfiguration = chat.GetMessageById(botReply.MessageID);
                    list.Add(chatMessagesConfiguration.Message);
                }
            }
            
         
            var rnd = new System.Random();
            // Ordering by a random key per element shuffles the repeated messages across all
            // configs.
            var temp = list.OrderBy(x => rnd.Next()).ToArray(); 

            if (temp != null && temp.Length > 0)
            {
               foreach (var msg in temp)
                {
                    chat.AddMessage(msg,true);
                }
            }
               
            

            if (botMessages != null && botMessages.Count > 0)
            {
                foreach (var msg in botMessages)
                {
                    chat.AddMessage(msg,true);
                }
            }
        }

        /// <summary>
        /// Queues Random.Range(from, to) copies of one message, with the upper bound excluded;
        /// nothing is queued if the ID is unknown or the roll is zero.
        /// </summary>
        private void CreateBotReplys(int fromBotCount, int toBotCount, int messageID)
        {   
            var message = chat.GetMessageById(messageID);

            if (message != null)
            {
                var current = Random.Range(fromBotCount, toBotCount);

                if (current > 0)
                {
                    for (int i = 0; i < current; i++)
                    {
                        chat.AddMessage(message.Message,true);
                    }
                }
            }
        }

        /// <summary>
        /// Queues copies of each reply in the current phase whose Trigger equals eventName exactly;
        /// CheckTriggers passes lowercase names. The first match starts a cooldown of its Delay,
        /// and while it runs, later matches of the same name are skipped, even within this call.
        /// For example, replies with Delay 3 and Delay 1 queue only the first, while a first Delay
        /// of 0 sets no cooldown.
        /// </summary>
        public void TriggerEvent(string eventName)
        {
            if (scenario != null)
            {
                foreach (var reply in scenario.Reply)
                {
                    if (reply.Trigger == eventName)
                    {
                        if(currentTriggerDelay > 0 && currentTrigger != string.Empty && currentTrigger == eventName)
                            continue;

                        replys.Add(reply.Copy());

                        currentTrigger      = eventName;
                        currentTriggerDelay = reply.Delay;
                    }
                }

            }
        }

        /// <summary>
        /// Chooses the phase from the active round; Update only calls this with a non-null round.
        /// Start holds while called balls are at most Start.ToBallsCount, End applies once
        /// BingosLeft is at or below the rolled threshold, and Middle applies otherwise; Start
        /// takes precedence over End.
        /// </summary>
        private void UpdateScenario()
        {
            var bingo = GameLogic.Instance.BingoIsland;

            var round = bingo.ActiveBingoRound;

            // No phase logic runs before the first ball is called.
            if (round != null && round.CalledBalls.Count == 0) return;

            if (round.CalledBalls.Count <= chat.ChatConfig.Start.ToBallsCount)
            {
                if (scenario != chat.ChatConfig.Start)
                {
                    UpdateCurrentReplyScenario(chat.ChatConfig.Start.Reply);

                    scenario = chat.ChatConfig.Start;

                    countWonBingos = 0;
                }
            }
            else if (round.BingosLeft <= endScenarioCountBingos)
            {
                if (scenario != chat.ChatConfig.End)
                {
                    UpdateCurrentReplyScenario(chat.ChatConfig.End.Reply);
                    scenario = chat.ChatConfig.End;
                }
            }
            else if (scenario != chat.ChatConfig.Middle)
            {
                UpdateCurrentReplyScenario(chat.ChatConfig.Middle.Reply);
                scenario = chat.ChatConfig.Middle;
            }

            // From the configured last winning ball on, queued messages are dropped every frame.
            if (round.CalledBalls.Count > 0 && round.CalledBalls.Count >= Context.ContextLogic.IslandConfiguration.BingoLastWinBall)
            {
                chat.History.Clear();
                chat.PlayerHistory.Clear();
            }

            CheckCurrentScenario();
        }

        /// <summary>
        /// Processes one newly won bingo per frame. If any player card's win place matches the
        /// latest won bingo, the bingo is the player's; otherwise it is a bot's. When two bingos
        /// are won in one frame, the second is handled on the next frame.
        /// </summary>
        private void CheckTriggers()
        {
            var bingo = GameLogic.Instance.BingoIsland;

            var round = bingo.ActiveBingoRound;
            
            if (round.WonBingos != null && round.WonBingos.Count > countWonBingos && round.PlayerCards != null && round.PlayerCards.Count > 0)
            {
                countWonBingos++;

                foreach (var card in round.PlayerCards)
                {
                    if (card.Win != null && card.Win.Place == round.WonBingos[round.WonBingos.Count -1].Place)
                    {
                        TriggerEvent(ChatTriggersEnum.PLAYER_BINGO.ToString().ToLower());
                        
                        return;
                    }
                }
                
                TriggerEvent(ChatTriggersEnum.BOT_BINGO.ToString().ToLower());
            }
        }

        /// <summary>
        /// Switches the pending replies to a new phase. It resets the phase clock and lets any
        /// pending PLAYER_SILENT replies send their bot reply. It then clears the pending replies
        /// and bot history and queues copies of the phase's replies that are not event-conditioned;
        /// those wait for TriggerEvent.
        /// </summary>
        private void UpdateCurrentReplyScenario(List<ChatScenarioReplyConfiguration> list)
        {
            scenarioTime = 0;

            if (replys.Count > 0)
            {
                foreach (var reply in replys)
                {
                    if (reply.Trigger.ToLower() == ChatTriggersEnum.PLAYER_SILENT.ToString().ToLower())
                    {
                        GenerateBotReplys(reply.BotReply);
                    }
                }
            }



            replys.Clear();

            if (chat.History.Count > 0)
            {
                chat.History.Clear();
            }

            foreach (var reply in list)
            {
                if (!reply.EventCondition)
                {
                    replys.Add(reply.Copy());
                }
            }
        }

        /// <summary>
        /// Builds one choice button for each configured chat message under the grid.
        /// </summary>
        private void CreateMessages()
        {
            chat.Init();

            foreach (var message in chat.Messages)
            {
                var messageView = Instantiate(chooseMessageViewPrefab);
                messageView.transform.SetParent(chooseMessageGrid.transform);
                // SetParent keeps world scale by default, so the local scale is set back to one.
                messageView.transform.localScale = Vector3.one;
                messageView.Init(message, OnMessageClicked);
            }
        }

        [UsedImplicitly]
        private void Update()
        {
            var bingo = GameLogic.Instance.BingoIsland;
            var round = bingo.ActiveBingoRound;

            // With no round, or an ended round with no bingos left, queued messages are dropped
            // and no phase logic runs.
            if (round == null || round.IsRoundEnded && round.BingosLeft <= 0)
            {
                chat.History.Clear();
                chat.PlayerHistory.Clear();
                
                return;
            }
            
            // Player messages go first; ShowMessage clears canShowNext, so at most one message
            // starts per frame.
            if (chat.PlayerHistory.Count > 0 && canShowNext)
            {
                currentMessage = chat.PlayerHistory.Dequeue();
                ShowMessage(myMessageView, currentMessage.Text);
            }

            if (chat.History.Count > 0 && canShowNext)
            {
                PlaySoundOtherUserChat();
                
                currentMessage = chat.History.Dequeue();
                
                EventTrackingManager.UiInteraction("chat", "appear", currentMessage.Text, this.gameObject);
                
                // Integer Random.Range excludes the count, so the index stays in range.
                var botViewDatasIndex = Random.Range(0, botViewDatas.Count);
                receivedMessageView.SetViewData(botViewDatas[botViewDatasIndex]);

                ShowMessage(receivedMessageView, currentMessage.Text);
            }

            // Messages are shown first, then the phase and replies are updated and the cooldown
            // counts down; bingo triggers raised last are processed on the next frame's check.
            UpdateScenario();
            UpdateTriggers();
            CheckTriggers();
        }

        /// <summary>
        /// The cooldown runs only while both queues are empty. Once it drops below zero it is reset
        /// and the trigger name forgotten, so the same event can queue replies again.
        /// </summary>
        private void UpdateTriggers()
        {
            if (currentTriggerDelay > 0 && chat.History.Count == 0 && chat.PlayerHistory.Count == 0)
            {
                currentTriggerDelay -= Time.deltaTime;
            }

            if (currentTriggerDelay < 0)
            {
                currentTriggerDelay = 0;
                currentTrigger      = string.Empty;
            }
        }

        /// <summary>
        /// Hides the picker, marks the chosen message as the player's and queues it; Update shows
        /// it, and CheckCurrentScenario matches it against PLAYER_TALK replies.
        /// </summary>
        private void OnMessageClicked(Message message)
        {
            EventTrackingManager.UiInteraction("chat", "sendMsg", message.Text, this.gameObject);
            PlaySoundSelectChat();
            infoPanelView.SetActive(true);
            chatButtonClose.gameObject.SetActive(false);
            chatButtonOpen.gameObject.SetActive(true);
            chooseMessageGrid.gameObject.SetActive(false);
            message.FromBot = false;
            chat.PlayerHistory.Enqueue(message);
        }

        private void OnChatButtonClicked()
        {
            EventTrackingManager.UiInteraction("chat", "open", string.Empty, this.gameObject);
            PlaySoundOpenChat();
            chatButtonClose.gameObject.SetActive(true);
            chatButtonOpen.gameObject.SetActive(false);
            // Opening shows the close button but toggles the info panel and grid instead of
            // setting them.
            infoPanelView.SetActive(!infoPanelView.activeInHierarchy);
            chooseMessageGrid.gameObject.SetActive(!chooseMessageGrid.gameObject.activeSelf);
        }

        /// <summary>
        /// Blocks further messages until the full show, hold, hide and gap sequence completes, then
        /// hides the bubble and reopens the queue.
        /// </summary>
        private void ShowMessage(MessageView view, string text)
        {
            view.SetText(text);
            canShowNext = false;
            TaskHelpersThen.OkVoid(UnityThread.Factory.StartNew(ShowCoroutine(view)), () =>
            {
                view.transform.localScale = Vector3.zero;
                canShowNext = true;
            });
        }

        /// <summary>
        /// Time per message is twice animationTime plus freezeTime plus delayBetweenMessagesTime;
        /// for example, 0.3, 2 and 0.5 give 3.1 seconds.
        /// </summary>
        private IEnumerator ShowCoroutine(MessageView view)
        {
            yield return ShowAnimationInstruction(view);
            yield return new WaitForSeconds(view.GetFreezeTime());
            yield return HideAnimationInstruction(view);
            yield return new WaitForSeconds(view.GetDelayBetweenMessagesTime());
        }

        private YieldInstruction ShowAnimationInstruction(MessageView view)
        {
            // Scale restarts from zero each time so the bubble always pops in from nothing.
            view.transform.localScale = Vector3.zero;
            return view.transform.DOScale(1f, view.GetAnimationTime()).WaitForCompletion();
        }

        private YieldInstruction HideAnimationInstruction(MessageView view)
        {
            return view.transform.DOScale(0f, view.GetAnimationTime()).WaitForCompletion();
        }

        /// <summary>
        /// Each sound helper resolves a named path through SoundManger and plays it as an effect
        /// with the same arguments.
        /// </summary>
        private void PlaySoundOpenChat()
        {
            var path = SoundManger.Instance.GetPath("Chat.OpenChat");
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0, false);
        }
        
        private void PlaySoundSelectChat()
        {
            var path = SoundManger.Instance.GetPath("Chat.SelectChat");
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0, false);
        }

        private void PlaySoundOtherUserChat()
        {
            var path = SoundManger.Instance.GetPath("Chat.OtherUserChat");
            AudioGlobalManager.Instance.Audio.TryPlayEffect(path, false, true, 0, false);
        }
    }
}
