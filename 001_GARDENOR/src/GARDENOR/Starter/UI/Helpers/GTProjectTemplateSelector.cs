/*
 * Picks the data template for a project item: non-Creo items get StandardProjectTemplate, and Creo
 * projects get a size variant based on how many selectable entries the first page holds. For each
 * Creo project it also stores a callback that makes WPF run the selection again for the item's
 * container.
 */
using System.Windows;
using System.Windows.Controls;
using GARDENOR.Core.DApp.Creo;

namespace GARDENOR.Starter.UI.Helpers
{
    public class GTProjectTemplateSelector : DataTemplateSelector
    {
        public DataTemplate CreoProjectTemplate { get; set; }
        public DataTemplate CreoProjectTemplateLarge { get; set; }
        public DataTemplate CreoProjectTemplateMagnum { get; set; }
        public DataTemplate CreoProjectTemplateSmall { get; set; }
        public DataTemplate CreoProjectTemplateTiny { get; set; }
        public DataTemplate CreoProjectTemplateXLarge { get; set; }
        public DataTemplate CreoProjectTemplateXXLarge { get; set; }
        public DataTemplate StandardProjectTemplate { get; set; }

        public override DataTemplate SelectTemplate(object item, DependencyObject container)
        {
            if (item is GTCreoProject prj)
            {
                // Setting the selector to null and back forces template re-evaluation, so a
                // project can change size when its selectables change; the container must be a
                // ContentPresenter or the cast throws.
                prj.ReassignTemplate = () => {
                        var cp = (ContentPresenter) container;
                        cp.ContentTemplateSelector = null;
                        cp.ContentTemplateSelector = this;
                    };
            }

            return item is GTCreoProject creo ? this.ChooseCreoTemplate(creo) : this.StandardProjectTemplate;
        }

        /// <summary>
        /// Sizes by first-page count: no pages or 0 gives Tiny, 1–2 Small, 3–4 the standard
        /// template, 5–6 XLarge, 7–8 XXLarge and more Magnum. For example, 5 entries give XLarge.
        /// </summary>
        private DataTemplate ChooseCreoTemplate(GTCreoProject item)
        {
            if (item.App.SelectableConfigProsPaged.Count == 0 || item.App.SelectableConfigProsPaged[0].Count == 0)
            {
                return this.CreoProjectTemplateTiny;
            }

            if (item.App.SelectableConfigProsPaged[0].Count <= 2)
            {
                return this.CreoProjectTemplateSmall;
            }

            if (item.App.SelectableConfigProsPaged[0].Count <= 4)
            {
                return this.CreoProjectTemplate;
            }

            if (item.App.SelectableConfigProsPaged[0].Count <= 6)
            {
                return this.CreoProjectTemplateXLarge;
            }

            return item.App.SelectableConfigProsPaged[0].Count <= 8
                ? this.CreoProjectTemplateXXLarge
                : this.CreoProjectTemplateMagnum;
        }
    }
}
