/*
 * Maps one category entry: a required key attribute "name" and a nested sub-category collection.
 */
#region Using Directives
using System.Configuration;

using RENVINIX.Atlas.Api.Configuration;
#endregion

namespace RENVINIX.Atlas.Platform.Configuration
{
	internal sealed class CategoryElement : ConfigurationElement, ICategoryElement
	{
		/// <summary>
		/// As the collection key, this value identifies the category for lookups and removals.
		/// </summary>
		[ConfigurationProperty("name", IsRequired = true, IsKey = true)]
		public string Name
		{
			get => (string)this["name"];
			set => this["name"] = value;
		}

		[ConfigurationProperty("subCategories", IsDefaultCollection = false)]
		public SubCategoryCollection SubCategories
		{
			get
			{
				return (SubCategoryCollection)this["subCategories"];
			}
		}
	}
}
