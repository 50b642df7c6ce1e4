using Assets.Scripts.UI.Dev;
using Xunit;

namespace Game.Tests
{
    /// <summary>
    /// J17: the dev console's commands, as CommandManager runs them.
    /// </summary>
    public class DevToolsTests
    {
        [Fact]
        public void CommandManager_RunsACommandByNameInAnyCase_AndAnswersAnUnknownOne()
        {
            var manager = new CommandManager();
            manager.RegisterCommand("exp", args => "exp " + args[1]);

            Assert.Equal("exp 25", manager.ExecuteCommand("EXP 25"));
            Assert.Equal("command not found", manager.ExecuteCommand("nothing 1"));
            Assert.Equal(string.Empty, manager.ExecuteCommand(""));
        }
    }
}
