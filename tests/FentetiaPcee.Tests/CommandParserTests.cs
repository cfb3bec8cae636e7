using System;
using Fentetia.Interop;
using Fentetia.Pcee.Demo;
using Xunit;

namespace Fentetia.Pcee.Tests
{
    /// <summary>
    /// The stand-in gateway's state is shared by every process: every test that uses it is in this
    /// class, and each sets the state it starts from.
    /// </summary>
    public class CommandParserTests
    {
        private readonly FentetiaGateway gateway = new FentetiaGateway();
        private readonly CommandParser parser;

        public CommandParserTests()
        {
            // xUnit creates a new instance for each test, so this reset runs before every test.
            // Without it, demo mode left by one test would leak into the next.
            this.gateway.ForceRevertFromDemoMode();
            this.parser = new CommandParser(this.gateway);
        }

        [Fact]
        public void ScriptCommandsSwitchTheDemoProfileAndTheEnableState()
        {
            this.gateway.ActiveProfile = 0;
            this.gateway.IsFentetiaEnabled = true;

            // GetCommand returns a delegate, so the command runs only when it is invoked.
            this.parser.GetCommand("SetActiveProfile2")();

            Assert.True(this.gateway.IsInDemoMode);
            Assert.Equal(226, this.gateway.ActiveProfile);
            Assert.True(this.gateway.IsFentetiaEnabled);

            // Disabling changes only the enable flag and keeps the demo profile set above.
            this.parser.GetCommand("SetFentetiaEnable0")();

            Assert.Equal(226, this.gateway.ActiveProfile);
            Assert.False(this.gateway.IsFentetiaEnabled);
        }

        [Fact]
        public void EnableMapsARawProfileToItsDemoProfile()
        {
            this.gateway.ActiveProfile = 1;
            this.gateway.IsFentetiaEnabled = false;

            // Enabling while a raw profile is active also switches it to its demo profile, 1 to
            // 225.
            this.parser.GetCommand("SetFentetiaEnable1")();

            Assert.True(this.gateway.IsInDemoMode);
            Assert.Equal(225, this.gateway.ActiveProfile);
            Assert.True(this.gateway.IsFentetiaEnabled);
        }

        [Fact]
        public void UnknownProfilesThrowAndTextsThatAreNoCommandGiveNull()
        {
            // An unknown profile number throws during parsing, while text that is no command
            // returns null.
            Assert.Throws<InvalidOperationException>(() => this.parser.GetCommand("SetActiveProfile7"));
            Assert.Null(this.parser.GetCommand(""));
            Assert.Null(this.parser.GetCommand("Play3"));
            Assert.Null(this.parser.GetCommand("SetActiveProfile"));
        }
    }
}
