/*
 * Wraps a CategoryElement and exposes its sub-categories as SubCategoryModel objects. Adding
 * writes a new SubCategoryElement into the element, then rebuilds the exposed list.
 */
#region Using Directives
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using RENVINIX.Atlas.Api.Configuration;
#endregion

namespace RENVINIX.Atlas.Platform.Configuration
{
	[DebuggerDisplay("Category: {Name}")]
	internal sealed class CategoryModel : ICategory
	{
		private readonly CategoryElement category;

		public CategoryModel(CategoryElement category)
		{
			this.category = category;

			InitializeSubCategories();
		}

		public string Name => category.Name;

		public IEnumerable<ISubCategory> SubCategories { get; private set; }

		public void AddSubCategory(ISubCategory subCategory)
		{
			var subCategoryElement = new SubCategoryElement
			{
				Name = subCategory.Name
			};

			category.SubCategories.Add(subCategoryElement);

			// Rebuilds the list from the element so the newly added entry appears in
			// SubCategories.
			InitializeSubCategories();
		}

		public void RemoveSubCategory(ISubCategory subCategory)
		{
			// Filters only the exposed sequence by name; category.SubCategories is left unchanged.
			SubCategories = SubCategories.Where(x => x.Name != subCategory.Name);
		}

		/// <summary>
		/// ToList builds the wrapper models once instead of on every enumeration.
		/// </summary>
		private void InitializeSubCategories() => SubCategories = category.SubCategories.OfType<SubCategoryElement>().Select(element => new SubCategoryModel(element)).ToList();
	}
}
