/*
 * Defines the base for named file syncers, which subclasses implement as four steps: check
 * requirements for a source and destination, prepare, work, and stop. Each of the first three
 * steps receives a CountdownEvent from the caller. The protected flags and the syncer reference
 * are left for subclasses to set.
 */
using System.Threading;
using GalaSoft.MvvmLight.Messaging;
using GARDENOR.Shared.DB;
using NLog;
using Shared;
using Shared.AppStatus;
using Shared.Extensions;
using Shared.Sync;
using Shared.Sync.Result;
using Shared.Util;

namespace GARDENOR.Sync;

public abstract class GTAbstractFileSyncer
{
    protected bool AlwaysUseCheckSum;
    protected bool Disabled;
    protected GTFileSyncer Syncher;

    protected GTAbstractFileSyncer(string name)
    {
        Name = name;
    }

    public string Name { get; }

    public abstract void DoCheckRequirements(string source, string destination, GTFileSyncer syncher,
        CountdownEvent doneEvent);

    public abstract void DoPrepareWork(CountdownEvent doneEvent);

    public abstract void DoWork(CountdownEvent doneEvent);

    public abstract void Stop();
}
