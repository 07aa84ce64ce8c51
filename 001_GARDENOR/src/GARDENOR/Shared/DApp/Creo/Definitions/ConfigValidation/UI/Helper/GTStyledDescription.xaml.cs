/*
 * Displays an option's category, default value, allowed values and description, set once from
 * constructor arguments.
 */
using System.Windows.Controls;

namespace GARDENOR.Shared.DApp.Creo.Definitions.ConfigValidation.UI.Helper;

/// <summary>
/// Interaction logic for GTStyledDescription.xaml
/// </summary>
public partial class GTStyledDescription : UserControl
{
    public GTStyledDescription(string cat, string defValue, string values, string desc)
    {
        InitializeComponent();
        Category.Text = cat;
        DefValueValue.Text = defValue;
        ValuesValues.Text = values;
        Desc.Text = desc;
    }
}
