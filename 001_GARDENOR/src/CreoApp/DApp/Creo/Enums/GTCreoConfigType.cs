/*
 * Four config kinds numbered 0 to 3 in order: Pro, Sup, Ui, DynamicUi.
 */
namespace CreoApp.DApp.Creo.Enums {
    public enum GTCreoConfigType {
        Pro,
        Sup,
        Ui,
        DynamicUi
    }
}
