/*
 * A bindable record for one child unit. Name and Type are set through SetProperty so bindings
 * learn of changes, while Id is a plain property. The constructor sets all three once.
 */
using GARDENOR.ViewModel;
using Shared.ViewModel;

namespace GARDENOR.Configurator.ViewModel {
    public class GTChildUnit : GTBindableBaseNoValidation {
        private string _name;
        private GTChildUnitType _type;

        public long Id { get; set; }

        public string Name {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public GTChildUnitType Type {
            get => _type;
            set => SetProperty(ref _type, value);
        }

        public GTChildUnit(string name, long id, GTChildUnitType type) {
            Name = name;
            Type = type;
            Id = id;
        }
    }
}
