/*
 * Picks the row template for a project grouping: CustomGroup for groupings of type Custom and
 * StandardGroup for everything else, with both templates supplied through the settable properties.
 */
using System.Windows;
using System.Windows.Controls;

using Shared.DB.Model;
using Shared.Enums;

namespace GARDENOR.Starter.UI.Helpers
{
    public class GTGroupTemplateSelector : DataTemplateSelector
    {
        /// <summary>
        /// If left unset, custom groupings get a null template.
        /// </summary>
        public DataTemplate CustomGroup { get; set; }
        public DataTemplate StandardGroup { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            // Items that are not grouping DTOs, and every group type except Custom, get the
            // standard template.
            DataTemplate template = this.StandardGroup;
            if (!(item is GTProjectGroupingDto grt))
            {
                return template;
            }

            switch (grt.GroupType)
            {
                case GTProjectGrouping.Custom:
                    template = this.CustomGroup;
                    break;
                default:
                    template = this.StandardGroup;
                    break;
            }

            return template;
        }
    }
}
