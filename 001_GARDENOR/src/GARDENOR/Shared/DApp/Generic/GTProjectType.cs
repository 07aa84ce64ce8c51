/*
 * Project kinds, each tagged with the class that represents it. AutoProject points at object, so
 * it has no project class of its own.
 */
using GARDENOR.Core.DApp.FreeStyle;
using GARDENOR.Core.DApp.Creo;
using Shared.DApp.Generic;
using Shared.Enums.Attributes;

namespace GARDENOR.Shared.DApp.Generic {
    public enum GTProjectType {
        [GTProjectType(typeof(GTCreoProject))]
        Creo,
        [GTProjectType(typeof(GTFreeStyleProject))]
        FreeStyle,
        [GTProjectType(typeof(object))]
        AutoProject
    }
}
