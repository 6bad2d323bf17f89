/*
 * Wraps ReportTemplatePersistence for report templates: it reads them all, either as a list or
 * keyed by ID, reads one by ID, and saves one inside a transaction. Each method opens and disposes
 * its own connection. The save completes the transaction only when the persistence call reports
 * success.
 */
using System.Collections.Generic;
using TORSATRA.Framework.SDK;
using TORSATRA.SqlDriver.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ReportInfo
{
    public class ReportDataManager : BaseDataManager
    {
        #region  TO BE USED. Do not remove. Constructors

        // ******************************************************************
        internal ReportDataManager() : base()
        {
        }

        #endregion // Constructors

        #region  TO BE USED. Do not remove. Methods

		// ******************************************************************
		public List<ReportTemplate> ReadReportTemplates()
		{
			List<ReportTemplate> reportTemplateList = null;

			using (ConnectionWrapper connection = Sql.GetConnection())
			{
                reportTemplateList = ReportTemplatePersistence.Instance.ReadAll(connection);
			}

			return reportTemplateList;
		}

		// ******************************************************************
		public Dictionary<int, ReportTemplate> ReadReportTemplateDictionary()
		{
			Dictionary<int, ReportTemplate> dictionary = new Dictionary<int, ReportTemplate>();

            foreach (ReportTemplate reportTemplate in this.ReadReportTemplates())
			{
                // Dictionary.Add throws on a repeated key, so two templates sharing an ID would
                // raise an exception rather than overwrite each other.
                dictionary.Add(reportTemplate.ID, reportTemplate);
			}

			return dictionary;
		}

		// ******************************************************************
        public ReportTemplate ReadReportTemplate(int reportTemplateID)
		{
            ReportTemplate reportTemplate = new ReportTemplate();

			using (ConnectionWrapper connection = Sql.GetConnection())
            {
                // The empty template created above is discarded; the result is whatever Read
                // returns for this ID.
                reportTemplate = ReportTemplatePersistence.Instance.Read(connection, reportTemplateID);
            }

			return reportTemplate;
		}


		// ******************************************************************
        public bool SaveReportTemplate(ReportTemplate reportTemplate)
        {
            bool success = true;

            // A null template fails before any transaction or connection is opened.
            ArgumentValidation.CheckNull(reportTemplate, "ReportTemplate");

            using (TransactionWrapper transaction = Sql.GetTransaction())
            {
                using (ConnectionWrapper connection = Sql.GetConnection())
                {
                    success &= ReportTemplatePersistence.Instance.Save(connection, reportTemplate);
                }

                if (success == true)
                {
                    // On failure the using block disposes the transaction without completing it.
                    transaction.Complete();
                }
            }

            return success;
        }

        #endregion // Methods
    }
}
