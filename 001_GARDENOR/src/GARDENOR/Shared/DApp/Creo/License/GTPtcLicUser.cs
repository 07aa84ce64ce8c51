/*
 * Bindable license holder built from a user name and a computer. The constructor looks the name up
 * in the application database and fills Alias from the long, normal or short alias, taking the
 * first that is not empty.
 */
using GARDENOR.Shared.DB;
using GARDENOR.Shared.DB.DTO;
using Shared.Extensions;
using Shared.ViewModel;
using System;

namespace GARDENOR.Shared.DApp.Creo.License
{
    [Serializable]
    public class GTPtcLicUser : GTBindableBaseNoValidation
    {
        private string _alias;

        private string _computer;

        private string _name;

        public string Alias
        {
            get => _alias;
            set => SetProperty(ref _alias, value);
        }

        public string Computer
        {
            get => _computer;
            set => SetProperty(ref _computer, value);
        }

        public string Name
        {
            get => _name;
            set => SetProperty(ref _name, value);
        }

        public GTPtcLicUser(string name, string computer)
        {
            Name = name;
            Computer = computer;
            GTTblUserDto user = GTDataBase.GetInstance().GetUserByName(name);
            // Without a database record Alias stays null, and UserList then shows Name.
            if (user == null) return;
            Alias = user.TxtSutAliasLong;
            if(Alias.IsEmpty())
                Alias = user.TxtSutAlias;
            if (Alias.IsEmpty())
                Alias = user.TxtSutAliasShort;
        }
    }
}
