/*
 * Keeps the observable list of projects for the UI, where each entry is identified by its key plus
 * its group name. StoreProject adds or replaces one entry and registers its group and default
 * grouping with the two view models. AddAllProjects stores a batch through StoreProject, then
 * drops entries missing from that batch. Changes are queued on the UI dispatcher, and lookups by
 * key and runtime type turn failures into null or a no-op.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using GalaSoft.MvvmLight.Ioc;
using GalaSoft.MvvmLight.Threading;
using GARDENOR.Shared.DApp;
using GARDENOR.Shared.DApp.Generic;
using GARDENOR.ViewModel;
using NLog;
using Shared.DApp.Generic;

namespace GARDENOR.Core
{
    public class GTProjectRegistry : ObservableCollection<IGTGenericProject>
    {
        /// <summary>
        /// Both view models are resolved from SimpleIoc once, during type initialization, so they
        /// must be registered before the registry type is first used.
        /// </summary>
        private static readonly GTGroupViewModel GroupModelView = SimpleIoc.Default.GetInstance<GTGroupViewModel>();
        private static readonly GTGroupingViewModel GroupingModelView = SimpleIoc.Default.GetInstance<GTGroupingViewModel>();
        private static readonly Logger Logger = LogManager.GetCurrentClassLogger();

        public void StoreProject(IGTGenericProject prj)
        {
            if (prj == null)
            {
                Logger.Info("prj was null, not stored!");
                return;
            }
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                  {
                                                      // A match needs the same key and the exact,
                                                      // case-sensitive group name, so the same key in
                                                      // another group is added as a separate entry.
                                                      IGTGenericProject targetPrj = this.FirstOrDefault(x => x.GetKey() == prj.GetKey() && prj.GetGroup().Name == x.GetGroup().Name);
                                                      if (targetPrj == null)
                                                      {
                                                          // Add
                                                          Add(prj);
                                                      }
                                                      else
                                                      {
                                                          // Update
                                                          CheckReentrancy();
                                                          // Replacing through the indexer keeps the entry's
                                                          // position and raises a single Replace notification
                                                          // instead of a remove and an add.
                                                          this[IndexOf(targetPrj)] = prj;
                                                      }
                                                      if (!GroupModelView.Contains(prj.GetGroup())) GroupModelView.Add(prj.GetGroup());
                                                      // Grouping registration and visibility run on both
                                                      // add and update, so every stored project refreshes
                                                      // them.
                                                      GroupingModelView.AddProjectToStandardGroup(prj.Id, prj.GetDefaultGrouping(), (GTProjectType) prj.ProjectType);
                                                      GroupingModelView.SetVisibilityForGroups(prj.Id, (GTProjectType) prj.ProjectType, prj.GetDefaultGrouping());
                                                  });
        }

        internal void AddAllProjects(List<IGTGenericProject> projects)
        {
            DispatcherHelper.CheckBeginInvokeOnUI(() =>
                                                  {
                                                      // This already runs on the UI thread, so each
                                                      // StoreProject body executes at once and the
                                                      // stale-entry pass below sees every stored item.
                                                      foreach (IGTGenericProject project in projects)
                                                      {
                                                          StoreProject(project);
                                                      }

                                                      // The snapshot lets Remove run without changing the
                                                      // list being enumerated. Entries whose key and group
                                                      // (ignoring case) are absent from projects are
                                                      // removed; for example, stored A, B, C with a batch
                                                      // of A and C removes B.
                                                      List<IGTGenericProject> oldProjects = new List<IGTGenericProject>(this);
                                                      List<IGTGenericProject> newPrjs = oldProjects.Where(oldPrj => projects.FirstOrDefault(x => x.GetKey() == oldPrj.GetKey() && x.GetGroup().Name.Equals(oldPrj.GetGroup().Name, StringComparison.OrdinalIgnoreCase)) == null).ToList();
                                                      foreach (IGTGenericProject p in newPrjs)
                                                      {
                                                          Remove(p);
                                                      }
                                                  });
        }

        internal IGTGenericProject GetById(long id, GTProjectType prjType)
        {
            try
            {
                Type typ = GTProjectEnumHelper.GetProjectType(prjType);
                // IsAssignableFrom holds when typ is the stored object's type or derives from it.
                // Any exception from the type lookup returns null.
                return this.FirstOrDefault(x => x.GetKey() == id && x.GetType().IsAssignableFrom(typ));
            }
            catch
            {
                return null;
            }
        }

        internal void RemoveId(IGTGenericProject prj)
        {
            try
            {
                Type typ = prj.GetType();
                // The stored key is compared with prj.Id. First throws when nothing matches, and
                // the catch turns that into a no-op.
                IGTGenericProject regPrj = this.First(x => x.GetKey() == prj.Id && x.GetType().IsAssignableFrom(typ));
                Remove(regPrj);
            }
            catch
            {
                // ignored
            }
        }
    }
}
