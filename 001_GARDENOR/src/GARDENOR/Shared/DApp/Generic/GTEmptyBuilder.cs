/*
 * Project builder for GTCreoProjectDto that builds nothing: both bulk methods return a new empty
 * list whatever force is, and both single-project methods return null for any input.
 */
using System.Collections.Generic;
using System.Windows.Controls;
using NLog;

using GARDENOR.Shared.DB.DTO;
using Shared.DApp.Generic;
using Shared.DB.DTO;

namespace GARDENOR.Shared.DApp.Generic
{
    public partial class GTEmptyBuilder : IGTProjectBuilder<GTCreoProjectDto>
    {
        public IEnumerable<IGTGenericProject> Create(bool force)
        {
            return new List<IGTGenericProject>(0);
        }

        public IGTGenericProject CreateOne(GTCreoProjectDto prj)
        {
            return null;
        }

        public List<IGTGenericProject> DoCreate(bool force) => new List<IGTGenericProject>(0);

        public IGTGenericProject DoCreateOne(GTCreoProjectDto prj) => null;
    }
}
