using System.Linq;
using Xunit;

namespace ValheimPlugins.Tests
{
    public class DropJustEnoughTests
    {
        [Theory]
        // Over the limit by less than the stack: ceil(20 / 1.5) Wood dropped, and the click swallowed.
        [InlineData("LeftAlt", "300", "1,0", "Dropped 14 Wood\nStone: 100\nWood: 66\nTotal weight: 299 / 300\n")]
        // Over the limit by more than the stack: the whole stack dropped.
        [InlineData("RightAlt", "100", "1,0", "Dropped 80 Wood\nStone: 100\nTotal weight: 200 / 100\n")]
        // Under the limit, on an empty slot, or without Alt: nothing dropped, and the normal click goes on.
        [InlineData("LeftAlt", "400", "1,0", "Selected slot 1,0: Wood\nStone: 100\nWood: 80\nTotal weight: 320 / 400\n")]
        [InlineData("LeftAlt", "300", "2,0", "Selected slot 2,0: empty\nStone: 100\nWood: 80\nTotal weight: 320 / 300\n")]
        [InlineData("None", "300", "1,0", "Selected slot 1,0: Wood\nStone: 100\nWood: 80\nTotal weight: 320 / 300\n")]
        public void AltLeftClickDropsJustEnoughOfAnOverWeightStack(string key, string carryLimit, string slot, string expected)
        {
            var game = new Game("DropjustEnough");
            var args = new[] { "--carry-limit", carryLimit, "--item", "Stone:2:100", "--item", "Wood:1.5:80", "--click", slot };

            var (exitCode, output) = key == "None" ? game.Start(args) : game.Start(args.Append("--hold").Append(key).ToArray());

            Assert.Equal(0, exitCode);
            Assert.Equal("[Info   :   BepInEx] Loading [DropJustEnough 1.0.1.0]\n" + expected, output);
        }
    }
}
