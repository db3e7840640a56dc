using MelsaRa.DiskStat.LibEngine.Configuration;

using System;

using Xunit;

namespace MelsaRa.DiskStat.Tests;

public class AppStartTests
{
    [Fact]
    public void ParseParameters_AppliesKnownArgumentsInAnyCase()
    {
        var start = new AppStartUI();

        Assert.True(start.ParseParameters(new[] { "/background", "/BACKUP", "/lang:de" }));
        Assert.True(start.Param.StartInBackground);
        Assert.True(start.Param.BackupInBackground);
        Assert.Equal("de", start.Param.LangCode, ignoreCase: true);
        Assert.True(new AppStartUI().ParseParameters(Array.Empty<string>()));
    }

    [Theory]
    [InlineData("/unknown")]
    [InlineData("/LANG:")]
    public void ParseParameters_UnknownOrEmptyArgumentGivesFalseButKnownOnesStillApply(string bad)
    {
        var start = new AppStartUI();

        Assert.False(start.ParseParameters(new[] { bad, "/BACKGROUND" }));
        Assert.True(start.Param.StartInBackground);
    }

    [Fact]
    public void CreateStartArgument_IsReadBackAsBackgroundStart()
    {
        var argument = AppStartUI.CreateStartArgument();
        var start = new AppStartUI();

        Assert.Equal("\"/BACKGROUND\"", argument);
        // The command line loses the quotes before the program sees the argument.
        Assert.True(start.ParseParameters(new[] { argument.Trim('"') }));
        Assert.True(start.Param.StartInBackground);
        Assert.False(start.Param.BackupInBackground);
    }
}
