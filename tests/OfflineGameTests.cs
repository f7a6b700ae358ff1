using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class OfflineGameTests
{
    [Fact]
    public void AWholeOfflineGameEndsOnTheWinnerBoardAndHomeReturns()
    {
        Game.Start();
        Game.Click("Skip");
        Game.Click("MainScreen/Offline");
        Game.PlayOfflineUntilWinnerBoard();
        Assert.Empty(Engine.Errors);
        Game.Click("WinnerPanel/Home");
        Game.Wait(0.1f);
        Assert.NotNull(Game.Find("MainScreen/Offline"));
    }
}
