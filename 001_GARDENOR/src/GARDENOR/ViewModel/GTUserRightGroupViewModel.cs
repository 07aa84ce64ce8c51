/*
 * Observable list of user right group associations that adds no own behavior.
 */
using System.Collections.ObjectModel;
using GARDENOR.Shared.DB.DTO;

namespace GARDENOR.ViewModel
{
	public class GTUserRightGroupViewModel : ObservableCollection<GTUserRightGroupAssociationDto>
	{
		public GTUserRightGroupViewModel()
		{ 
		}
	}
}
