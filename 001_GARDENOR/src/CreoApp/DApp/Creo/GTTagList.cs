using System.Collections.Generic;
using System.Collections.ObjectModel;
using Shared.Extensions;
using System;
using System.Linq;
using GARDENOR.Shared.DB;

namespace CreoApp.DApp.Creo
{
	/// <summary>
	/// All used Tags within Creo
	/// </summary>
	public class GTTagList : ObservableCollection<GTTaggedConfig>
	{
		///// <summary>
		///// Check if tag already exists
		///// Check if tag is empty
		///// Add tag
		///// </summary>
		public void Add(string tag)
		{
			// Duplicates are found case-insensitively, so "A.pro" after "a.pro" is dropped and the
			// first entry stays.
			if (Contains(tag))
				return;
			if (tag.IsEmpty())
				return;
			Add(new GTTaggedConfig(tag));
		}

		///// <summary>
		///// Check if tags already exists
		///// Check if tags are empty
		///// Add tags
		///// </summary>
		public void AddRange(IEnumerable<String> tags)
		{
			foreach (String tag in tags)
				Add(tag);
		}

		public bool IsEnabled(string x)
		{
			try
			{
				// First throws when no tag matches, so an unknown tag reports false.
				return this.First(y => String.Equals(x, y.Tag, StringComparison.OrdinalIgnoreCase)).Enabled;
			}
			catch
			{
				return false;
			}
		}
		internal bool Contains(string x)
		{
			return this.Any(taggedConfig => String.Equals(x, taggedConfig.Tag, StringComparison.OrdinalIgnoreCase));
		}
	}
}
