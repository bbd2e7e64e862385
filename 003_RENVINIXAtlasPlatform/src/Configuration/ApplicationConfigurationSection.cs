/*
 * Exposes the section's "categories" child element as a typed CategoryCollection, cast from the
 * base-class indexer on each read.
 */
#region Using Directives
using System.Configuration;
#endregion

namespace RENVINIX.Atlas.Platform.Configuration
{
	internal sealed class ApplicationConfigurationSection : ConfigurationSection
	{
		[ConfigurationProperty("categories", IsDefaultCollection = false)]
		public CategoryCollection Categories
		{
			get
			{
				return (CategoryCollection)this["categories"];
			}
		}
	}
}
