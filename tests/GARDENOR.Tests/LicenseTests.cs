using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Creo.NewLic.Server;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using GARDENOR.ViewModel;
using Shared.AppStatus;
using Shared.DApp.Interfaces;
using Shared.DB.DTO;
using Shared.Enums;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Util;
using Xunit;

namespace GARDENOR.Tests
{
    /// <summary>
    /// GARDENOR's licence checks against the stand-ins of stubs/: its own licence server
    /// (libgt_user_x86e_win64.so, which refuses every call with FlexLM -4) configured as the active
    /// server of a sut.db made from the shipped schema, and Creo's plpf_status.exe in a Creo
    /// installation folder.
    /// </summary>
    [Collection("sut.db")]
    public class LicenseTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "gardenor-lic-" + Guid.NewGuid().ToString("N"));
        private readonly List<string> _flexErrors = new List<string>();

        public LicenseTests()
        {
            GTGlobals.Init(null, null);
            GTGlobals.Configure();
            var db = GTDataBase.GetInstance();
            db.ChangeDatabase(DataBaseTests.MakeSutDb(_dir));
            db.SaveGardenorLicServer(new GARDENORLicServerDto { Active = true, MainServers = "27000@localhost", SystemEnvId = 1 });
            db.ChangeDatabase(db.DatabasePath);
            // As at a fresh start, no licence mode is set yet (a licence manager made by an
            // earlier test has answered the first open, which had no server, with Education).
            foreach (var mode in new[] { GTAppStates.Education, GTAppStates.FullVersion, GTAppStates.FailSafe, GTAppStates.Borrow })
                GTGlobals.AppStatus.GetAppStati().Remove(mode);
            Messenger.Default.Register<GTFlexLicErrorMessage>(this, m => _flexErrors.Add(m.Reason));
        }

        public void Dispose()
        {
            Messenger.Default.Unregister(this);
            GTGlobals.SetTestEnv(null, null);
            GTDataBase.GetInstance().ChangeDatabase(DataBaseTests.MakeSutDb(Path.Combine(_dir, "empty")));
        }

        /// <summary>
        /// The server refuses gardenor_creo: the check-out fails with the server's reason, the
        /// licence test then puts GARDENOR into education mode, which Creo projects may use, and
        /// no fail-safe token is taken, as a refusal is no unreachable server.
        /// </summary>
        [Fact]
        public void CreoCheckout_Refused_FallsBackToEducationWithoutFailSafe()
        {
            var licenseManager = GTGlobals.LicenseManager;

            Assert.Equal("27000@localhost", licenseManager.LicServer);
            Assert.False(licenseManager.CheckOutLicense(new GTCreoLicenseContext()));
            Assert.Equal(new[] { "Maximum number of users reached" }, _flexErrors);
            Assert.False(GTGlobals.AppStatus.Contains(GTAppStates.Education));

            Assert.True(licenseManager.CheckLicense(new GTCreoLicenseContext()));
            Assert.True(GTGlobals.AppStatus.Contains(GTAppStates.Education));
            Assert.False(GTGlobals.AppStatus.Contains(GTAppStates.FailSafe));
            Assert.False(GTGlobals.AppStatus.Contains(GTAppStates.FullVersion));
        }

        /// <summary>
        /// Borrowing gardenor_creo for a week is refused: GARDENOR does not go into Borrow, and the
        /// refusal is reported.
        /// </summary>
        [Fact]
        public void Borrow_Refused_LeavesNoBorrowState()
        {
            var licenseManager = GTGlobals.LicenseManager;

            Messenger.Default.Send(new GTBorrowLicenseMessage(7, new GTCreoLicenseContext()));

            Assert.False(GTGlobals.AppStatus.Contains(GTAppStates.Borrow));
            Assert.Equal(new[] { "Maximum number of users reached" }, _flexErrors);
            Assert.Equal("27000@localhost", licenseManager.LicServer);
        }

        /// <summary>
        /// The Creo licence analysis of a Starter that shows licences: the licence manager that
        /// GTProjectBuilder looks for is GTPtcLicServerManager; the server that a project's PSF names
        /// is listed, and plpf_status, found where the Creo installation keeps it, reports it
        /// answering with no free licence for each licence the project asks for.
        /// </summary>
        [Fact]
        public void CreoLicenceAnalysis_ServerAnswersWithNoFreeLicence()
        {
            DispatcherHelper.Initialize();
            if (!SimpleIoc.Default.IsRegistered<GTPtcLicServerViewModel>())
                new GTViewModelLocator();
            GTGlobals.SetTestEnv(new List<GTSyncServerDto>(), new GTTblSystemEnvDto { ShowLics = GTYesNo.Yes, GetUsedBy = GTYesNo.No, TimeoutFlexserver = "10" });
            var managers = GTClassUtil.GetInstancesForType<IGTDAppLicManager>(typeof(IGTDAppLicManager));
            Assert.Contains(managers, x => x is GTPtcLicServerManager);

            // A Creo 4.0 installation, set up by path as the Creo definition builder makes it.
            var creo = (GTGenericCreoAppDefinition)Activator.CreateInstance(GTEnumHelperUtil.GetDefinitionAttribute(Api.Enums.SUT.GTProePathId.Creo4), Api.Enums.SUT.GTCreoAppId.Parametric);
            creo.InitByPath(Path.Combine(_dir, "PTC", "Creo 4.0"));
            Directory.CreateDirectory(creo.InstallDir);
            var plpfStatus = creo.Strategy.GetPfPlStatus();
            Directory.CreateDirectory(Path.GetDirectoryName(plpfStatus));
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "plpf_status.exe"), plpfStatus);
            Directory.CreateDirectory(Path.GetDirectoryName(creo.LicResFile()));
            File.WriteAllLines(creo.LicResFile(), new[] { "FEATURE PROE_Foundation", "  NAME =      Creo Parametric", "FEATURE 247", "  NAME =      Advanced Assembly" });

            // As the project's PSF has it: ENV=PTC_D_LICENSE_FILE=7788@localhost and
            // ENV=CREOPMA_FEATURE_NAME=PROE_Foundation (247).
            var server = new GTPtcLicServer("7788@localhost");
            Assert.Same(server, SimpleIoc.Default.GetInstance<GTPtcLicServerViewModel>().Single(x => x.Name == "7788@localhost"));
            server.RequestLicense(new List<string> { "PROE_Foundation" }, new List<string> { "PROE_Foundation", "247" }, plpfStatus, creo.LicResFile(), 10000);

            Assert.True(server.Up);
            Assert.False(GTGlobals.AppStatus.Contains(GTAppStates.LicTimeout));
            Assert.Equal(new[] { "247", "PROE_Foundation" }, server.Requester.Keys.OrderBy(x => x));
            Assert.All(server.Requester.Values, x => Assert.False(x.NotFound));
            Assert.All(server.Requester.Values, x => Assert.Equal(0, x.Free));
            Assert.True(server.Requester["PROE_Foundation"].IsBase);
            Assert.Equal("Creo Parametric", server.Requester["PROE_Foundation"].TranslatedFeatureName);
            managers.OfType<IDisposable>().ToList().ForEach(x => x.Dispose());
        }
    }
}
