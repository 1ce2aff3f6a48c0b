using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class BootTests
    {
        [Fact]
        public void BootSignsInAndLoadsMain()
        {
            using (GameHost host = new GameHost())
            {
                host.Boot();
                Assert.True(TeamData.IsInitServerData);
            }
        }
    }
}
