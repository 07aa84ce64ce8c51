/*
 * Network view model for the user connection: Title is set once in the constructor, and SetTooltip
 * does nothing with the id.
 */
using GARDENOR.Shared.DB.DTO;
using Shared.i18n;
using Shared.Messages;

namespace GARDENOR.ViewModel
{
public class GTUserNetworkViewModel:GTAbstractNetworkViewModel<GTUserNetworkToolTipViewModel>
    {
        public GTUserNetworkViewModel()
        {
            Title = GTLangUtil.GetTranslation("Network_Connection_TitleUser");
        }

        protected override void SetTooltip(long id)
        {

        }
    }
} 
