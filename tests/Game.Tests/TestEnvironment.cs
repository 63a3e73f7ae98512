using System;
using System.IO;
using System.Runtime.CompilerServices;

static class TestEnvironment
{
    /// <summary>Each test run keeps its saves in a fresh folder.</summary>
    [ModuleInitializer]
    internal static void Init()
    {
        var dir = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        Environment.SetEnvironmentVariable("DATA_DIR", dir);
    }
}
