/*
 * Bindable model of one license source, either a port@host server or a license file path.
 * Construction checks reachability, picks a user-tracking or plain analyzer factory from the
 * system setting, creates the GTPtcLicenseContext that holds the results and registers the server
 * with the view model on the UI thread. RequestLicense then passes a status query to that context,
 * whose completion callback sets Up.
 */
using System;
using System.IO;
using System.Net.NetworkInformation;
using System.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp.Creo.License.impl;
using GARDENOR.Shared.DApp.Creo.UI;
using Shared;
using Shared.ViewModel;
namespace GARDENOR.Shared.DApp.Creo.License
{
    public class GTPtcLicServer : GTBindableBaseNoValidation
    {
        private bool _down;
        private string _name;
        private bool _notRequested;
        private bool _offline;
        private string _ping;
        private bool _reachable;
        private GTPtcLicenseContext _requester;
        private bool _up;
        private string _responseTime;

        public bool Down
        {
            get => _down;
            set => SetProperty(ref _down, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public bool NotRequested
        {
            get => _notRequested;
            set => SetProperty(ref _notRequested, value);
        }

        public bool Offline
        {
            get => _offline;
            set => SetProperty(ref _offline, value);
        }

        public string Ping
        {
            get => _ping;
            set => SetProperty(ref _ping, value);
        }

        public bool Reachable
        {
            get => _reachable;
            set => SetProperty(ref _reachable, value);
        }

        public GTPtcLicenseContext Requester
        {
            get => _requester;
            set => SetProperty(ref _requester, value);
        }

        /// <summary>
        /// Setting Up also sets Down to the opposite value.
        /// </summary>
        public bool Up
        {
            get => _up;
            set
            {
                SetProperty(ref _up, value);
                Down = !value;
            }
        }

        public string ResponseTime
        {
            get => _responseTime;
            set
            {
                SetProperty(ref _responseTime, value);
            }
        }

        public GTPtcLicServer(string name)
        {
            Name = name;
            // A name with exactly one '@', such as "27000@host", is pinged as a server; anything
            // else is treated as a license file path.
            if (name.Split('@').Length == 2)
            {
                var ms = PingHost();
                // -1 means no successful reply within the wait, shown as "(not reachable)".
                Ping = ms == -1 ? "(not reachable)" : $"({ms} ms)";
                Reachable = ms >= 0;
            }
            else
            {
                Ping = !File.Exists(name) ? "(License file not found)" : "";
                Reachable = File.Exists(name);
            }
            // Start state before any request. Down is reset after Up because the Up setter has
            // just made it true, so both start false.
            Offline = true;
            Up = false;
            Down = false;
            NotRequested = true;
            // Users are tracked with GTLicUserAnalyzerFactory only when the system setting is Yes.
            IGTLicAnalyzerFactory factory = GTGlobals.SystemEnv.GetUsedBy != global::Shared.Enums.SUT.GTYesNo.Yes ?
                new GTLicAnalyzerFactoryWithoutUser() : (IGTLicAnalyzerFactory)new GTLicUserAnalyzerFactory();

            Requester = new GTPtcLicenseContext(factory);
            // The view model is updated on the UI thread, queued there if the constructor runs on
            // another thread.
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                {
                    var instance = SimpleIoc.Default.GetInstance<GTPtcLicServerViewModel>();
                    instance.AddServer(this);
                }
            );
        }

        /// <summary>
        /// Runs synchronously through Requester.DoRequests and passes this server so its Up flag
        /// can be set.
        /// </summary>
        public void RequestLicense(System.Collections.Generic.IEnumerable<string> baseLics, System.Collections.Generic.IEnumerable<string> features, string pfPlStatusExe, string licRes, int timeout)
        {
            Requester.DoRequests(baseLics, features, pfPlStatusExe, this, licRes, timeout);
        }

        /// <summary>
        /// combine to threads. Ping can waitforever and there is no async function.
        /// </summary>
        private long PingHost()
        {
            // Stays -1 unless the ping thread records a successful round trip before the join
            // below returns.
            long ret = -1;
            Thread thread = new Thread(() =>
            {
                var pingSender = new Ping();
                try
                {
                    var reply = pingSender.Send(Name.Split('@')[1], 2000);
                    if (reply?.Status == IPStatus.Success)
                        ret = reply.RoundtripTime;
                }
                catch
                {
                }
            });
            thread.Start();
            // Waits at most 2000 ms, the same as the ping timeout; Reachable is set here, but the
            // constructor then overwrites it from the returned value.
            Reachable = thread.Join(2000);
            return ret;
        }
    }
}
