/*
 * Turns a JSON array of server menu objects into MenuItem entries with title, code, icon and query
 * string, plus a file URL into the local HRM/Install folder for most codes. MenuItem holds the
 * data, and GroupedMenu is an observable list of them labelled by a group name and a Menus string.
 */
using System;
using System.Collections.Generic;
using PCLStorage;
using Newtonsoft.Json.Linq;

using System.Collections.ObjectModel;

namespace WelroBex
{
	public class MenuItem
	{
		public string Title { get; set; }

		public string IconSource { get; set; }

		public Type TargetType { get; set; }

        public string Value { get; set; }

        public string Url { get; set; }

        public string QueryString { get; set; }
    }

	public class GroupedMenu : ObservableCollection<MenuItem>
	{
		public string GroupMenuName { get; set; }
		public string Menus { get; set; }
    }

    /// <summary>
    /// Builds one menu entry per entry of a menu group's Menus, in server order, at construction time.
    /// </summary>
    public class MenuListData : List<MenuItem>
    {
        /// <summary>
        /// Field initializers run before the constructor body, so this path is already set when
        /// AddMenuData builds URLs from it.
        /// </summary>
        string rootFolder = FileSystem.Current.LocalStorage.Path;
        JArray Menus;
        public MenuListData(JArray menus)
        {
            Menus = menus;
            AddMenuData();
        }
        
        /// <summary>
        /// Appends to the list without clearing it, so calling it again after construction adds
        /// every entry a second time.
        /// </summary>
        public void AddMenuData()
        {
            
            // Each element needs MenuCode, MenuTitle, MenuImage and QueryString keys, plus MenuUrl
            // for codes other than Att and LogOut. A missing key gives a null token, and ToString
            // then throws, so construction fails.
            for (int i = 0; i < Menus.Count; i++)
            {
                // Codes match case-insensitively after surrounding quotes are stripped; Att
                // entries get no Url.
                if (Menus[i]["MenuCode"].ToString().Trim('"').ToLower() == "Att".ToLower())
                {
                    MenuItem m1 = new MenuItem();
                    m1.Title = Menus[i]["MenuTitle"].ToString().Trim('"');
                    m1.Value = Menus[i]["MenuCode"].ToString().Trim('"');
                    m1.IconSource = Menus[i]["MenuImage"].ToString().Trim('"');
                    m1.QueryString= Menus[i]["QueryString"].ToString().Trim('"');
                    this.Add(m1);
                }
                else if (Menus[i]["MenuCode"].ToString().Trim('"').ToLower() == "Notification".ToLower())
                {
                    MenuItem m1 = new MenuItem();
                    m1.Title = Menus[i]["MenuTitle"].ToString().Trim('"');
                    m1.Value = Menus[i]["MenuCode"].ToString().Trim('"');
                    m1.IconSource = Menus[i]["MenuImage"].ToString().Trim('"');
                    m1.QueryString = Menus[i]["QueryString"].ToString().Trim('"');
                    
                    m1.Url = "file://" +rootFolder +"/HRM/Install/" + Menus[i]["MenuUrl"].ToString().Trim('"') + "?PURL=" + EmployeeConfig.ServiceUrl + "&tb=tab_default_1" + Menus[i]["QueryString"].ToString().Trim('"');
                    this.Add(m1);
                }

                else if (Menus[i]["MenuCode"].ToString().ToLower() == "LogOut".ToLower())
                {
                    MenuItem m1 = new MenuItem();
                    m1.Title = Menus[i]["MenuTitle"].ToString().Trim('"');
                    m1.Value = Menus[i]["MenuCode"].ToString().Trim('"');
                    m1.IconSource = Menus[i]["MenuImage"].ToString().Trim('"');
                    m1.QueryString = Menus[i]["QueryString"].ToString().Trim('"');
                    this.Add(m1);
                }

                else
                {
                    MenuItem m1 = new MenuItem();
                    m1.Title = Menus[i]["MenuTitle"].ToString().Trim('"');
                    m1.Value = Menus[i]["MenuCode"].ToString().Trim('"');
                    m1.IconSource = Menus[i]["MenuImage"].ToString().Trim('"');
                    m1.QueryString = Menus[i]["QueryString"].ToString().Trim('"');
                    m1.Url = "file://" + rootFolder + "/HRM/Install/" + Menus[i]["MenuUrl"].ToString().Trim('"') + "?PURL=" + EmployeeConfig.ServiceUrl + Menus[i]["QueryString"].ToString().Trim('"');

                    this.Add(m1);
                }

            }
        }
    }
}
