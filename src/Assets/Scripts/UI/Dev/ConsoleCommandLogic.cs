/*
 * Keeps a table that maps names to console command handlers and runs a typed line against it. The
 * first space-separated word picks the command, matched without regard to case. The handler gets
 * every word and returns the text to show.
 */
namespace Assets.Scripts.UI.Dev
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Класс для хранения команды, необходимой для выполнения
    /// </summary>
    public class Command
    {
        public Func<string[], string> Handler;
        public string[] ParamCandidates;
        public bool MultipleArgs;
    }

    public class CommandManager
    {
        public readonly Dictionary<string, Command> RegisteredCommands = new Dictionary<string, Command>();

        /// <summary>
        /// paramCandidates and multipleArgs are stored in the Command.
        /// </summary>
        public void RegisterCommand(string command, Func<string[], string> handler, string[] paramCandidates = null, bool multipleArgs = false)
        {
            var newCommand = new Command()
            {
                Handler = handler,
                ParamCandidates = paramCandidates,
                MultipleArgs = multipleArgs,
            };

            // Dictionary.Add throws when this exact name is already registered. Names that differ
            // only in case are both accepted.
            RegisteredCommands.Add(command, newCommand);
        }

        /// <summary>
        /// Полная обработка команды
        /// </summary>
        public string ExecuteCommand(string commandString)
        {
            if (string.IsNullOrEmpty(commandString))
            {
                return string.Empty;
            }

            // Splitting on single spaces keeps empty words, so "exp  5" gives cmds[1] as an empty
            // string.
            var cmds = commandString.Split(' ');

            var cmd = cmds[0].ToLower();
            foreach (var key in RegisteredCommands.Keys)
            {
                if (cmd == key.ToLower())
                {
                    // The handler receives the whole split line, with the command name still at
                    // index 0.
                    return RegisteredCommands[key].Handler(cmds);
                }
            }

            return $"command not found";
        }
    }
}
