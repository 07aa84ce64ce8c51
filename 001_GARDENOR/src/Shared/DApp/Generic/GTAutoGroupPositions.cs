/*
 * Constant position values, one per product name, rising from 100 to 900 with uneven gaps between
 * neighbours.
 */
namespace Shared.DApp.Generic {
    internal class GTAutoGroupPositions {
        public const int Creo = 100;
        public const int FreeStyle = 150;          
        public const int MathCad = 200;
        public const int Illustrate = 300;
        public const int Modeling = 350;          
        public const int Drafting = 360;          
        public const int Schematics = 400;
        public const int KeyShot = 500;
        public const int GeomagicDesignX = 800;
        public const int Office = 900;
    }
}
