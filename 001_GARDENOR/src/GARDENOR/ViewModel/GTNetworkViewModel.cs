/*
 * Network view model whose SetTooltip ignores the id and only sets Title from the
 * Network_Connection_TitleStools translation.
 */
using GARDENOR.Shared.DB.DTO;
using Shared.Extensions;
using Shared.i18n;

namespace GARDENOR.ViewModel
{
public class GTNetworkViewModel : GTAbstractNetworkViewModel<GTNetworkToolTipViewModel>
    {
        protected override void SetTooltip(long id)
        {
            Title = GTLangUtil.GetTranslation("Network_Connection_TitleStools");
        }
    }
} 
