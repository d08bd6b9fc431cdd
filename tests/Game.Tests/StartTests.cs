/*
 * Plays from launch to stage select, checks the 300 starting coins and the gold button's 100000,
 * then plays again on the same run.
 */
using Xunit;

namespace Game.Tests
{
    public class StartTests
    {
        [Fact]
        public void StartReachesStageSelectWithStartCoinsAndASecondRunKeepsTheSave()
        {
            var run = new HostRun();
            string first = run.Play("wait 5", "screen", "call Button_Manager.Button_Gold");
            Assert.Contains("~ scene New_UI", first);
            Assert.Contains("Data_Manager/m_Label_MainCoin (0,0): 300", first);
            Assert.Contains("~ Data_Manager/m_Label_MainCoin: 100300", first);

            // Same HostRun, so this play starts from the save the first play left, which must show
            // 100300.
            string second = run.Play("wait 5", "screen");
            Assert.Contains("Data_Manager/m_Label_MainCoin (0,0): 100300", second);
        }
    }
}
