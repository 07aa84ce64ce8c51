/*
 * Collects the licence counts of a Creo project from its licence servers and turns them into the
 * lists and free-count text the UI binds to. Analyze walks the configured servers and queues
 * ClearLics on the UI dispatcher, then one CalcLics per answering server, so the reset always
 * lands before the first count. CalcLics merges each server's responses by feature into _dict and
 * copies them to _responseList. FillCollections then sorts them into the bound collections, and
 * CalcFreeLics derives FreeLics and TooltipLic. A one-minute DispatcherTimer ages the LastAnalyze
 * text, and the project is held only weakly.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Diagnostics;
using System.Linq;
using System.Text;
using System.Threading;
using System.Windows.Threading;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Messaging;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Core.DApp.Creo;
using GARDENOR.Shared.DApp.Creo.License;
using GARDENOR.Shared.DApp.Creo.License.impl;
using GARDENOR.Shared.DApp.Creo.UI;
using GARDENOR.Shared.Messages;
using Shared.AppStatus;
using Shared.Const;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.i18n;
using Shared.ViewModel;
namespace GARDENOR.ViewModel
{
    public class GTLicenseContextViewModel : GTBindableBaseNoValidation, IDisposable
    {
        /// <summary>
        /// Weak, so this view model does not keep the project alive; LicMightChanged stops the
        /// timer once the project is gone.
        /// </summary>
        private readonly WeakReference<GTCreoProject> _prj;
        /// <summary>
        /// Merged responses appended by CalcLics, and also the object CalcLics locks on; it can
        /// hold one response several times, since every call appends all of _dict again.
        /// </summary>
        private readonly List<GTLicServerResponse> _responseList = new List<GTLicServerResponse>();
        private readonly DispatcherTimer _timer;

        /// <summary>
        /// Feature name to the response merged over all servers; it is created only by ClearLics,
        /// so CalcLics and HasAnyUsers need ClearLics to have run first.
        /// </summary>
        private Dictionary<string, GTLicServerResponse> _dict;
        /// <summary>
        /// Feature name to its triad server list, so a feature served by a triad is taken from the
        /// first server of that triad only.
        /// </summary>
        private Dictionary<string, string> _dictTriad;
        /// <summary>
        /// _dupGroup, _isCalcExtensions and _iShownExtensions hold the flags of the last CalcLics
        /// call for FillCollections, CalcFreeLics and DecideUiText.
        /// </summary>
        private bool _dupGroup;
        private string _freeLics;
        private bool _isCalcExtensions;
        private bool _iShownExtensions;

        private string _lastAnalyze;
        /// <summary>
        /// Minutes since the last ClearLics, or -1 while no analysis has run; Timer_Tick and
        /// SetServerStatus read it.
        /// </summary>
        private int _requestAge;

        public ObservableCollection<GTLicServerResponse> BaseLic { get; set; }

        public ObservableCollection<GTLicServerResponse> Extensions { get; set; }

        /// <summary>
        /// Numeric companion of FreeLics, set by DecideUiText; it is 9999 in the timeout and
        /// uncounted cases and raises no change notification.
        /// </summary>
        public int FreeLicCount { get; private set; }

        public string FreeLics
        {
            get => _freeLics;
            set => SetProperty(ref _freeLics, value);
        }

        public string LastAnalyze
        {
            get => _lastAnalyze;
            set => SetProperty(ref _lastAnalyze, value);
        }

        public ObservableCollection<GTLicServerResponse> NotFoundCollection { get; set; }

        public ObservableCollection<GTLicServerResponse> Options { get; set; }

        public string TooltipLic { get; set; }

        public List<GTPtcLicUser> User { get; set; }

        public GTLicenseContextViewModel(GTCreoProject prj)
        {
            _prj = new WeakReference<GTCreoProject>(prj);

            BaseLic = new ObservableCollection<GTLicServerResponse>();
            Extensions = new ObservableCollection<GTLicServerResponse>();
            Options = new ObservableCollection<GTLicServerResponse>();
            NotFoundCollection = new ObservableCollection<GTLicServerResponse>();

            LastAnalyze = GTLangUtil.GetTranslation("PTC_Lic_Analyze_Age_Never");
            // -1 marks "never analysed" for Timer_Tick and SetServerStatus.
            _requestAge = -1;

            // The DispatcherTimer ticks on the dispatcher of the creating thread and starts at
            // once; only ReleaseUnmanagedResources stops it.
            _timer = new DispatcherTimer { Interval = TimeSpan.FromMinutes(1) };
            _timer.Tick += Timer_Tick;
            _timer.Start();
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the timer is released, and only on an explicit Dispose.
            if (!disposing) return;

            // free managed resources
            ReleaseUnmanagedResources();
        }

        /// <summary>
        /// The analyse button's work, run inside its progress dialog: every licence server of the
        /// project in turn is asked for the project's licences and counted. Changes to this view
        /// model go through DispatcherHelper; after each count, counted runs there with the server
        /// and its stopwatch.
        /// </summary>
        public void Analyze(GTCreoProject prj, GTCreoInfoViewModel model, Action<GTPtcLicServer, Stopwatch> counted)
        {
            // Queued on the UI dispatcher before any of the per-server CalcLics calls below, so
            // the old results are gone before the first new count is merged.
            DispatcherHelper.CheckBeginInvokeOnUI(ClearLics);

            prj.App.EvaluateLicenseSettings();
            model.Features = prj.App.Features;

            GTPtcLicServerViewModel svm = SimpleIoc.Default.GetInstance<GTPtcLicServerViewModel>();
            // Server names come from a semicolon list with empty entries dropped; with no names
            // the loop is skipped and the dialog just opens and closes.
            string[] servers = prj.App.LicServers.Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries);
            Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.CreoLicAnalyze,
                GTLangUtil.GetTranslation("PTC_Lic_Analyze_Detail_Number", servers.Length), 0d));
            int currentServer = 1;
            // Progress share per server: with 4 servers step is 0.25, and the dialog shows 0.25,
            // 0.5, 0.75 and 1.0 as each server starts.
            double step = 1d/servers.Length;

            foreach (var srv in servers)
            {
                // The stopwatch is not stopped here, so counted sees the time up to its UI
                // callback, request included.
                Stopwatch srvWatch = Stopwatch.StartNew();
                try
                {
                    // A name not found among the known servers, or a failing request, throws and
                    // is swallowed below, so that server is skipped and counted is not called for
                    // it.
                    GTPtcLicServer svr = svm.First(x => string.Equals(x.Name, srv, StringComparison.OrdinalIgnoreCase));
                    Messenger.Default.Send(new GTShowProgressDialogMessage(GTShowMessageConst.CreoLicAnalyze,
                        GTLangUtil.GetTranslation("PTC_Lic_Analyze_Detail_Progress", currentServer, servers.Length,
                            svr.Name), currentServer*step));
                    svr.RequestLicense(prj.App.BaseLics, prj.App.Features, prj.App.AppDefinition.Strategy.GetPfPlStatus(), prj.App.GetLicResFile(), GTGlobals.SystemEnv.TimeoutFlexserverInMilliseconds);
                    currentServer++;

                    // Counting runs on the UI thread because CalcLics changes the bound
                    // collections; the extension flags are read from the system settings at that
                    // moment.
                    DispatcherHelper.CheckBeginInvokeOnUI(() =>
                    {
                        bool getLicPlusFeature = prj.SysEnv.GetLicExtensions == GTYesNo.Yes;
                        bool calcLicPlusFeatures = prj.SysEnv.CalLicExtensions == GTYesNo.Yes;
                        CalcLics(svr, model.Features,
                            getLicPlusFeature,
                            calcLicPlusFeatures, GTGlobals.SystemEnv.SutDupGroup == GTYesNo.Yes, model.IsBorrowed);
                        counted(svr, srvWatch);
                    });
                }
                catch
                {
                    // ignored
                }
            }

            // Queued after all counts, so the project is told of the new licence state only once
            // they are merged.
            DispatcherHelper.CheckBeginInvokeOnUI(LicMightChanged);
            Messenger.Default.Send(new GTCloseProgressDialogMessage(GTShowMessageConst.CreoLicAnalyze, null));
        }

        /// <summary>
        /// Merges one server's answers into the running totals and refreshes the bound collections
        /// and texts. The display flags are stored even for a borrowed licence, which then returns
        /// before any counting. A server counts as up when any of its responses was found.
        /// </summary>
        public void CalcLics(GTPtcLicServer server, List<string> features, bool iShownExtensions, bool isCalcExtensions, bool dupGroup, bool isBorrowed)
        {
            lock (_responseList)
            {
                _dupGroup = dupGroup;
                _isCalcExtensions = isCalcExtensions;
                _iShownExtensions = iShownExtensions;
                if (isBorrowed) return;
                server.NotRequested = false;
                server.Up = server.Requester.Any(x => !x.Value.NotFound);
                if (server.Up)
                {
                    // Takes responses for the requested features or known options, skipping a
                    // triad feature whose key is already in _dictTriad; the check runs per item,
                    // so an add in the loop affects later items too.
                    if (server.Requester != null)
                        foreach (var k in from licServerResponse in server.Requester
                                          where features.Contains(licServerResponse.Key) ||
                                                IsKnownFeature(licServerResponse.Value)
                                          where licServerResponse.Value.TriadServers.IsEmpty() ||
                                                !_dictTriad.ContainsKey(licServerResponse.Key)
                                          select licServerResponse.Value)
                        {
                            if (!k.TriadServers.IsEmpty()) _dictTriad.Add(k.FeatureName, k.TriadServers);
                            // The first server for a feature gives a new copied response; later
                            // servers add their counts and users to it through AddToCount and
                            // AddUsers.
                            if (!_dict.ContainsKey(k.FeatureName))
                            {
                                _dict.Add(k.FeatureName, new GTLicServerResponse(k));
                            }
                            else
                            {
                                _dict[k.FeatureName].AddToCount(k);
                                _dict[k.FeatureName].AddUsers(k.User);
                            }
                        }

                    // All merged entries are appended again on each call; FillCollections adds
                    // only items not yet in a collection, so the view shows each once.
                    foreach (var p in _dict)
                    {
                        _responseList.Add(p.Value);
                    }
                }

                FillCollections();
                CalcFreeLics();
            }
        }


        /// <summary>
        /// Resets all results for a new analysis and sets the age to 0, which Timer_Tick then
        /// counts up.
        /// </summary>
        public void ClearLics()
        {
            User = new List<GTPtcLicUser>();
            _responseList.Clear();


            BaseLic.Clear();
            Extensions.Clear();
            Options.Clear();
            NotFoundCollection.Clear();
            FreeLics = "";
            _dict = new Dictionary<string, GTLicServerResponse>();
            _dictTriad = new Dictionary<string, string>();

            _requestAge = 0;
            LastAnalyze = GTLangUtil.GetTranslation("PTC_Lic_Analyze_Age_Now");

        }

        public bool HasAnyUsers()
        {
            return _dict.Any(x => x.Value.User.Count > 0);
        }

        public void LicMightChanged()
        {
            if (_prj == null) return;
            // If the project has been collected, the timer is stopped; otherwise the call is
            // forwarded to the project.
            _prj.TryGetTarget(out var success);
            if (success == null)
            {
                ReleaseUnmanagedResources();
            }
            else
                success.LicMightChanged();
        }

        public void SetServerStatus()
        {
            var vm = SimpleIoc.Default.GetInstance<GTPtcLicServerViewModel>();
            foreach (var v in vm)
            {
                // Before the first analysis every known server is marked as not requested;
                // afterwards all are marked as requested.
                v.NotRequested = _requestAge == -1;
            }
        }

        /// <summary>
        /// Base licences are summed: base entries with 3 free, 2 used and 1 free, 4 used give free
        /// 4 and max 10.
        /// </summary>
        private void CalcFreeLics()
        {
            var free = 0;
            var used = 0;
            var max = 0;
            var res = new StringBuilder();

            var freeExt = int.MinValue;
            var maxExt = 0;
            var resExt = new StringBuilder();

            foreach (var lic in BaseLic)
            {
                if (free == lic.Free) res.Append(lic.TranslatedFeatureName).Append("\n");
                free += lic.Free;
                used += lic.Used;

                res = new StringBuilder(lic.TranslatedFeatureName).Append("\n" );
            }

            max = free + used;

            if (_isCalcExtensions)
            {
                // Where is evaluated lazily against the current freeExt, so only extensions with
                // more free seats than the best so far reach the body; freeExt ends as the largest
                // Free value.
                foreach (var lic in Extensions.Where(lic => freeExt < lic.Free))
                {
                    if (freeExt == lic.Free)
                    {
                        resExt.Append(lic.TranslatedFeatureName).Append("\n");

                    }
                    else
                    {
                        freeExt = lic.Free;
                        maxExt = lic.Free + lic.Used;

                        resExt = new StringBuilder(lic.TranslatedFeatureName).Append("\n");
                    }
                }
            }

            // Extension numbers replace the base ones only when counting is on, extensions exist
            // and the best extension has fewer free seats; extensions with 2 and 5 free against
            // base free 4 give 5, not below 4, so 4 of 10 is kept.
            var fr = _isCalcExtensions && Extensions.Count > 0 && freeExt < free ? freeExt : free;
            var mx = _isCalcExtensions && Extensions.Count > 0 && freeExt < free ? maxExt : max;
            TooltipLic = _isCalcExtensions && Extensions.Count > 0 && freeExt < free
                ? resExt.ToString().TrimEnd()
                : res.ToString().TrimEnd();
            // An empty name list falls back to the fixed text "Uncounted".
            if (TooltipLic.IsEmpty()) TooltipLic = "Uncounted";
            DecideUiText(fr, mx);
        }

        /// <summary>
        /// Branch order matters: positive free wins, then the licence-timeout status, then
        /// int.MinValue, then other negatives, then zero.
        /// </summary>
        private void DecideUiText(int free, int max)
        {
            if (free > 0)
            {
                FreeLics = GTLangUtil.GetTranslation("PTC_Lic_Free", free, max);
                FreeLicCount = free;
            }
            else if (GTGlobals.AppStatus.Contains(GTAppStates.LicTimeout))
            {
                FreeLics = GTLangUtil.GetTranslation("PTC_Lic_Timeout");
                FreeLicCount = 9999;
            }
            else if (free == int.MinValue)
            {
                FreeLics = GTLangUtil.GetTranslation("PTC_Lic_Free", 0, 0);
                FreeLicCount = 0;
            }
            else if (free < 0)
            {
                FreeLics = GTLangUtil.GetTranslation("PTC_Lic_Uncounted");
                FreeLicCount = 9999;
            }
            else
            {
                // With zero free, the duplicate-group text showing max is used only when the
                // XtopFound status is set, dup groups are enabled and max is above zero.
                if (GTGlobals.AppStatus.Contains(GTAppStates.XtopFound) && _dupGroup && max > 0)
                    FreeLics = GTLangUtil.GetTranslation("PTC_Lic_Dup_Group", max);
                else
                    FreeLics = GTLangUtil.GetTranslation("PTC_Lic_Free", free, max);
                FreeLicCount = free;
            }
        }

        /// <summary>
        /// Adds base, extension, option and not-found responses to their collections, skipping ones
        /// already present; with extensions hidden, Extensions and Options are emptied instead. One
        /// response can land in more than one collection.
        /// </summary>
        private void FillCollections()
        {
            var sts = _responseList.Where(x => x.IsBase);
            foreach (var v in sts.Where(x => !BaseLic.Contains(x)))
            {
                BaseLic.Add(v);
            }

            if (_iShownExtensions)
            {
                var extensions = _responseList.Where(x => x.IsExtension);
                foreach (var v in extensions.Where(x => !Extensions.Contains(x)))
                {
                    Extensions.Add(v);
                }
            }
            else
            {
                Extensions.Clear();
            }

            if (_iShownExtensions)
            {
                var options = _responseList.Where(x => x.IsOption);
                foreach (var v in options.Where(x => !Options.Contains(x)))
                {
                    Options.Add(v);
                }
            }
            else
            {
                Options.Clear();
            }

            var nfs = _responseList.Where(x => x.NotFound);
            foreach (var v in nfs.Where(x => !NotFoundCollection.Contains(x)))
            {
                NotFoundCollection.Add(v);
            }
        }

        /// <summary>
        /// Not-found options are rejected; any other response qualifies only when its feature name
        /// is in GTAbstractLicAnalyzer.OptionsList.
        /// </summary>
        private static bool IsKnownFeature(GTLicServerResponse licServerResponse)
        {
            if (licServerResponse.NotFound && licServerResponse.IsOption) return false;
            return GTAbstractLicAnalyzer.OptionsList.Contains(licServerResponse.FeatureName);
        }


        /// <summary>
        /// Unsubscribes and stops the timer; called from Dispose and when the weakly held project
        /// has been collected.
        /// </summary>
        private void ReleaseUnmanagedResources()
        {
            _timer.Tick -= Timer_Tick;
            _timer.Stop();
        }

        /// <summary>
        /// Each one-minute tick adds one to the age after an analysis, so LastAnalyze counts
        /// minutes; before any analysis it keeps the "never" text.
        /// </summary>
        private void Timer_Tick(object sender, EventArgs e)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
            {
                if (_requestAge == -1)
                {
                    LastAnalyze = GTLangUtil.GetTranslation("PTC_Lic_Analyze_Age_Never");
                }
                else
                {
                    Interlocked.Increment(ref _requestAge);
                    LastAnalyze = GTLangUtil.GetTranslation("PTC_Lic_Analyze_Age_Time", _requestAge);
                }
            });
        }
    }
}
