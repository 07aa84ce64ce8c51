/*
 * Builds the lines of a tooltip for an admin parameter and exposes them as bindable strings, each
 * assigned through SetProperty. The constructor sets Title, then Parameter, then Value;
 * DefaultValue stays null until SetDefaultValue is called.
 */
using Shared.Extensions;
using Shared.i18n;
using Shared.ViewModel;

namespace GARDENOR.ViewModel
{
    public class GTAdminParameterToolTip : GTBindableBaseNoValidation
    {
        private string _defaultValue;
        public string DefaultValue
        {
            get => _defaultValue;
            set => SetProperty(ref _defaultValue, value, nameof(DefaultValue));
        }

        private string _parameter;
		public string Parameter
		{
			get => _parameter;
			set => SetProperty(ref _parameter, value, nameof(Parameter));
		}

		private string _title;
		public string Title
		{
			get => _title;
			set => SetProperty(ref _title, value, nameof(Title));
		}

		private string _value;
		public string Value
		{
			get => _value;
			set => SetProperty(ref _value, value, nameof(Value));
		}


		public GTAdminParameterToolTip(string title = "", string parameter = "", string value = "", string valueOrigin = "")
		{
			SetTitle(title);
			SetParameter(parameter);
			SetValue(valueOrigin, value);
		}


		/// <summary>
		/// An empty origin gives "", so the line disappears whatever value holds; otherwise origin
		/// "Group" and value "5" give "Group: 5". SetValue formats the same way.
		/// </summary>
		public void SetDefaultValue(string origin, string value)
		{
			DefaultValue = origin.IsEmpty()
				? ""
				: origin + ": " + value;
		}

		/// <summary>
		/// Prefixes the parameter with the translated label and ": "; an empty parameter gives "".
		/// </summary>
		public void SetParameter(string parameter)
        {
            Parameter = parameter.IsEmpty()
                ? ""
                : GTLangUtil.GetTranslation("Tooltip_Parameter") + ": " + parameter;
        }

        public void SetTitle(string title)
        {
            Title = GTLangUtil.GetTranslation("Tooltip_For_This_Computer");
        }

		public void SetValue(string origin, string value)
		{
			Value = origin.IsEmpty()
				? ""
				: origin + ": " + value;
		}

	}
}
