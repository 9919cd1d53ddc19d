using System.IO;
using UnityEngine;
using Xunit;

public class StartTests
{
    [Fact]
    public void ExpansionGateFetchesTheFileAndGoesOnToInit()
    {
        using (GameRun run = new GameRun())
        {
            Assert.Equal("Start", Application.loadedLevelName);
            run.Do("wait 2");
            Assert.True(File.Exists(Path.Combine(run.DataPath, "obb", "main.1.obb")));
            Assert.Contains("Init", EngineHost.LoadedScenes);
            Assert.Empty(EngineHost.Errors);
        }
    }
}
