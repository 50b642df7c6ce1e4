/*
 * Holds the chat phrases for a bingo round, a queue of chat history, and a scenario configuration
 * that is built in code. The configuration takes its six phrase texts from
 * Context.ContextLogic.ChatMassagesConfig when that is set, and from built-in defaults otherwise,
 * numbering them 1 to 6 by position. It is built on first access to ChatConfig or on Init. History
 * receives copies of entries in Messages, either chosen by the caller or picked at random by theme
 * for bots. The scenario classes below nest replies inside replies, so a trigger can open a
 * follow-up set of triggers.
 */
namespace Assets.Scripts.Game.Bingo.Chat
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class ChatMessages
    {
        /// <summary>
        /// Cache for the built configuration; null until ChatConfig or Init first builds it.
        /// </summary>
        private ChatConfiguration fakeChatConfig;
        /// <summary>
        /// History holds the messages queued by StartGame, AddMessage, Imitate and BotImitation,
        /// oldest first.
        /// </summary>
        public System.Collections.Generic.Queue<Message> History = new System.Collections.Generic.Queue<Message>();
        public Queue<Message> PlayerHistory = new Queue<Message>();

        /// <summary>
        /// The order of these six entries matters, because building the configuration overwrites
        /// their texts by index from the configured phrases. One entry has the Start theme, four
        /// have GameProcess and one has End, which sets what BotImitation can pick.
        /// </summary>
        public List<Message> Messages = new List<Message>
        {
            new Message {Text = "GL!", Id = ChatMessageId.GL, Theme = ChatMessageTheme.Start},
            new Message {Text = "WTG!", Id = ChatMessageId.WTG, Theme = ChatMessageTheme.GameProcess},
            new Message {Text = "TY!", Id = ChatMessageId.TY, Theme = ChatMessageTheme.GameProcess},
            new Message {Text = "WOW!", Id = ChatMessageId.WOW, Theme = ChatMessageTheme.GameProcess},
            new Message {Text = "GR8!", Id = ChatMessageId.GR8, Theme = ChatMessageTheme.GameProcess},
            new Message {Text = "YW!", Id = ChatMessageId.YW, Theme = ChatMessageTheme.End}
        };

        /// <summary>
        /// Builds and caches on first read, so when configured phrases exist, that first read also
        /// rewrites the texts in Messages.
        /// </summary>
        public ChatConfiguration ChatConfig => fakeChatConfig ?? (fakeChatConfig = GetFakeChatConfiguration());

        public void Init()
        {
            if (fakeChatConfig == null)
            {
                fakeChatConfig = GetFakeChatConfiguration();
            }
        }

        private ChatConfiguration GetFakeChatConfiguration()
        {
            // Each call builds a new configuration; only ChatConfig and Init cache it.
            ChatConfiguration confFake = new ChatConfiguration();

            // The configured list needs at least six entries, or the indexing below throws.
            // Message IDs are 1 to 6 by position, whatever the configured IDs are.
            if (Context.ContextLogic.ChatMassagesConfig != null)
            {
                confFake.messages = Context.ContextLogic.ChatMassagesConfig;
                confFake.messages = new System.Collections.Generic.List<ChatMessagesConfiguration>();
                // messages[i] is given ID i + 1, here and in the defaults below, and the scenarios
                // refer to phrases by that index. Messages[i] then gets the same text as
                // messages[i].
                confFake.messages.Add(new ChatMessagesConfiguration {Message = Context.ContextLogic.ChatMassagesConfig[0].Message, MessageID = 1});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = Context.ContextLogic.ChatMassagesConfig[1].Message, MessageID = 2});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = Context.ContextLogic.ChatMassagesConfig[2].Message, MessageID = 3});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = Context.ContextLogic.ChatMassagesConfig[3].Message, MessageID = 4});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = Context.ContextLogic.ChatMassagesConfig[4].Message, MessageID = 5});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = Context.ContextLogic.ChatMassagesConfig[5].Message, MessageID = 6});

                // Messages list update
                Messages[0].Text = Context.ContextLogic.ChatMassagesConfig[0].Message;
                Messages[1].Text = Context.ContextLogic.ChatMassagesConfig[1].Message;
                Messages[2].Text = Context.ContextLogic.ChatMassagesConfig[2].Message;
                Messages[3].Text = Context.ContextLogic.ChatMassagesConfig[3].Message;
                Messages[4].Text = Context.ContextLogic.ChatMassagesConfig[4].Message;
                Messages[5].Text = Context.ContextLogic.ChatMassagesConfig[5].Message;
            }
            else
            {
                // The defaults repeat the texts in Messages, so both lists match without
                // configuration.
                confFake.messages = new System.Collections.Generic.List<ChatMessagesConfiguration>();
                confFake.messages.Add(new ChatMessagesConfiguration {Message = "GL!", MessageID = 1});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = "WTG!", MessageID = 2});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = "TY!", MessageID = 3});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = "WOW!", MessageID = 4});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = "GR8!", MessageID = 5});
                confFake.messages.Add(new ChatMessagesConfiguration {Message = "YW!", MessageID = 6});
            }

            // Start phase with ToBallsCount 3: bots answer either the player saying phrase ID 1 or
            // a player_silent trigger with Delay 10, using phrase IDs 1 and 2.
            confFake.Start = new ChatStartScenarioConfiguration();
            confFake.Start.ToBallsCount = 3;
            confFake.Start.Reply = new System.Collections.Generic.List<ChatScenarioReplyConfiguration>();
            confFake.Start.Reply.Add(new ChatScenarioReplyConfiguration()
            {
                Trigger = "player_talk",
                PlayerMessageID = confFake.messages[0].MessageID,
                BotReply = new List<ChaBotReplyConfiguration>()
                {
                    new ChaBotReplyConfiguration()
                    {
                        MessageID = confFake.messages[0].MessageID,
                        FromBotCount = 1,
                        ToBotCount = 5,
                    },
                    new ChaBotReplyConfiguration()
                    {
                        MessageID = confFake.messages[1].MessageID,
                        FromBotCount = 1,
                        ToBotCount = 5,
                    }
                }
            });
            confFake.Start.Reply.Add(new ChatScenarioReplyConfiguration()
            {
                Trigger = "player_silent",
                Delay = 10,
                BotReply = new List<ChaBotReplyConfiguration>()
                {
                    new ChaBotReplyConfiguration()
                    {
                        MessageID = confFake.messages[0].MessageID,
                        FromBotCount = 2,
                        ToBotCount = 6,
                    },
                    new ChaBotReplyConfiguration()
                    {
                        MessageID = confFake.messages[1].MessageID,
                        FromBotCount = 1,
                        ToBotCount = 6,
                    }
                }
            });

            // Middle phase: player_bingo draws bot phrase ID 3 and bot_bingo (Delay 5) draws ID 5.
            // Both set EventCondition and carry nested follow-ups that all set RemoveAfterDelay.
            confFake.Middle = new ChatScenarioConfiguration();
            confFake.Middle.Reply = new List<ChatScenarioReplyConfiguration>();
            confFake.Middle.Reply.Add(new ChatScenarioReplyConfiguration()
            {
                Trigger = "player_bingo",
                EventCondition = true,
                BotReply = new List<ChaBotReplyConfiguration>()
                {
                    new ChaBotReplyConfiguration()
                    {
                        MessageID = confFake.messages[2].MessageID,
                        FromBotCount = 1,
                        ToBotCount = 7,
                    }
                },
                Reply = new List<ChatScenarioReplyConfiguration>()
                {
                    new ChatScenarioReplyConfiguration
                    {
                        // The follow-up to a player bingo: the player saying phrase ID 4 draws
                        // phrase ID 6 from bots, with Delay 20.
                        PlayerMessageID = confFake.messages[3].MessageID,
                        Trigger = "player_talk",
                        Delay = 20,
                        BotReply = new List<ChaBotReplyConfiguration>()
                        {
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[5].MessageID,
                                FromBotCount = 1,
                                ToBotCount = 4,
                            }
                        },
                        RemoveAfterDelay = true
                    }
                }
            });
            confFake.Middle.Reply.Add(new ChatScenarioReplyConfiguration()
            {
                Trigger = "bot_bingo",
                Delay = 5,
                EventCondition = true,
                BotReply = new List<ChaBotReplyConfiguration>()
                {
                    new ChaBotReplyConfiguration()
                    {
                        MessageID = confFake.messages[4].MessageID,
                        FromBotCount = 1,
                        ToBotCount = 1,
                    },
                },
                Reply = new List<ChatScenarioReplyConfiguration>()
                {
                    new ChatScenarioReplyConfiguration()
                    {
                        // The three follow-ups to a bot bingo are the player saying ID 3, saying
                        // ID 6, or staying silent (Delay 12). All three offer bot phrases 3, 6 and
                        // 4, and only this first one allows a FromBotCount of 0 for two of them.
                        Trigger = "player_talk",
                        Delay = 2,
                        PlayerMessageID = confFake.messages[2].MessageID,
                        BotReply = new List<ChaBotReplyConfiguration>()
                        {
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[2].MessageID,
                                FromBotCount = 0,
                                ToBotCount = 3,
                            },
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[5].MessageID,
                                FromBotCount = 0,
                                ToBotCount = 3,
                            },
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[3].MessageID,
                                FromBotCount = 1,
                                ToBotCount = 1,
                            }
                        },
                        RemoveAfterDelay = true
                    },
                    new ChatScenarioReplyConfiguration()
                    {
                        Trigger = "player_talk",
                        Delay = 2,
                        PlayerMessageID = confFake.messages[5].MessageID,
                        BotReply = new List<ChaBotReplyConfiguration>()
                        {
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[2].MessageID,
                                FromBotCount = 1,
                                ToBotCount = 3,
                            },
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[5].MessageID,
                                FromBotCount = 1,
                                ToBotCount = 3,
                            },
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[3].MessageID,
                                FromBotCount = 1,
                                ToBotCount = 1,
                            }
                        },
                        RemoveAfterDelay = true
                    },
                    new ChatScenarioReplyConfiguration()
                    {
                        Trigger = "player_silent",
                        Delay = 12,
                        BotReply = new List<ChaBotReplyConfiguration>()
                        {
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[2].MessageID,
                                FromBotCount = 1,
                                ToBotCount = 3,
                            },
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[5].MessageID,
                                FromBotCount = 1,
                                ToBotCount = 3,
                            },
                            new ChaBotReplyConfiguration()
                            {
                                MessageID = confFake.messages[3].MessageID,
                                FromBotCount = 1,
                                ToBotCount = 1,
                            }
                        },
                        RemoveAfterDelay = true
                    }
                }
            });

            // End phase with FromBingoLeftCount 3 and ToBingoLeftCount 10. It starts with one
            // automatic bot phrase ID 2; then the player saying ID 2 draws ID 4, and saying ID 4
            // draws ID 6.
            confFake.End = new ChatEndScenarioConfiguration();
            confFake.End.FromBingoLeftCount = 3;
            confFake.End.ToBingoLeftCount = 10;
            confFake.End.Reply = new List<ChatScenarioReplyConfiguration>()
            {
                new ChatScenarioReplyConfiguration()
                {
                    // Enum ToString gives the member name, lowercased here to match the lowercase
                    // literal triggers, so AUTO_SEND becomes "auto_send".
                    Trigger = ChatTriggersEnum.AUTO_SEND.ToString().ToLower(),
                    BotReply = new List<ChaBotReplyConfiguration>()
                    {
                        new ChaBotReplyConfiguration()
                        {
                            MessageID = confFake.messages[1].MessageID,
                            FromBotCount = 1,
                            ToBotCount = 1,
                        },
                    }
                },
                new ChatScenarioReplyConfiguration()
                {
                    Trigger = "player_talk",
                    PlayerMessageID = confFake.messages[1].MessageID,
                    BotReply = new List<ChaBotReplyConfiguration>()
                    {
                        new ChaBotReplyConfiguration()
                        {
                            MessageID = confFake.messages[3].MessageID,
                            FromBotCount = 1,
                            ToBotCount = 7,
                        },
                    }
                },
                new ChatScenarioReplyConfiguration()
                {
                    Trigger = "player_talk",
                    PlayerMessageID = confFake.messages[3].MessageID,
                    BotReply = new List<ChaBotReplyConfiguration>()
                    {
                        new ChaBotReplyConfiguration()
                        {
                            MessageID = confFake.messages[5].MessageID,
                            FromBotCount = 1,
                            ToBotCount = 7,
                        },
                    }
                }
            };
            return confFake;
        }

        /// <summary>
        /// Matches against the configuration phrases ignoring case and returns the first hit, or
        /// null if none match. Reading ChatConfig here builds the configuration if needed, and a
        /// null text throws.
        /// </summary>
        public ChatMessagesConfiguration GetMessageByText(string text)
        {
            foreach (var m in ChatConfig.messages)
            {
                if(m.Message.ToLower() == text.ToLower())return m;
            }
            return null;
        }

        /// <summary>
        /// Returns the first configuration phrase with that ID, or null; in the built configuration
        /// the IDs run from 1 to 6.
        /// </summary>
        public ChatMessagesConfiguration GetMessageById(int id)
        {
             ChatMessagesConfiguration message = null;
             foreach (var m in ChatConfig.messages)
             {
                 if (m.MessageID == id)
                     return m;
             }
            return message;
        }

        /// <summary>
        /// Starts a round with empty history, then queues speakBotCount random Start-theme bot
        /// messages; zero or less queues none. PlayerHistory is left as it is.
        /// </summary>
        public void StartGame(int speakBotCount)
        {
            History.Clear();

            for (var i = 0; i < speakBotCount; i++)
            {
                BotImitation(ChatMessageTheme.Start);
            }
        }

        public void EndGame()
        {
        }

        /// <summary>
        /// Queues a copy of each matching Message with FromBot set, so history entries queued
        /// earlier keep their sender.
        /// </summary>
        public void AddMessage(string message, bool isBot = true)
        {
            foreach (var m in Messages)
            {
                // The comparison ignores case. Every entry with matching text is queued, and text
                // with no match queues nothing.
                if (m.Text.ToLower() == message.ToLower())
                {
                    History.Enqueue(new Message {Text = m.Text, Id = m.Id, Theme = m.Theme, FromBot = isBot});
                }
            }
        }

        /// <summary>
        /// Queues a bot copy of the first entry with this ID; an unknown ID queues nothing.
        /// </summary>
        public void Imitate(ChatMessageId id)
        {
            foreach (var m in Messages)
            {
                if (m.Id == id)
                {
                    History.Enqueue(new Message {Text = m.Text, Id = m.Id, Theme = m.Theme, FromBot = true});
                    break;
                }
            }
        }

        /// <summary>
        /// Picks among the entries with the given theme. With the themes set above, Start always
        /// yields its single Start phrase and End its single End phrase.
        /// </summary>
        public void BotImitation(ChatMessageTheme theme)
        {
            List<Message> list = new List<Message>();
            foreach (var m in Messages)
            {
                if (m.Theme == theme)
                    list.Add(m);
            }
            // Range with int arguments excludes its upper bound, so index runs from 0 to
            // list.Count - 1; a theme with no entries makes list[0] throw.
            var index = UnityEngine.Random.Range(0, list.Count);
            var message = list[index];

            History.Enqueue(new Message {Text = message.Text, Id = message.Id, Theme = message.Theme, FromBot = true});
        }
    }

    public class Message
    {
        public string Text;
        public ChatMessageId Id;
        public ChatMessageTheme Theme;
        /// <summary>
        /// Set only on the copies queued in History; the entries in Messages keep false.
        /// </summary>
        public bool FromBot = false;
    }

    public class ChatConfiguration
    {
        /// <summary>
        /// The phrase list that the scenario replies refer to by MessageID.
        /// </summary>
        public System.Collections.Generic.List<ChatMessagesConfiguration> messages { get; set; }
        public ChatStartScenarioConfiguration Start { get; set; }
        public ChatScenarioConfiguration Middle { get; set; }
        public ChatEndScenarioConfiguration End { get; set; }
    }

    public class ChatMessagesConfiguration
    {
        public string Message{get; set;}
        public int MessageID{get; set;}
    }

    public class ChatStartScenarioConfiguration : ChatScenarioConfiguration
    {
        public int ToBallsCount { get; set; }
    }

    public class ChatEndScenarioConfiguration : ChatScenarioConfiguration
        {
            public int FromBingoLeftCount { get; set; }
            public int ToBingoLeftCount { get; set; }
        }

    public class ChatScenarioConfiguration
    {
        public System.Collections.Generic.List<ChatScenarioReplyConfiguration> Reply{get; set;}
    }

    public class ChatScenarioReplyConfiguration
    {
        /// <summary>
        /// Defaults to -1, which no built phrase ID uses. Triggers that do not react to a player
        /// phrase, such as player_silent or bot_bingo, leave it at that value.
        /// </summary>
        public int PlayerMessageID = -1;

        public System.Collections.Generic.List<ChatScenarioReplyConfiguration> Reply { get; set; }
        public float Delay{get; set;}
        public bool RemoveAfterDelay { get; set; }
        public bool EventCondition { get; set; }
        public string Trigger{get; set;}
        public System.Collections.Generic.List<ChaBotReplyConfiguration> BotReply{get; set;}
        public int WinnerReplyMessageID { get; set; }

        /// <summary>
        /// A copy for the chat's pending replies, so counting its Delay down leaves the
        /// configuration as it is for later rounds.
        /// </summary>
        public ChatScenarioReplyConfiguration Copy()
        {
            // MemberwiseClone is shallow: Delay and the other value fields are independent, but
            // the Reply and BotReply lists are shared with the original.
            return (ChatScenarioReplyConfiguration) MemberwiseClone();
        }
    }

    public class ChaBotReplyConfiguration
    {
        public int MessageID{get; set;}
        public int FromBotCount{get; set;}
        public int ToBotCount{get; set;}
    }
}
