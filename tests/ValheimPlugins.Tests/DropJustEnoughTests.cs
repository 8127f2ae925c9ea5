using Xunit;

namespace ValheimPlugins.Tests
{
    public class DropJustEnoughTests
    {
        [Theory]
        // Over the limit by less than the stack: ceil(20 / 1.5) Wood dropped, and the click swallowed.
        [InlineData("--carry-limit 300 --hold LeftAlt --click 1,0", "Dropped 14 Wood\nStone: 100\nWood: 66\nTotal weight: 299 / 300\n")]
        // Over the limit by more than the stack: the whole stack dropped.
        [InlineData("--carry-limit 100 --hold RightAlt --click 1,0", "Dropped 80 Wood\nStone: 100\nTotal weight: 200 / 100\n")]
        // Under the limit, on an empty slot, or without Alt: nothing dropped, and the normal click goes on.
        [InlineData("--carry-limit 400 --hold LeftAlt --click 1,0", "Selected slot 1,0: Wood\nStone: 100\nWood: 80\nTotal weight: 320 / 400\n")]
        [InlineData("--carry-limit 300 --hold LeftAlt --click 2,0", "Selected slot 2,0: empty\nStone: 100\nWood: 80\nTotal weight: 320 / 300\n")]
        [InlineData("--carry-limit 300 --click 1,0", "Selected slot 1,0: Wood\nStone: 100\nWood: 80\nTotal weight: 320 / 300\n")]
        public void AltLeftClickDropsJustEnoughOfAnOverWeightStack(string options, string expected)
        {
            // Stone in slot 0,0 weighs 2 × 100 = 200 and Wood in slot 1,0 weighs 1.5 × 80 = 120,
            // 320 in all. At a limit of 300 that is 20 over, so 14 Wood go and 200 + 66 × 1.5 =
            // 299 remains.
            var (exitCode, output) = new Game("DropjustEnough").Start(("--item Stone:2:100 --item Wood:1.5:80 " + options).Split(' '));

            Assert.Equal(0, exitCode);
            Assert.Equal("[Info   :   BepInEx] Loading [DropJustEnough 1.0.1.0]\n" + expected, output);
        }
    }
}
