using System;
using System.Collections.Generic;

using TORSATRA.Framework.SDK;
using TORSATRA.Framework.SDK.Localization;
using TORSATRA.SqlDriver.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
	/// <summary>
	/// This class provides all of the business methods for the Definition entities.
	/// </summary>
	public class DefinitionDataManager : BaseDataManager
	{
		internal DefinitionDataManager()
			: base()
		{
		}

		/// <summary>
		/// This method will return the requested definition category and its populated definitions.
		/// </summary>
		/// <param name="category"></param>
		/// <returns></returns>
		public DefinitionCategory ReadDefinitionCategory(DefinitionCategory.CategoryEnum category)
		{
			// Every category is read and scanned in memory for the matching code; the first match
			// wins.
			List<DefinitionCategory> dcs = null;

			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				dcs = DefinitionCategoryPersistence.Instance.ReadAll(connection);

				foreach (DefinitionCategory dc in dcs)
				{
					// Description and definitions are filled only for the category returned, not
					// for the other categories read.
					if (dc.CategoryCode == category)
					{
						// Replace the default text with localized text.
						dc.Description = Localizer.Replace(dc.Description);

						// Populate the definitions for this definition category.
						PopulateDefinitions(dc);
						// Returning inside the using still disposes the wrapper, so the shared
						// counter drops back.
						return dc;
					}
				}
			}

			// Reached only when no category matches; after the failure is reported the caller gets
			// an empty category instead of null.
			ArgumentValidation.Fail(string.Format("DefinitionCategory [{0}] was not found in the dictionary.", category.ToString()));
			return new DefinitionCategory();
		}

		/// <summary>
		/// This method retrieves a DefinitionCategory by its unique database ID.
		/// </summary>
		/// <param name="definitionCategoryID"></param>
		/// <returns></returns>
		public DefinitionCategory ReadDefinitionCategory(int definitionCategoryID)
		{
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				// No null check is made here, so a Read that finds no row must not return null or
				// the next line throws.
				DefinitionCategory dc = DefinitionCategoryPersistence.Instance.Read(connection, definitionCategoryID);
				// Replace the default text with localized text.
				dc.Description = Localizer.Replace(dc.Description);
				// Populate the definitions for this definition category.
				PopulateDefinitions(dc);

				return dc;
			}
		}

		/// <summary>
		/// This method will populate all of the Definition items for a specific DefinitionCategory.
		/// It is hidden from the user because in almost every case, the user should just be retrieving
		/// the DefinitionCategory and all of its options at one time.
		/// </summary>
		/// <param name="definitionCategory"></param>
		private void PopulateDefinitions(DefinitionCategory definitionCategory)
		{
			// Clearing first makes repeated calls replace the list instead of appending
			// duplicates.
			definitionCategory.Definitions.Clear();

			// When called from a read method this nests inside the caller's using, so the counter
			// rises to 2 and the same connection is reused rather than reopened.
			using (ConnectionWrapper connection = Sql.GetConnection())
			{
				// All definitions are loaded and filtered by category ID in memory.
				List<Definition> defs = DefinitionPersistence.Instance.ReadAll(connection);

				foreach (Definition definition in defs)
				{
					if (definition.DefinitionCategoryID == definitionCategory.ID)
					{
						// Replace the default text with localized text.
						definition.Description = Localizer.Replace(definition.Description);

						// Add the definition text to the definition category.
						definitionCategory.Definitions.Add(definition);
					}
				}
			}

			// Now that the definition has been populated, sort the definitions.
			definitionCategory.Sort();
		}

		/// <summary>
		/// This method will save a DefinitionCategory and all of its loaded Definitions.  This will only
		/// include those definitions that have been loaded from reading a DefinitionCategory as opposed
		/// to calling a definture ReadAll() on the Definition persistence class.
		/// </summary>
		/// <param name="definitionCategory"></param>
		/// <returns></returns>
		public bool SaveDefinitionCategory(DefinitionCategory definitionCategory)
		{
			// Each Save result is ANDed in, so one failure leaves the whole save false and the
			// transaction is not completed.
			bool result = true;

			ArgumentValidation.CheckNull(definitionCategory, "definitionCategory");

			using (TransactionWrapper transaction = Sql.GetTransaction())
			{
				using (ConnectionWrapper connection = Sql.GetConnection())
				{
					// A live category is saved before its definitions so that a new category has
					// its ID ready for them.
					if (!definitionCategory.MarkedForDeletion)
					{
						result &= DefinitionCategoryPersistence.Instance.Save(connection, definitionCategory);
					}

					foreach (Definition definition in definitionCategory.Definitions)
					{
						// Deleting the category deletes every loaded definition, but a definition
						// already marked for deletion stays marked when the category is kept.
						definition.MarkedForDeletion |= definitionCategory.MarkedForDeletion;

						definition.DefinitionCategoryID = definitionCategory.ID;
						result &= DefinitionPersistence.Instance.Save(connection, definition);
					}

					// A deleted category is removed only after its definitions, so no definition
					// is left pointing at a missing category.
					if (definitionCategory.MarkedForDeletion)
					{
						result &= DefinitionCategoryPersistence.Instance.Save(connection, definitionCategory);
					}
				}

				// Without Complete, disposing the transaction wrapper does not commit any of the
				// saves above.
				if (result)
				{
					transaction.Complete();
				}
			}

			return result;
		}
	}
}
