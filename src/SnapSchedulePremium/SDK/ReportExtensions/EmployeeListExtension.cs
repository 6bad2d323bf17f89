/*
 * Builds the data for an employee list report. GenerateReportDataSet calls GenerateReportData,
 * which reads the employees through the session and turns each one into a flat Record with
 * CreateRecord. Record.GenerateDataTable then turns the records into a typed table, and that table
 * is wrapped in a DataSet. Each table column has the same name as a Record field, though the
 * columns are not added in field order: EmployeeIsActive comes before EmployeeCode. No state is
 * kept between calls.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.ReportExtensions
{
    using System;
    using System.Collections.Generic;
    using System.Data;
    using System.Drawing;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.EmployeeInfo;
    using TORSATRA.Framework.SDK;
    using TORSATRA.Framework.SDK.Localization;

    public class EmployeeListExtension
    {
        /// <summary>
        /// One flat report row per employee. String fields start as empty strings, so any value
        /// left unset shows as blank text.
        /// </summary>
        public class Record
        {
            public int EmployeeID;
            public string EmployeeCode = string.Empty;
            public bool EmployeeIsActive;
            public string EmployeeName = string.Empty;
            public Image Picture;
            public string MailingAddress = string.Empty;
            public string EmailAddress = string.Empty;
            public string WorkPhone = string.Empty;
            public string HomePhone = string.Empty;
            public string MobilePhone = string.Empty;
            public string City = string.Empty;
            public string State = string.Empty;
            public string PostalCode = string.Empty;
            public string EmployeeHomeLocation = string.Empty;
            public int PositionID;
            public string PositionCode = string.Empty;
            public string Position = string.Empty;
            public int PositionDisplayOrder;
            public int TeamID;
            public string TeamCode = string.Empty;
            public string Team = string.Empty;
            public int TeamDisplayOrder;
            /// <summary>
            /// Both dates start at DateTime.MinValue and are copied to the table unchanged; this
            /// code never writes DBNull for them.
            /// </summary>
            public DateTime DateStarted = DateTime.MinValue;
            public DateTime DateTerminated = DateTime.MinValue;
            public decimal HourlyCost;
            public double DesiredWeeklyHours;
            public double MaxDailyHours;
            public double MinDailyHours;
            public double MaxWeeklyHours;
            public double MinWeeklyHours;
            public double MaxDailyOvertimeHours;
            public double MaxWeeklyOvertimeHours;
            public int MaxConsecutiveWorkDays;
            /// <summary>
            /// Holds localized Yes or No text, not a bool, so the report shows the word as is.
            /// </summary>
            public string IsOvertimeExempt = string.Empty;
            /// <summary>
            /// Skill short descriptions joined with ", " by CreateRecord.
            /// </summary>
            public string SkillList = string.Empty;

            /// <summary>
            /// Builds a typed table whose columns have the same names as the Record fields. The
            /// names used in the row assignments below must match these columns, or the assignment
            /// fails at run time. An empty list gives a table with all columns and no rows.
            /// </summary>
            public static DataTable GenerateDataTable( List<Record> records )
            {
                DataTable table = new DataTable();

                table.Columns.Add( "EmployeeID", typeof( System.Int32 ) );
                table.Columns.Add( "EmployeeIsActive", typeof( System.Boolean ) );
                table.Columns.Add( "EmployeeCode", typeof( System.String ) );
                table.Columns.Add( "EmployeeName", typeof( System.String ) );
                table.Columns.Add( "Picture", typeof( System.Drawing.Image ) );
                table.Columns.Add( "MailingAddress", typeof( System.String ) );
                table.Columns.Add( "EmailAddress", typeof( System.String ) );
                table.Columns.Add( "WorkPhone", typeof( System.String ) );
                table.Columns.Add( "HomePhone", typeof( System.String ) );
                table.Columns.Add( "MobilePhone", typeof( System.String ) );
                table.Columns.Add( "City", typeof( System.String ) );
                table.Columns.Add( "State", typeof( System.String ) );
                table.Columns.Add( "PostalCode", typeof( System.String ) );
                table.Columns.Add( "EmployeeHomeLocation", typeof( System.String ) );
                table.Columns.Add( "PositionID", typeof( System.Int32 ) );
                table.Columns.Add( "PositionCode", typeof( System.String ) );
                table.Columns.Add( "Position", typeof( System.String ) );
                table.Columns.Add( "PositionDisplayOrder", typeof( System.Int32 ) );
                table.Columns.Add( "TeamID", typeof( System.Int32 ) );
                table.Columns.Add( "TeamCode", typeof( System.String ) );
                table.Columns.Add( "Team", typeof( System.String ) );
                table.Columns.Add( "TeamDisplayOrder", typeof( System.Int32 ) );
                table.Columns.Add( "DateStarted", typeof( System.DateTime ) );
                table.Columns.Add( "DateTerminated", typeof( System.DateTime ) );
                table.Columns.Add( "HourlyCost", typeof( System.Decimal ) );
                table.Columns.Add( "DesiredWeeklyHours", typeof( System.Double ) );
                table.Columns.Add( "MaxDailyHours", typeof( System.Double ) );
                table.Columns.Add( "MinDailyHours", typeof( System.Double ) );
                table.Columns.Add( "MaxWeeklyHours", typeof( System.Double ) );
                table.Columns.Add( "MinWeeklyHours", typeof( System.Double ) );
                table.Columns.Add( "MaxDailyOvertimeHours", typeof( System.Double ) );
                table.Columns.Add( "MaxWeeklyOvertimeHours", typeof( System.Double ) );
                // This column is typed Double while the field is an int, so the row stores the
                // converted value, for example 6 becomes 6.0.
                table.Columns.Add( "MaxConsecutiveWorkDays", typeof( System.Double ) );
                table.Columns.Add( "IsOvertimeExempt", typeof( System.String ) );
                table.Columns.Add( "SkillList", typeof( System.String ) );

                foreach( Record each in records )
                {
                    // NewRow gives a row with this table's columns, but the row is not in the
                    // table until Rows.Add below.
                    DataRow row = table.NewRow();

                    row[ "EmployeeID" ] = each.EmployeeID;
                    row[ "EmployeeIsActive" ] = each.EmployeeIsActive;
                    row[ "EmployeeCode" ] = each.EmployeeCode;
                    row[ "EmployeeName" ] = each.EmployeeName;
                    row[ "Picture" ] = each.Picture;
                    row[ "MailingAddress" ] = each.MailingAddress;
                    row[ "EmailAddress" ] = each.EmailAddress;
                    row[ "WorkPhone" ] = each.WorkPhone;
                    row[ "HomePhone" ] = each.HomePhone;
                    row[ "MobilePhone" ] = each.MobilePhone;
                    row[ "City" ] = each.City;
                    row[ "State" ] = each.State;
                    row[ "PostalCode" ] = each.PostalCode;
                    row[ "EmployeeHomeLocation" ] = each.EmployeeHomeLocation;
                    row[ "PositionID" ] = each.PositionID;
                    row[ "PositionCode" ] = each.PositionCode;
                    row[ "Position" ] = each.Position;
                    row[ "PositionDisplayOrder" ] = each.PositionDisplayOrder;
                    row[ "TeamID" ] = each.TeamID;
                    row[ "TeamCode" ] = each.TeamCode;
                    row[ "Team" ] = each.Team;
                    row[ "TeamDisplayOrder" ] = each.TeamDisplayOrder;
                    row[ "DateStarted" ] = each.DateStarted;
                    row[ "DateTerminated" ] = each.DateTerminated;
                    row[ "HourlyCost" ] = each.HourlyCost;
                    row[ "DesiredWeeklyHours" ] = each.DesiredWeeklyHours;
                    row[ "MaxDailyHours" ] = each.MaxDailyHours;
                    row[ "MinDailyHours" ] = each.MinDailyHours;
                    row[ "MaxWeeklyHours" ] = each.MaxWeeklyHours;
                    row[ "MinWeeklyHours" ] = each.MinWeeklyHours;
                    row[ "MaxDailyOvertimeHours" ] = each.MaxDailyOvertimeHours;
                    row[ "MaxWeeklyOvertimeHours" ] = each.MaxWeeklyOvertimeHours;
                    row[ "MaxConsecutiveWorkDays" ] = each.MaxConsecutiveWorkDays;
                    row[ "IsOvertimeExempt" ] = each.IsOvertimeExempt;
                    row[ "SkillList" ] = each.SkillList;

                    // Rows are added in list order, so the table keeps the order in which the
                    // employees were read.
                    table.Rows.Add( row );
                }

                return table;
            }
        }

        /// <summary>
        /// Copies one employee into a Record. Contact details come from ContactInfo, the picture
        /// from PictureInfo, and position and team codes come from their ShortDescription. Duration
        /// limits are turned into hour numbers with Formatter.DurationToHours, so the report holds
        /// plain numbers rather than durations.
        /// </summary>
        private Record CreateRecord( Employee employee )
        {
            Record record = new Record();

            // Employee
            record.EmployeeID = employee.ID;
            record.EmployeeIsActive = employee.IsActive;
            record.EmployeeCode = employee.Code;
            record.EmployeeName = employee.Name;
            record.Picture = employee.PictureInfo.Picture;
            record.MailingAddress = employee.ContactInfo.MailingAddress;
            record.EmailAddress = employee.ContactInfo.EmailAddress;
            record.WorkPhone = employee.ContactInfo.WorkPhone;
            record.HomePhone = employee.ContactInfo.HomePhone;
            record.MobilePhone = employee.ContactInfo.MobilePhone;
            record.City = employee.ContactInfo.City;
            record.State = employee.ContactInfo.State;
            record.PostalCode = employee.ContactInfo.PostalCode;
            record.EmployeeHomeLocation = employee.HomeLocationDescription;

            // Position
            record.PositionID = employee.Position.ID;
            // The code columns take the short description and the name columns take the full
            // description.
            record.PositionCode = employee.Position.ShortDescription;
            record.Position = employee.Position.Description;
            record.PositionDisplayOrder = employee.Position.DisplayOrder;

            // Team
            record.TeamID = employee.Team.ID;
            record.TeamCode = employee.Team.ShortDescription;
            record.Team = employee.Team.Description;
            record.TeamDisplayOrder = employee.Team.DisplayOrder;

            record.DateStarted = employee.DateStarted;
            record.DateTerminated = employee.DateTerminated;
            record.HourlyCost = employee.HourlyCost;
            // The seven duration fields each pass through the same conversion, so all hour columns
            // use one unit.
            record.DesiredWeeklyHours = Formatter.DurationToHours( employee.DesiredWorkWeekDuration );
            record.MaxDailyHours = Formatter.DurationToHours( employee.MaxWorkDurationPerDay );
            record.MinDailyHours = Formatter.DurationToHours( employee.MinWorkDurationPerDay );
            record.MaxWeeklyHours = Formatter.DurationToHours( employee.MaxWorkDurationPerWeek );
            record.MinWeeklyHours = Formatter.DurationToHours( employee.MinWorkDurationPerWeek );
            record.MaxDailyOvertimeHours = Formatter.DurationToHours( employee.MaxOvertimeDurationPerDay );
            record.MaxWeeklyOvertimeHours = Formatter.DurationToHours( employee.MaxOvertimeDurationPerWeek );
            record.MaxConsecutiveWorkDays = employee.MaxConsecutiveWorkDays;
            // Localized here, so the report does not translate the value itself.
            record.IsOvertimeExempt = employee.IsOvertimeExempt ? Localizer.Localize( "Yes" ) : Localizer.Localize( "No" );

            // The separator is added before every skill except the first. Skills with short
            // descriptions "RN" and "CPR" give "RN, CPR", and an employee with no skills gets an
            // empty string. The order follows the EmployeeSkills enumeration.
            string skillList = string.Empty;

            foreach( EmployeeSkill employeeskill in employee.EmployeeSkills )
            {
                if( skillList != string.Empty )
                {
                    skillList += ", ";
                }

                skillList += employeeskill.Skill.ShortDescription;
            }

            record.SkillList = skillList;

            return record;
        }

        /// <summary>
        /// Entry point for the report: starts with an empty list, fills it, and returns a DataSet
        /// with one table. No table name is set.
        /// </summary>
        public DataSet GenerateReportDataSet( Session session )
        {
            List<Record> records = new List<Record>();

            GenerateReportData( session, ref records );

            DataTable table = EmployeeListExtension.Record.GenerateDataTable( records );

            // The collection initializer calls Tables.Add with the built table.
            return new DataSet() { Tables = { table } };
        }

        /// <summary>
        /// Appends one record per employee, in the order ReadEmployees returns them. Records
        /// already in the caller's list are kept, so the list can gather rows from several calls.
        /// </summary>
        public void GenerateReportData( Session session, ref List<Record> records )
        {
            List<Employee> employees = session.EmployeeDataManager.ReadEmployees( true );

            foreach( Employee employee in employees )
            {
                records.Add( CreateRecord( employee ) );
            }
        }
    }
}
