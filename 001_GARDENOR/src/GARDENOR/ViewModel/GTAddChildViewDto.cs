/*
 * Bindable row for a child unit that can be picked. Id, Name and Type are set once by the
 * constructor, and IsSelected starts false. Every setter goes through SetProperty, so bound views
 * get change notifications.
 */
using Shared.Enums.SUT;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
public class GTAddChildViewDto : GTBindableBaseNoValidation
    {
        private long _id;
        public long Id
        {
            get => _id;
            set => SetProperty(ref _id, value);
        }

        private bool _isSelected;
        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
        private string _name;
        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }
        private GTChildUnitType _type;
        public GTChildUnitType Type
        {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        /// <summary>
        /// Assigns through the properties, so each value raises its change notification even during
        /// construction.
        /// </summary>
        public GTAddChildViewDto(long id, string name, GTChildUnitType type)
        {
            Id = id;
            Name = name;
            Type = type;
        }
    }
} 
