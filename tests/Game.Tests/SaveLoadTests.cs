using System.IO;
using UnityEngine;
using Xunit;

public class SaveLoadTests
{
    public class Sample { public int level; public string name; }

    [Fact]
    public void SaveIsEncryptedAndReadsBack()
    {
        var none = new Sample();
        Assert.False(SaveLoad.load("sample.xml", ref none)); // no file yet; this also loads the key
        Assert.True(SaveLoad.save("sample.xml", new Sample { level = 7, name = "Mika" }));
        Assert.DoesNotContain("Mika", File.ReadAllText(Application.persistentDataPath + "/sample.xml"));
        var back = new Sample();
        Assert.True(SaveLoad.load("sample.xml", ref back));
        Assert.Equal(7, back.level);
        Assert.Equal("Mika", back.name);
    }
}
