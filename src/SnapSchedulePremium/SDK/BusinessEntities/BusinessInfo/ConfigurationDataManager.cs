/*
 * Reads and saves the Configuration row and hands out employee codes by incrementing the trailing
 * number of the last stored code. Issuing a code takes two steps. GenerateNewNumber saves the
 * incremented code at once and records the old and reserved values in this instance, and then
 * CommitNewNumber or CancelNewNumber ends the reservation. Each of these methods reads the
 * configuration afresh, and every write goes through SaveConfiguration, which wraps it in a
 * transaction.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.BusinessInfo
{
	using System;
	using System.Data;

	using TORSATRA.Framework;
	using TORSATRA.Framework.SDK;
	using TORSATRA.SqlDriver.SDK;
	using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
	using TORSATRA.SnapSchedulePremium.SDK.Schema;

	public class ConfigurationDataManager : BaseDataManager
	{
		internal ConfigurationDataManager()
		{
		}

		#region	new numbering

		public enum NewNumberStyle
		{
			EmployeeCode	= 0,
		}

		/// <summary>
		/// These hold one outstanding reservation per manager instance; calling GenerateNewNumber
		/// again before a commit or cancel overwrites them.
		/// </summary>
		private string	reservedEmployeeCode = String.Empty;
		private string	previousEmployeeCode = String.Empty;

		/// <summary>
		/// Only the last run of digits changes, because the scan stops at the first non-digit from
		/// the right. For example, 'A12' splits into prefix 'A' and digits '12', and 12 is
		/// incremented to 13 and formatted after the prefix. In 'B7-09' only '09' is incremented. A
		/// null input throws on Length.
		/// </summary>
		private string GenerateNewNumber(string lastNumber)
		{
			// This algorithm increments the last numeric substring of the input string.

			//
			// seek right-to-left until you find a non-digit (or beginning of string)
			//

			int		digitIndex = lastNumber.Length;

			for (int i = lastNumber.Length - 1; i >= 0; i--)
			{
				if (!Char.IsDigit(lastNumber, i))
				{
					break;
				}

				digitIndex = i;
			}

			string	prefix = lastNumber.Substring(0, digitIndex);
			string	lastDigits = lastNumber.Substring(digitIndex);

			int		value = 0;
			Formatter.StringToInteger(lastDigits, out value);
			++value;

			string	newDigits = prefix + Formatter.FormatInteger(value);

			return newDigits;
		}

		/// <summary>
		/// True when candidate has the same prefix as stored and a smaller trailing number.
		/// </summary>
		private bool PrecedesStoredNumber(string candidate, string stored)
		{
			if (candidate == null || stored == null)
			{
				return false;
			}

			int		candidateStart = TrailingDigitsStart(candidate);
			int		storedStart = TrailingDigitsStart(stored);

			// For example, candidate 'E5' against stored 'E7' shares the prefix 'E' and 5 < 7, so
			// the result is true. 'F5' against 'E7' has a different prefix and gives false.
			if (candidate.Substring(0, candidateStart) != stored.Substring(0, storedStart))
			{
				return false;
			}

			int		candidateNumber = 0;
			int		storedNumber = 0;
			Formatter.StringToInteger(candidate.Substring(candidateStart), out candidateNumber);
			Formatter.StringToInteger(stored.Substring(storedStart), out storedNumber);

			return candidateNumber < storedNumber;
		}

		/// <summary>
		/// Index of the first digit of the trailing run of digits, or Length when there is none.
		/// </summary>
		private static int TrailingDigitsStart(string text)
		{
			int		start = text.Length;
			while (start > 0 && Char.IsDigit(text, start - 1))
			{
				start--;
			}

			return start;
		}

		/// <summary>
		/// Saves the incremented code immediately so later reads see it as taken. For example,
		/// stored 'E7' is saved as 'E8', with previous 'E7' and reserved 'E8'.
		/// </summary>
		public string GenerateNewNumber(NewNumberStyle style)
		{
			Configuration	configuration = ReadConfiguration();

			string	newNumber = String.Empty;

			switch (style)
			{
				case NewNumberStyle.EmployeeCode:
					this.previousEmployeeCode = configuration.LastEmployeeCode;
					newNumber =	GenerateNewNumber(configuration.LastEmployeeCode);
					configuration.LastEmployeeCode	= newNumber;
					this.reservedEmployeeCode = newNumber;
					break;

				default:
					ArgumentValidation.UnexpectedEnum(typeof (NewNumberStyle), style);
					break;
			}

			SaveConfiguration(configuration);

			return newNumber;
		}

		/// <summary>
		/// Stores the caller's number as the last code, which may differ from the reserved one,
		/// unless it falls behind the stored code, and forgets the reservation.
		/// </summary>
		public void CommitNewNumber(NewNumberStyle style, string newNumber)
		{
			Configuration	configuration = ReadConfiguration();

			switch (style)
			{
				case NewNumberStyle.EmployeeCode:
					// A number behind the stored code is ignored, so a later reservation by
					// another caller is not rolled back. Committing 'E8' while 'E9' is stored
					// leaves 'E9'.
					if (!PrecedesStoredNumber(newNumber, configuration.LastEmployeeCode))
					{
						configuration.LastEmployeeCode = newNumber;
					}
					this.reservedEmployeeCode = String.Empty;
					this.previousEmployeeCode = String.Empty;
					break;

				default:
					ArgumentValidation.UnexpectedEnum(typeof (NewNumberStyle), style);
					break;
			}

			SaveConfiguration(configuration);
		}

		public void CancelNewNumber(NewNumberStyle style)
		{
			Configuration	configuration = ReadConfiguration();

			switch (style)
			{
				case NewNumberStyle.EmployeeCode:
					// The previous code is restored only while the stored code is still this
					// instance's reservation. If another caller has moved it on since, nothing is
					// saved.
					if (configuration.LastEmployeeCode == this.reservedEmployeeCode)
					{
						configuration.LastEmployeeCode	= this.previousEmployeeCode;
						SaveConfiguration(configuration);
					}

					this.reservedEmployeeCode = String.Empty;
					this.previousEmployeeCode = String.Empty;
					break;

				default:
					ArgumentValidation.UnexpectedEnum(typeof (NewNumberStyle), style);
					break;
			}
		}

		#endregion

		#region	Configuration

		public Configuration ReadConfiguration()
		{
			Configuration	configuration = new Configuration();

			using (ConnectionWrapper conn = Sql.GetConnection())
			{
				//
				// retrieve the configuration row
				//

				string			selectText = @"SELECT ID FROM Configuration ORDER BY ID";
				CommandWrapper	selectCommand = Sql.CreateCommand(selectText, conn);

				// The same query runs twice. The row count comes from the second result, and the
				// ID from the first row of the first result, which is the lowest ID because of the
				// ORDER BY.
				DataTable		beforeTable =
									Sql.GetSingleTable(Sql.ExecuteDataSet(selectCommand));

				DataTable		afterTable =
									Sql.GetSingleTable(Sql.ExecuteDataSet(selectCommand));

				if (afterTable.Rows.Count > 1)
				{
					// some app (like the installer) may have screwed up.  report the failure and continue

					ArgumentValidation.Fail
					(
						String.Format
						(
							"There are too many rows ({0}) in the Configuration table.  There should only be 1.  The data in the first row will be used.",
							afterTable.Rows.Count
						)
					);

					configuration = ConfigurationPersistence.Instance.Read(conn, Sql.ReadInt(beforeTable.Rows[0], Schema.Configuration.ID));
				}
				else if (afterTable.Rows.Count == 0)
				{
					// no configuration row exists yet.  create a row.

					 SaveConfiguration(configuration);
				}
				else
				{
					configuration = ConfigurationPersistence.Instance.Read(conn, Sql.ReadInt(beforeTable.Rows[0], Schema.Configuration.ID));
				}
			}

			return configuration;
		}

		public bool SaveConfiguration(Configuration configuration)
		{
			bool	success = true;

			// A null configuration is rejected before any transaction opens. Complete is called
			// only when the persistence save reports success, and that result is returned.
			ArgumentValidation.CheckNull(configuration, "configuration");

			using (TransactionWrapper trans = Sql.GetTransaction())
			{
				using (ConnectionWrapper conn = Sql.GetConnection())
				{
					success &= ConfigurationPersistence.Instance.Save(conn, configuration);
				}

				if (success)
				{
					trans.Complete();
				}
			}

			return success;
		}

		#endregion
	}
}
