/*
 * Binding source for GTConfigProUc that carries the list, its folder and a title. It filters the
 * list's default collection view so that only entries that are not read-only are shown.
 */
using System.IO;
using System.Windows.Data;
using Shared.ViewModel;

#pragma warning disable 169
namespace GARDENOR.Shared.DApp.Creo.UI.Starter
{
	public class GTConfigProUcDataContext: GTBindableBaseNoValidation
	{
		private string _folder;

		private GTConfigProViewModel _list;

		private string _title;

		public string Folder
		{
			get => _folder;
			set => SetProperty(ref _folder , value);
		}
		public string FolderShort
		{
			get => ShortenFolder();
		}

		public GTConfigProViewModel List
		{
			get => _list;
			set => SetProperty(ref _list , value);
		}

		public string Title
		{
			get => _title;
			set => SetProperty(ref _title , value);
		}

		public GTConfigProUcDataContext(GTConfigProViewModel model, string title)
		{
			// Filtering happens on the model's default view. Every control bound to that view
			// therefore sees the filtered list, not just this one.
			if (CollectionViewSource.GetDefaultView(model) is CollectionView collectionView) collectionView.Filter += FilterModel;

			List = model;
			Folder = model.Folder;
			Title = title;
		}

		private bool FilterModel(object obj)
		{
			// Any item that is not a GTCproInfo is hidden too.
			if (!(obj is GTCproInfo cpro))
				return false;
            return !cpro.IsReadOnly;
		}

		private string ShortenFolder()
		{
			// Gives only the last folder name, computed on each read. For example, C:\cfg\creo has
			// the parent C:\cfg, which leaves \creo, and trimming the backslash gives creo. A null
			// Folder gives empty text.
			string folderShort = Folder?.Replace(Directory.GetParent(Folder).FullName, "") ?? "";
			return folderShort.StartsWith("\\") ? folderShort.Substring(1) : folderShort;
		}
    }
}
