/*
 * Base for a per-server license result table that maps feature names to GTLicServerResponse and
 * carries the analyzer factory and the request time; subclasses implement DoRequests to fill it.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using NLog;

namespace GARDENOR.Shared.DApp.Creo.License.impl
{
    [Serializable]
    public abstract class GTAbstractPtcLicenseContext : Dictionary<string, GTLicServerResponse>
    {
        [NonSerialized] protected static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        protected GTAbstractPtcLicenseContext(IGTLicAnalyzerFactory factory)
        {
            Factory = factory;
        }

        // The special constructor is used to deserialize values. 
        protected GTAbstractPtcLicenseContext(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        /// <summary>
        /// The deserialization constructor rebuilds only the dictionary entries, so this is null on
        /// a deserialized instance.
        /// </summary>
        public IGTLicAnalyzerFactory Factory { get; }

        public DateTime RequestTime { get; set; }

        public abstract void DoRequests(IEnumerable<string> baseLics, IEnumerable<string> features,
            string pfPlStatusExe, GTPtcLicServer server, string licResFile, int timeout);
    }
}
