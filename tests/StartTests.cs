using System.Linq;
using UnityEngine;
using Xunit;

public class StartTests : TestScene
{
    [Fact]
    public void PlayStartsAFieldWithTwoEnemiesAndARedKnight()
    {
        Assert.Equal(UIController.UIType.MainMenu, ActiveUI);

        Play();

        Assert.Equal(UIController.UIType.Game, ActiveUI);
        Assert.Equal(2, Only<WorldController>().GetComponentsInChildren<UnitController>().Count(u => !u.Dead));
        UnitController knight = Find<UnitController>("Player Knight");
        Assert.Equal(new Vector3(0f, -6f, 0f), knight.transform.position);
        Assert.Equal(UnitController.UnitType.RedKnight, knight.CharacterUnitType);
        Assert.Equal(0, Save.Score);
        Assert.Empty(EngineHost.Exceptions);
    }
}
