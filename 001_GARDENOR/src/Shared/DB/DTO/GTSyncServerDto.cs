/*
 * Bindable view model of a sync server that adds selection and a measured ping to the stored
 * fields. TxtPath and TxtPathDisplay share one backing field. TxtPath returns it with environment
 * variables expanded, or null when it is empty, and TxtPathDisplay returns it raw. PingHost sets
 * Ping to the round-trip time to the host in TxtPath, or to long.MaxValue when the ping fails.
 */
using System;
using System.Net.NetworkInformation;
using NLog;
using Shared.Enums.SUT;
using Shared.Extensions;
using Shared.ViewModel;

#nullable disable
namespace Shared.DB.DTO
{
    public class GTSyncServerDto : GTBindableBaseNoValidation
    {
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();
        private string _displayName;
        private bool _isSelected;
        private string _txtPath;

        public GTYesNo Active { get; set; }

        public GTYesNo CheckSumValidate { get; set; }

        public GTSyncType SyncType { get; set; }

        public string TxtComment { get; set; }

        public string TxtPath
        {
            get => _txtPath.IsEmpty() ? null : Environment.ExpandEnvironmentVariables(_txtPath);
            set => _txtPath = value;
        }

        public string TxtPathDisplay
        {
            get => _txtPath;
            set => _txtPath = value;
        }

        public long IntId { get; set; }

        public bool IsMain { get; set; }

        public string RestBase { get; set; }

        public long Ping { get; set; }

        public string TxtServername { get; set; }

        public bool IsSelected
        {
            get => _isSelected;
            // Only IsSelected raises change notification; the other properties are plain auto or
            // backed properties.
            set => SetProperty(ref _isSelected, value);
        }

        public string DisplayName
        {
            get => _displayName.IsEmpty() ? TxtServername : _displayName;
            set => _displayName = value;
        }

        public GTSyncServerDto()
        {
        }

        /// <summary>
        /// Copies the stored fields only; TxtServername, DisplayName, IsSelected and Ping start at
        /// their defaults. TxtPath is read expanded, so the copy keeps the expanded path as its raw
        /// value.
        /// </summary>
        public GTSyncServerDto(GTSyncServerDto template)
        {
            Active = template.Active;
            CheckSumValidate = template.CheckSumValidate;
            SyncType = template.SyncType;
            TxtComment = template.TxtComment;
            TxtPath = template.TxtPath;
            IntId = template.IntId;
            IsMain = template.IsMain;
            RestBase = template.RestBase;
        }

        public void PingHost()
        {
            Ping ping = new Ping();
            try
            {
                // new Uri throws on a null or relative path; the catch logs that case. The timeout
                // is 2000 ms.
                PingReply reply = ping.Send(new Uri(TxtPath).Host, 2000);
                if (reply?.Status == IPStatus.Success)
                {
                    Ping = reply.RoundtripTime;
                    Logger.Debug("Ping to {0}, took {1}", TxtPath, Ping);
                    return;
                }
            }
            catch
            {
                Logger.Debug("Ping to {0} failed.", TxtPath);
            }

            // Reached for a non-success reply and after any exception, so a failed ping compares
            // greater than any measured time.
            Ping = long.MaxValue;
        }
    }
}
