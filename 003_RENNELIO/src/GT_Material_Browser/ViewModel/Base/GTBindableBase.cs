namespace GT_Material_Browser.ViewModel.Base
{
    /// <summary>
    /// The shell's bindable base (RENNELIO.ViewModel.GTBindableBase) under the name the status bar
    /// view model uses.
    /// </summary>
    public abstract class GTBindableBase : RENNELIO.ViewModel.GTBindableBase
    {
    }
}
