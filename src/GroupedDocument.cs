/*
 * A grouped ListView can use each GroupedDocument as one section, because the group is itself the
 * observable collection of its Document rows. DocGroupName gives the section its heading, and
 * DocList holds text kept beside the rows.
 */
using System.Collections.ObjectModel;

namespace WelroBex
{
	public class Document
	{
		public string DocItemID { get; set; }

		public string DocItemName { get; set; }

		public string LinkURL { get; set; }

		public bool IsLink { get; set; }

		public string ActualFileName { get; set; }

		public string IconSource { get; set; }

		public bool IsPersonal { get; set; }

		public string Description { get; set; }
	}

	public class GroupedDocument : ObservableCollection<Document>
	{
		public string DocGroupName { get; set; }
		public string DocList { get; set; }
	}
}
