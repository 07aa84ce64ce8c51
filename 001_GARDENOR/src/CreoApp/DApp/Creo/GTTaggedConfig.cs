/*
 * Holds one configuration tag and two bindable flags that are worked out once, in the constructor.
 * Custom is true when no unit in the database has a TxtConfigPath equal to the tag, and Enabled is
 * true only when at least one current unit has that path. Both comparisons ignore case. Later
 * changes to the units do not update the flags. Equality and the hash code use only the tag,
 * compared without regard to case.
 */
using System;
using System.Linq;
using GARDENOR.Shared.DB;
using Shared;
using Shared.Enums;
using Shared.ViewModel;

namespace CreoApp.DApp.Creo
{

	public sealed class GTTaggedConfig : GTBindableBaseNoValidation
	{
		readonly string _tag;
		bool _custom;
		bool _enabled;

		public bool Custom
		{
			get => _custom;
			set => SetProperty(ref _custom, value);
		}

		public bool Enabled
		{
			get => _enabled; 
			set => SetProperty(ref _enabled, value);
		}

		public string Tag => _tag;

		public GTTaggedConfig(string tag)
		{
			SetProperty(ref _tag, tag);

			var unitTags = GTDataBase.GetInstance().GetAllUnits().Select(x => x.TxtConfigPath.ToLower()).ToList();
			Custom = !unitTags.Contains(tag.ToLower());

			var activeUnitTags = GTAbstractGlobals.CurrentUnits.Select(x => x.Unit.TxtConfigPath.ToLower());
			Enabled = GTAbstractGlobals.CurrentUnits.Count > 0 && activeUnitTags.Contains(tag.ToLower());
		}

		public override bool Equals(object obj)
		{
			if (ReferenceEquals(null, obj)) return false;
			if (ReferenceEquals(this, obj)) return true;
			return obj.GetType() == this.GetType() && Equals((GTTaggedConfig) obj);
		}

		public override int GetHashCode()
		{
			// Uses the same case-insensitive comparer as Equals, so "Abc" and "ABC" hash alike, as
			// equal objects must; a null tag hashes to 0.
			return _tag != null ? StringComparer.OrdinalIgnoreCase.GetHashCode(_tag) : 0;
		}

		private bool Equals(GTTaggedConfig other)
		{
			return string.Equals(_tag, other._tag, StringComparison.OrdinalIgnoreCase);
		}
	}
}
