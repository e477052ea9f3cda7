/*
 * Image cell for menu lists that adds an IsSelected flag, which raises a property-change
 * notification on every set, and a SelectedBackgroundColor that defaults to red; text starts
 * black.
 */
using Xamarin.Forms;
using System.Runtime.CompilerServices;

namespace WelroBex
{
	public class MenuCell : ImageCell
	{
		public const string IsSelectedPropertyName = "IsSelected";

		private bool _isSelected;

		public bool IsSelected
		{
			get
			{
				return _isSelected;
			}
			set
			{
				_isSelected = value;
				OnPropertyChanged(IsSelectedPropertyName);
			}
		}

		public Color SelectedBackgroundColor
		{
			get;
			set;
		}

		public MenuCell()
			: base()
		{
			_isSelected = false;
			SelectedBackgroundColor = Color.Red;
			TextColor = Color.FromHex("000000");
		}
	}
}
