using System;
using Shared;
using Shared.Util;
using Xunit;

namespace GARDENOR.Tests
{
    public class StartTests
    {
        /// <summary>
        /// The command line as GTGlobals.Init hands it over: args[0] is the program, then the three
        /// accepted forms -key=value, /key value and a bare key.
        /// </summary>
        [Fact]
        public void CommandLine_ThreeForms_GiveTheKeysGTGlobalsReads()
        {
            var home = Environment.GetEnvironmentVariable("HOME");
            try
            {
                var args = new GTCmdArgHandler();
                args.CreateCommandLineArgs(new[]
                {
                    "GARDENOR.exe", "-gardenor:admin", "-p=Demo Project", "/gardenor:networkTimeout 5000", "gardenor:noSync"
                });

                Assert.Equal("gardenor:admin", args.GetCmdArg(GTCommandArgs.AdminGardenor));
                Assert.Equal("Demo Project", args.GetCmdArg(GTCommandArgs.Project));
                Assert.Equal("5000", args.GetCmdArg(GTCommandArgs.NetworkTimeout));
                Assert.Equal("gardenor:noSync", args.GetCmdArg(GTCommandArgs.NoSync));
                Assert.Equal(5000, GTFileUtil.Timeout);
                Assert.Equal("", args.GetCmdArg(GTCommandArgs.Worker));
                Assert.Equal(4, args.Count);
            }
            finally
            {
                Environment.SetEnvironmentVariable("HOME", home);
            }
        }
    }
}
