/*
 * Holds a single read-only name, set once through the constructor and never changed afterwards.
 */
using System.Diagnostics.CodeAnalysis;
using Shared.DB;
using Shared.DB.DTO;
using Shared.DB.Enums;
using Shared.Enums.SUT;
using Shared.Messages;
using Shared.Util;
using Shared.ViewModel;
namespace GARDENOR.Configurator.UI
{
    [SuppressMessage("ReSharper", "InconsistentNaming")]
    class GTGlobalSettings
    {
        public string Name { get; }

        public GTGlobalSettings(string name)
        {
            Name = name;
        }
        
    }
}
