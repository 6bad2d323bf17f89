/*
 * Hands out sequential employee codes from a single stored configuration row, and reads and saves
 * that row. Generating a code reads the configuration, increments the trailing digits of the last
 * code, saves at once and remembers the old and new codes in this instance. A commit then keeps
 * the higher code, while a cancel restores the old one only if the reservation is still the stored
 * value.
 */
using System;
using System.Data;
using TORSATRA.Framework;
using TORSATRA.SqlDriver;
using TORSATRA.SnapSchedulePremium.SDK;
using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base;
using TORSATRA.SnapSchedulePremium.SDK.Schema;
using TORSATRA.SnapSchedulePremium.SDK.Security;
using TORSATRA.SnapSchedulePremium.SDK.TableCopier;


namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Configuration
{
	public class ConfigurationDataManager : BaseDataManager
	{
		/// <summary>
		/// Code handed out by the last generation on this instance; empty when no reservation is
		/// pending.
		/// </summary>
		private string reservedEmployeeCode = string.Empty;
		/// <summary>
		/// Stored code from before that reservation, written back by CancelNewNumber.
		/// </summary>
		private string previousEmployeeCode = string.Empty;


		#region Constructors/Finalizer

		internal ConfigurationDataManager()
		{}

		#endregion

		#region Private Methods

		private string GenerateNewNumber(string lastNumber)
		{
			// lastNumber might be something like "ITEM00034".
			// We want to increment the number part.

			// Work backwards until we find a non-numeric character.
			int position = lastNumber.Length;
			// Scans from the end, so position stops at the first trailing digit: 4 for
			// "ITEM00034", and it stays at Length when there are no trailing digits.
			for (int i = lastNumber.Length - 1; i >= 0; i--)
			{
				if (!char.IsDigit(lastNumber, i))
				{
					break;
				}

				position = i;
			}

			// Split the number into its parts.
			string prefix = lastNumber.Substring(0, position);
			string numberPart = lastNumber.Substring(position);


			// Increment the numeric part.
			int number = 0;
			Formatter.StringToInteger(numberPart, out number);
			number++;
			// Only the parsed value is incremented, so "ITEM00034" gives "ITEM" followed by the
			// formatted 35.
			string newNumber = prefix + Formatter.FormatInteger(number);

			return newNumber;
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

			int candidateStart = candidate.Length;
			while (candidateStart > 0 && char.IsDigit(candidate, candidateStart - 1))
			{
				candidateStart--;
			}

			int storedStart = stored.Length;
			while (storedStart > 0 && char.IsDigit(stored, storedStart - 1))
			{
				storedStart--;
			}

			// Differing prefixes give false, as does null input, e.g. "A5" against "B9";
			// CommitNewNumber then stores the candidate.
			if (candidate.Substring(0, candidateStart) != stored.Substring(0, storedStart))
			{
				return false;
			}

			int candidateNumber = 0;
			int storedNumber = 0;
			Formatter.StringToInteger(candidate.Substring(candidateStart), out candidateNumber);
			Formatter.StringToInteger(stored.Substring(storedStart), out storedNumber);

			// E.g. "EMP007" against "EMP009": the prefix "EMP" matches and 7 < 9, so the result is
			// true.
			return candidateNumber < storedNumber;
		}

		#endregion

		#region Public Methods

		public enum NewNumberStyle
		{
			EmployeeCode,
		}

		public string GenerateNewNumber(NewNumberStyle style)
		{
			// IMPORTANT:
			// 
			// We must also update the QuickDataTableCopier when changing this
			// method, because it duplicates this functionality.

			Configuration configuration = ReadConfiguration();

			string newNumber = string.Empty;

			switch (style)
			{
				case NewNumberStyle.EmployeeCode:

					// Kept so CancelNewNumber can roll back to it.
					previousEmployeeCode = configuration.LastEmployeeCode;
					newNumber = GenerateNewNumber(configuration.LastEmployeeCode);
					configuration.LastEmployeeCode = newNumber;

					reservedEmployeeCode = newNumber;

					break;

				default:

					ArgumentValidation.UnexpectedEnum(typeof(NewNumberStyle), style);

					break;
			}


			// Saving now persists the reservation, so later reads treat the new code as already
			// used.
			SaveConfiguration(configuration);


			return newNumber;
		}

		public void CommitNewNumber(NewNumberStyle style, string newNumber)
		{
			Configuration configuration = ReadConfiguration();

			switch (style)
			{
				case NewNumberStyle.EmployeeCode:

					// A lower code with the same prefix is ignored, so the stored value never
					// moves backwards; any other code replaces it.
					if (!PrecedesStoredNumber(newNumber, configuration.LastEmployeeCode))
					{
						configuration.LastEmployeeCode = newNumber;
					}

					reservedEmployeeCode = string.Empty;
					previousEmployeeCode = string.Empty;

					break;

				default:

					ArgumentValidation.UnexpectedEnum(typeof(NewNumberStyle), style);

					break;
			}


			SaveConfiguration(configuration);
		}

		public void CancelNewNumber(NewNumberStyle style)
		{
			Configuration configuration = ReadConfiguration();

			switch (style)
			{
				case NewNumberStyle.EmployeeCode:

					// Rolls back only while storage still holds this instance's reservation; if
					// another generation has changed it, nothing is saved.
					if (configuration.LastEmployeeCode == reservedEmployeeCode)
					{
						configuration.LastEmployeeCode = previousEmployeeCode;
						SaveConfiguration(configuration);
					}

					reservedEmployeeCode = string.Empty;
					previousEmployeeCode = string.Empty;

					break;

				default:

					ArgumentValidation.UnexpectedEnum(typeof(NewNumberStyle), style);

					break;
			}
		}


		public Configuration ReadConfiguration()
		{
			Configuration configuration = new Configuration();

			using (ConnectionWrapper conn = Sql.GetConnection())
			{
				// Ordering by ID makes Rows[0] the lowest ID, which is the row read when
				// duplicates exist.
				string sql = "SELECT ID FROM Configuration ORDER BY ID";

				CommandWrapper command = Sql.CreateCommand(sql, conn);
				DataTable rows1 = Sql.GetSingleTable(Sql.ExecuteDataSet(command));
				DataTable rowsExtra = Sql.GetSingleTable(Sql.ExecuteDataSet(command));


				if (rowsExtra.Rows.Count > 1)
				{
					ArgumentValidation.Fail(string.Format(
						"There are too many rows ({0}) in the Configuration table.  There should only be 1.  The data in the first row will be used.",
						rowsExtra.Rows.Count));


					configuration = ConfigurationPersistence.Instance.Read(conn, Sql.ReadInt(rows1.Rows[0], Schema.Configuration.ID));
				}
				else if (rowsExtra.Rows.Count == 0) // No rows exist in the Configuration table.
				{
					// With no row present, a default Configuration is saved and returned, which
					// initializes the table.
					SaveConfiguration(configuration); // Save the new configuration.
				}
				else
				{
					configuration = ConfigurationPersistence.Instance.Read(conn, Sql.ReadInt(rows1.Rows[0], Schema.Configuration.ID));
				}

			}

			return configuration;
		}

		public bool SaveConfiguration(Configuration configuration)
		{
			bool success = true;

			ArgumentValidation.CheckNull(configuration, "configuration");


			using (TransactionWrapper trans = Sql.GetTransaction())
			{
				using (ConnectionWrapper conn = Sql.GetConnection())
				{
					success &= ConfigurationPersistence.Instance.Save(conn, configuration);
				}

				if (success)
				{
					// Completed only when the save succeeds; otherwise the transaction is disposed
					// without completing.
					trans.Complete();
				}
			}

			return success;
		}



		#endregion
	}
}
