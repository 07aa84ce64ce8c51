/*
 * Project grouping kinds. Each member pairs a default sort position with a GTString resource path
 * to an icon inside the GARDENOR component. Values are explicit, so members can be reordered
 * without changing stored numbers.
 */
using Shared.Enums.Attributes;

namespace Shared.Enums {
    public enum GTProjectGrouping {
        /// <summary>
        /// Custom has the lowest sort position and an empty path, so it is the only member without
        /// an icon resource.
        /// </summary>
        [GTDefaultSortPos(0)]
        [GTString("")]
        Custom = 0,

        /// <summary>
        /// The Creo-family groups take values 1 to 6 and sort positions 100 to 104, with Apps at
        /// 150.
        /// </summary>
        [GTDefaultSortPos(100)]
        [GTString(@"/GARDENOR;component/Resources/creo7_parametric.png")]
        Parametric = 1,

        [GTDefaultSortPos(101)]
        [GTString(@"/GARDENOR;component/Resources/creo7_direct.png")]
        Direct = 2,

        [GTDefaultSortPos(102)]
        [GTString(@"/GARDENOR;component/Resources/creo7_simulate.png")]
        Simulate = 3,

        [GTDefaultSortPos(103)]
        [GTString(@"/GARDENOR;component/Resources/creo7_layout.png")]
        Layout = 4,

        [GTDefaultSortPos(104)]
        [GTString(@"/GARDENOR;component/Resources/creo7_optionsmodeler.png")]
        OptionsModeler = 5,

        [GTDefaultSortPos(150)]
        [GTString(@"/GARDENOR;component/Resources/Freestyle.png")]
        Apps = 6,

        /// <summary>
        /// The other applications start at value 100, and their sort positions rise in declaration
        /// order from 200 to 800, so every member sorts in the order it is declared.
        /// </summary>
        [GTDefaultSortPos(200)]
        [GTString(@"/GARDENOR;component/Resources/MathCad.png")]
        MathCad = 100,

        [GTDefaultSortPos(300)]
        [GTString(@"/GARDENOR;component/Resources/Illustrate.png")]
        Illustrate = 101,

        [GTDefaultSortPos(350)]
        [GTString(@"/GARDENOR;component/Resources/SolidDesigner.png")]
        DirectModeling = 102,

        [GTDefaultSortPos(360)]
        [GTString(@"/GARDENOR;component/Resources/me10.png")]
        DirectDrafting = 103,

        [GTDefaultSortPos(400)]
        [GTString(@"/GARDENOR;component/Resources/Schematics.png")]
        Schematics = 104,

        [GTDefaultSortPos(500)]
        [GTString(@"/GARDENOR;component/Resources/keyshot.png")]
        KeyShot = 105,

        [GTDefaultSortPos(800)]
        [GTString(@"/GARDENOR;component/Resources/GeoMagicDesignX.png")]
        DesignX = 106 
    }
}
