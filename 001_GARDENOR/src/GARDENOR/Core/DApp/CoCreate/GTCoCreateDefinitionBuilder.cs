/*
 * Gathers the known application definitions. It creates one instance of each class found for the
 * modeling base and then one for each class found for the drafting base. It appends what each
 * instance's FindAll returns, so modeling results always come before drafting ones.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Shared.DApp.Generic;
using Shared.DApp.Generic.Interfaces;
using Shared.Util;

namespace GARDENOR.Core.DApp.CoCreate
{
    internal class GTCoCreateDefinitionBuilder : IGTDefinitionBuilder
    {
        public List<IGTAppDefinition> Create()
        {
            var res = new List<IGTAppDefinition>();
            var oldProcesses = GTClassUtil.GetClassesOfType(typeof(GTAbstractModelingAppDefinition));
            // Each found type needs a public parameterless constructor and must cast to
            // IGTCoCreateDefinition, or this line throws out of Create.
            foreach (IGTCoCreateDefinition cdef in oldProcesses.Select(def => (IGTCoCreateDefinition) Activator.CreateInstance(def)))
            {
                res.AddRange(cdef.FindAll());
            }

            oldProcesses = GTClassUtil.GetClassesOfType(typeof(GTAbstractDraftingAppDefinition));
            foreach (IGTCoCreateDefinition cdef in oldProcesses.Select(def => (IGTCoCreateDefinition) Activator.CreateInstance(def)))
            {
                res.AddRange(cdef.FindAll());
            }

            return res;
        }
    }
}
