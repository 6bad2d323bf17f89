/*
 * Holds one editable Definition record (an id, a category id, an active flag, a display order, a
 * description, a short code, four free text values, an ARGB color, two timestamps and a row
 * version) and tracks edits through the IsDirty flag kept by BaseEntity. Each property setter
 * raises that flag only when the new value differs, and every constructor and both copy methods
 * clear it as their last step, so a freshly built object starts clean. The color is kept as an int
 * and can be drawn as a small bordered swatch image. Nested enums, each paired with static
 * converters, translate between enum values and short text codes. For unknown input the converters
 * report through ArgumentValidation and then return a fixed fallback if that call returns.
 */
using System;
using System.Drawing;
using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
    /// <summary>
    /// Dirty state lives in BaseEntity. Setters here write base.IsDirty directly, and the IsDirty
    /// override near the end only reads it back.
    /// </summary>
    public class Definition : BaseEntity
    {
        #region Fields

        //   Uniquely identifies a single Definition.
        private int id;

        //   DefinitionCategory
        private int definitionCategoryID;

        /// <summary>
        /// The initializer and the parameterless constructor both set this to true, so an entry is
        /// active unless a caller says otherwise.
        /// </summary>
        private bool isActive = true;

        private string description = string.Empty;

        private int displayOrder;

        private string shortDescription = string.Empty;
        private string value1 = string.Empty;
        private string value2 = string.Empty;
        private string value3 = string.Empty;
        private string value4 = string.Empty;
        /// <summary>
        /// 0 is the ARGB value of Color.Empty. CreateImage() treats 0 as "no color" and falls back
        /// to the window system color.
        /// </summary>
        private int colorValue;

        private DateTime dateCreated = DateTime.Now;

        private DateTime lastUpdated = DateTime.Now;

        /// <summary>
        /// Starts as null. The DBRowVersion setter compares arrays by reference, not by content.
        /// </summary>
        private byte[] dBRowVersion;

        #endregion

        #region Color

        public Color Color
        {
            // Rebuilds a Color from the stored int on each read. FromArgb(0) gives transparent
            // black, which is a different Color from Color.Empty even though both have ARGB value
            // 0.
            get { return Color.FromArgb(colorValue); }
            // Goes through the ColorValue property so the dirty flag is raised. For example,
            // Color.Red stores ToArgb() = unchecked 0xFFFF0000, which is -65536.
            set { ColorValue = value.ToArgb(); }
        }

        /// <summary>
        /// Draws a 16x16 swatch filled with the given color and outlined in black. It needs no
        /// instance, so any color can be drawn.
        /// </summary>
        public static Image CreateImage(Color backgroundColor)
        {
            // The 32-bit ARGB format keeps the alpha channel, so a translucent backgroundColor
            // stays translucent in the image.
            Bitmap bitmap = new Bitmap(16, 16, System.Drawing.Imaging.PixelFormat.Format32bppArgb);
            Graphics g = Graphics.FromImage(bitmap);

            Rectangle rect = new Rectangle(0, 0, 16, 16);
            using (SolidBrush solid = new SolidBrush(backgroundColor))
            {
                g.FillRectangle(solid, rect);
                // DrawRectangle outlines out to x+Width and y+Height. Shrinking to 15x15 puts the
                // border on pixels 0 through 15, the last row and column inside the 16x16 bitmap.
                // Without this the right and bottom edges would fall outside and not be drawn.
                rect.Width -= 1;
                rect.Height -= 1;
                g.DrawRectangle(Pens.Black, rect);
            }

            return bitmap;
        }

        /// <summary>
        /// Chooses the fill for this entry and then calls the static overload to draw it.
        /// </summary>
        public Image CreateImage()
        {
            // Color.Empty.ToArgb() is 0. So an entry whose color was never set, or was set to ARGB
            // 0, is drawn in SystemColors.Window and not as transparent black.
            if (ColorValue == Color.Empty.ToArgb())
            {
                return CreateImage(SystemColors.Window);
            }
            else
            {
                return CreateImage(this.Color);
            }
        }

        #endregion

        #region Conversion

        #region ValueFormat

        /// <summary>
        /// The numbers are written out, so each member keeps its integer value even if members are
        /// reordered.
        /// </summary>
        public enum ValueFormat
        {
            None = 0,
            Integer = 1,
            Double = 2,
            Percent = 3,
            TimeLong = 4,
            TimeShort = 5
        }

        /// <summary>
        /// Matching is exact and case-sensitive: "INT" gives Integer, but "int" or " INT" falls to
        /// the default branch. A null string matches no case and also goes to the default branch.
        /// </summary>
        public static ValueFormat ShortDescriptionToValueFormat(string shortDescription)
        {
            switch (shortDescription)
            {
                case "NONE":
                    return ValueFormat.None;
                case "INT":
                    return ValueFormat.Integer;
                case "DBL":
                    return ValueFormat.Double;
                case "PERC":
                    return ValueFormat.Percent;
                case "TIML":
                    return ValueFormat.TimeLong;
                case "TIMS":
                    return ValueFormat.TimeShort;
                default:
                    // If ArgumentValidation.Fail returns, None is the fallback, the same result a
                    // literal "NONE" gives.
                    ArgumentValidation.Fail(string.Format("Unknown ValueFormat [{0}]", shortDescription));
                    return ValueFormat.None;
            }
        }

        /// <summary>
        /// The inverse of ShortDescriptionToValueFormat. For each of the six members, converting to
        /// a code and back gives the same member.
        /// </summary>
        public static string ValueFormatToShortDescription(ValueFormat resultFormat)
        {
            switch (resultFormat)
            {
                case ValueFormat.None:
                    return "NONE";
                case ValueFormat.Integer:
                    return "INT";
                case ValueFormat.Double:
                    return "DBL";
                case ValueFormat.Percent:
                    return "PERC";
                case ValueFormat.TimeLong:
                    return "TIML";
                case ValueFormat.TimeShort:
                    return "TIMS";
                default:
                    // Only reached by an integer cast to ValueFormat that matches no member, for
                    // example (ValueFormat)9. If the call returns, the code is an empty string.
                    ArgumentValidation.UnexpectedEnum(typeof(ValueFormat), resultFormat);
                    return string.Empty;
            }
        }

        #endregion

        #region ComputedVariable

        /// <summary>
        /// Names of the arithmetic functions a computed variable can use. Each has a fixed integer
        /// value, 0 through 6.
        /// </summary>
        public enum ComputedFunction
        {
            None = 0,
            Add = 1,
            Subtract = 2,
            SubtractInverse = 3,
            Multiply = 4,
            Divide = 5,
            DivideInverse = 6
        }

        /// <summary>
        /// Codes are one or two letters and are matched whole, not by prefix, so "SI" gives
        /// SubtractInverse and never Subtract. A code is unique only within this mapping: "M" means
        /// Multiply here but Male in ShortDescriptionToGender.
        /// </summary>
        public static ComputedFunction ShortDescriptionToComputedFunction(string shortDescription)
        {
            switch (shortDescription)
            {
                case "N":
                    return ComputedFunction.None;
                case "A":
                    return ComputedFunction.Add;
                case "S":
                    return ComputedFunction.Subtract;
                case "SI":
                    return ComputedFunction.SubtractInverse;
                case "M":
                    return ComputedFunction.Multiply;
                case "D":
                    return ComputedFunction.Divide;
                case "DI":
                    return ComputedFunction.DivideInverse;
                default:
                    // If Fail returns, None comes back, so an unknown code behaves like "N".
                    ArgumentValidation.Fail(string.Format("Unknown ComputedFunction [{0}]", shortDescription));
                    return ComputedFunction.None;
            }
        }

        /// <summary>
        /// Produces the codes that ShortDescriptionToComputedFunction reads. Add becomes "A" and
        /// back again.
        /// </summary>
        public static string ComputedFunctionToShortDescription(ComputedFunction dataFeedFunction)
        {
            switch (dataFeedFunction)
            {
                case ComputedFunction.None:
                    return "N";
                case ComputedFunction.Add:
                    return "A";
                case ComputedFunction.Subtract:
                    return "S";
                case ComputedFunction.SubtractInverse:
                    return "SI";
                case ComputedFunction.Multiply:
                    return "M";
                case ComputedFunction.Divide:
                    return "D";
                case ComputedFunction.DivideInverse:
                    return "DI";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(ComputedFunction), dataFeedFunction);
                    return string.Empty;
            }
        }

        #endregion

        #region AggregateVariable

        /// <summary>
        /// Totals that can be gathered over shifts. The enum starts at 0 with ShiftAssignmentCount.
        /// </summary>
        public enum AggregateVariable
        {
            ShiftAssignmentCount = 0,
            ShiftOnCallCount = 1,
            ShiftDurationTotal = 2,
            ShiftBreakTotal = 3
        }

        /// <summary>
        /// "CNT", "ONC", "DUR" and "BRK" are the only accepted codes.
        /// </summary>
        public static AggregateVariable ShortDescriptionToAggregateVariable(string shortDescription)
        {
            switch (shortDescription)
            {
                case "CNT":
                    return AggregateVariable.ShiftAssignmentCount;
                case "ONC":
                    return AggregateVariable.ShiftOnCallCount;
                case "DUR":
                    return AggregateVariable.ShiftDurationTotal;
                case "BRK":
                    return AggregateVariable.ShiftBreakTotal;
                default:
                    ArgumentValidation.Fail(string.Format("Unknown AggregateVariable [{0}]", shortDescription));
                    // The fallback is ShiftAssignmentCount, member 0, the same result "CNT" gives.
                    return AggregateVariable.ShiftAssignmentCount;
            }
        }

        /// <summary>
        /// Writes the three-letter code for each of the four members. Feeding the result back into
        /// ShortDescriptionToAggregateVariable returns the same member.
        /// </summary>
        public static string AggregateVariableToShortDescription(AggregateVariable aggregateVariable)
        {
            switch (aggregateVariable)
            {
                case AggregateVariable.ShiftAssignmentCount:
                    return "CNT";
                case AggregateVariable.ShiftOnCallCount:
                    return "ONC";
                case AggregateVariable.ShiftDurationTotal:
                    return "DUR";
                case AggregateVariable.ShiftBreakTotal:
                    return "BRK";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(AggregateVariable), aggregateVariable);
                    return string.Empty;
            }
        }

        #endregion

        #region Gender

        /// <summary>
        /// Female is 0, so default(Gender) is Female, not Unknown.
        /// </summary>
        public enum Gender
        {
            Female = 0,
            Male = 1,
            Unknown = 2
        }

        /// <summary>
        /// "U" and the empty string both give Unknown, so a blank code is accepted without a
        /// report. A null string does not match "" and goes to the default branch.
        /// </summary>
        public static Gender ShortDescriptionToGender(string shortDescription)
        {
            switch (shortDescription)
            {
                case "M":
                    return Gender.Male;
                case "F":
                    return Gender.Female;
                case "U":
                case "":
                    return Gender.Unknown;
                default:
                    ArgumentValidation.Fail(string.Format("Unknown GenderType [{0}]", shortDescription));
                    // If the report call returns, an unrecognised code is also read as Unknown.
                    return Gender.Unknown;
            }
        }

        #endregion

        #region ToDoStatus

        /// <summary>
        /// Open is 0, the default value, and it is also the fallback when the code is unknown.
        /// </summary>
        public enum ToDoStatus
        {
            Open = 0,
            Completed = 1,
            Postponed = 2
        }

        /// <summary>
        /// Accepts exactly "OP", "CP" and "PP". Any other text, including the empty string, reaches
        /// the default branch.
        /// </summary>
        public static ToDoStatus ShortDescriptionToToDoStatus(string shortDescription)
        {
            switch (shortDescription)
            {
                case "OP":
                    return ToDoStatus.Open;
                case "CP":
                    return ToDoStatus.Completed;
                case "PP":
                    return ToDoStatus.Postponed;
                default:
                    ArgumentValidation.Fail(
                        string.Format("Invalid short description [{0}] for ToDoStatus.", shortDescription));
                        return ToDoStatus.Open;
            }
        }

        /// <summary>
        /// Writes the two-letter code that ShortDescriptionToToDoStatus reads back, for example
        /// Postponed becomes "PP".
        /// </summary>
        public static string ToDoStatusToShortDescription(ToDoStatus toDoStatus)
        {
            switch (toDoStatus)
            {
                case ToDoStatus.Open:
                    return "OP";
                case ToDoStatus.Completed:
                    return "CP";
                case ToDoStatus.Postponed:
                    return "PP";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(ToDoStatus), toDoStatus);
                    return string.Empty;
            }
        }

        #endregion

        #region ToDoType

        /// <summary>
        /// One member, UserDefined, with value 0.
        /// </summary>
        public enum ToDoType
        {
            UserDefined = 0
        }

        /// <summary>
        /// "UD" and the empty string give UserDefined. The fallback after a report is also
        /// UserDefined, so when Fail returns every input gives the same member.
        /// </summary>
        public static ToDoType ShortDescriptionToToDoType(string shortDescription)
        {
            switch (shortDescription)
            {
                case "UD":
                case "":
                    return ToDoType.UserDefined;
                default:
                    ArgumentValidation.Fail(
                        string.Format("Invalid short description [{0}] for ToDoType.", shortDescription));
                        return ToDoType.UserDefined;
            }
        }

        /// <summary>
        /// Always writes "UD" for UserDefined. An empty code read in by ShortDescriptionToToDoType
        /// therefore comes back as "UD" after a round trip.
        /// </summary>
        public static string ToDoTypeToShortDescription(ToDoType toDoType)
        {
            switch (toDoType)
            {
                case ToDoType.UserDefined:
                    return "UD";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(ToDoType), toDoType);
                    return string.Empty;
            }
        }

        #endregion

        #region TemplateType

        /// <summary>
        /// Three kinds of template, numbered 0 through 2.
        /// </summary>
        public enum TemplateType
        {
            Report = 0,
            Invoice = 1,
            Statement = 2
        }

        /// <summary>
        /// Report becomes "RPT", Invoice becomes "INV", and Statement becomes "STM".
        /// </summary>
        public static string TemplateTypeToShortDescription(TemplateType templateType)
        {
            switch (templateType)
            {
                case TemplateType.Report:
                    return "RPT";
                case TemplateType.Invoice:
                    return "INV";
                case TemplateType.Statement:
                    return "STM";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(TemplateType), templateType);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Inverse of TemplateTypeToShortDescription. On an unknown code it reports and then
        /// returns Report, member 0.
        /// </summary>
        public static TemplateType ShortDescriptionToTemplateType(string shortDescription)
        {
            switch (shortDescription)
            {
                case "RPT":
                    return TemplateType.Report;
                case "INV":
                    return TemplateType.Invoice;
                case "STM":
                    return TemplateType.Statement;
                default:
                    ArgumentValidation.Fail(
                        string.Format("Invalid short description [{0}] for TemplateType.", shortDescription));
                    return TemplateType.Report;
            }
        }

        #endregion

        #region ExternalSourceType

        /// <summary>
        /// Sources outside the program that records can come from, numbered 0 through 12.
        /// </summary>
        public enum ExternalSourceType
        {
            SBA = 0,
            Quickbooks = 1,
            GoogleCalendar = 2,
            OutlookContacts = 3,
            OutlookEmail = 4,
            OutlookCalendar = 5,
            ExcelImport = 6,
            ExcelEmployeeImport = 7,
            ExcelShiftImport = 8,
            ExcelTaskImport = 9,
            ExcelLocationImport = 10,
            ExcelDataBankTransactionImport = 11,
            ExcelEmployeeSkillExpirationImport = 12
        }

        /// <summary>
        /// Maps members to codes made of upper-case segments joined by underscores. A member with
        /// no case here reaches the default branch and reports through UnexpectedEnum.
        /// </summary>
        public static string ExternalSourceTypeToShortDescription(ExternalSourceType externalSourceType)
        {
            switch (externalSourceType)
            {
                case ExternalSourceType.SBA:
                    return "SBA";
                case ExternalSourceType.Quickbooks:
                    return "QB";
                case ExternalSourceType.GoogleCalendar:
                    return "GOO_CAL";
                case ExternalSourceType.OutlookContacts:
                    return "OUT_CNT";
                case ExternalSourceType.OutlookEmail:
                    return "OUT_EML";
                case ExternalSourceType.OutlookCalendar:
                    return "OUT_CAL";
                case ExternalSourceType.ExcelImport:
                    return "EXL_IMP";
                case ExternalSourceType.ExcelEmployeeImport:
                    return "EXL_EMP_IMP";
                case ExternalSourceType.ExcelEmployeeSkillExpirationImport:
                    return "EXL_ESE_IMP";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(ExternalSourceType), externalSourceType);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Matches the whole string, so "EXL_IMP" and "EXL_EMP_IMP" stay distinct even though they
        /// share a prefix.
        /// </summary>
        public static ExternalSourceType ShortDescriptionToExternalSourceType(string shortDescription)
        {
            switch (shortDescription)
            {
                case "SBA":
                    return ExternalSourceType.SBA;
                case "QB":
                    return ExternalSourceType.Quickbooks;
                case "GOO_CAL":
                    return ExternalSourceType.GoogleCalendar;
                case "OUT_CNT":
                    return ExternalSourceType.OutlookContacts;
                case "OUT_EML":
                    return ExternalSourceType.OutlookEmail;
                case "OUT_CAL":
                    return ExternalSourceType.OutlookCalendar;
                case "EXL_IMP":
                    return ExternalSourceType.ExcelImport;
                case "EXL_EMP_IMP":
                    return ExternalSourceType.ExcelEmployeeImport;
                case "EXL_ESE_IMP":
                    return ExternalSourceType.ExcelEmployeeSkillExpirationImport;
                default:
                    ArgumentValidation.Fail(
                        string.Format("Invalid short description [{0}] for ExternalSourceType.", shortDescription));
                    // The fallback after a report is SBA, member 0.
                    return ExternalSourceType.SBA;
            }
        }

        #endregion

        #region SynchronizationEntityType

        /// <summary>
        /// Kinds of record that take part in synchronization, numbered 0 through 3.
        /// </summary>
        public enum SynchronizationEntityType
        {
            Employee = 0,
            ShiftAssignment = 1,
            IncomingCommunication = 2,
            OutgoingCommunication = 3
        }

        /// <summary>
        /// Employee becomes "EMP", ShiftAssignment becomes "ASSG", and the two communication
        /// directions become "CCI" and "CCO".
        /// </summary>
        public static string SynchronizationEntityTypeToShortDescription(
            SynchronizationEntityType synchronizationEntityType)
        {
            switch (synchronizationEntityType)
            {
                case SynchronizationEntityType.Employee:
                    return "EMP";
                case SynchronizationEntityType.ShiftAssignment:
                    return "ASSG";
                case SynchronizationEntityType.IncomingCommunication:
                    return "CCI";
                case SynchronizationEntityType.OutgoingCommunication:
                    return "CCO";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(SynchronizationEntityType), synchronizationEntityType);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Inverse of SynchronizationEntityTypeToShortDescription. An unknown code falls back to
        /// Employee after the report.
        /// </summary>
        public static SynchronizationEntityType ShortDescriptionToSynchronizationEntityType(
            string shortDescription)
        {
            switch (shortDescription)
            {
                case "EMP":
                    return SynchronizationEntityType.Employee;
                case "ASSG":
                    return SynchronizationEntityType.ShiftAssignment;
                case "CCI":
                    return SynchronizationEntityType.IncomingCommunication;
                case "CCO":
                    return SynchronizationEntityType.OutgoingCommunication;
                default:
                    ArgumentValidation.Fail(
                        string.Format("Invalid short description [{0}] for SynchronizationEntityType.",
                        shortDescription));
                    return SynchronizationEntityType.Employee;
            }
        }

        #endregion

        #region SynchronizationAction

        /// <summary>
        /// Each member pairs a direction (local or remote) with a copy, create or delete step.
        /// </summary>
        public enum SynchronizationAction
        {
            CopyLocalToRemote = 0,
            CopyRemoteToLocal = 1,
            CreateRemote = 2,
            CreateLocal = 3,
            DeleteRemote = 4,
            DeleteLocal = 5
        }

        /// <summary>
        /// The order of the cases does not follow the numeric order of the enum. That has no
        /// effect, because a switch matches by value.
        /// </summary>
        public static string SynchronizationActionToShortDescription(
            SynchronizationAction synchronizationAction)
        {
            switch (synchronizationAction)
            {
                case SynchronizationAction.CopyLocalToRemote:
                    return "L2R";
                case SynchronizationAction.CopyRemoteToLocal:
                    return "R2L";
                // The codes put the operation letter first and the side second, so CreateLocal is
                // "CL" and DeleteRemote is "DR".
                case SynchronizationAction.CreateLocal:
                    return "CL";
                case SynchronizationAction.CreateRemote:
                    return "CR";
                case SynchronizationAction.DeleteLocal:
                    return "DL";
                case SynchronizationAction.DeleteRemote:
                    return "DR";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(SynchronizationAction), synchronizationAction);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Inverse of SynchronizationActionToShortDescription. "L2R" and "R2L" contain a digit and
        /// must match exactly.
        /// </summary>
        public static SynchronizationAction ShortDescriptionToSynchronizationAction(string shortDescription)
        {
            switch (shortDescription)
            {
                case "L2R":
                    return SynchronizationAction.CopyLocalToRemote;
                case "R2L":
                    return SynchronizationAction.CopyRemoteToLocal;
                case "CL":
                    return SynchronizationAction.CreateLocal;
                case "CR":
                    return SynchronizationAction.CreateRemote;
                case "DL":
                    return SynchronizationAction.DeleteLocal;
                case "DR":
                    return SynchronizationAction.DeleteRemote;
                default:
                    ArgumentValidation.Fail(
                        string.Format("Invalid short description [{0}] for SynchronizationAction.",
                        shortDescription));
                    // The fallback after a report is CopyLocalToRemote, member 0.
                    return SynchronizationAction.CopyLocalToRemote;
            }
        }

        #endregion

        #region CommunicationType

        /// <summary>
        /// Channels a communication can use, numbered 0 through 4, with Other as a catch-all
        /// member.
        /// </summary>
        public enum CommunicationType
        {
            Mail = 0,
            Email = 1,
            Phone = 2,
            Fax = 3,
            Other = 4
        }

        /// <summary>
        /// Every member maps to a three-letter upper-case code, for example Phone becomes "PHN".
        /// </summary>
        public static string CommunicationTypeToShortDescription(CommunicationType communicationType)
        {
            switch (communicationType)
            {
                case CommunicationType.Mail:
                    return "MAL";
                case CommunicationType.Email:
                    return "EML";
                case CommunicationType.Phone:
                    return "PHN";
                case CommunicationType.Fax:
                    return "FAX";
                case CommunicationType.Other:
                    return "OTH";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(CommunicationType), communicationType);
                    return string.Empty;
            }
        }

        /// <summary>
        /// Inverse of CommunicationTypeToShortDescription. An unknown code falls back to Mail,
        /// member 0, after the report.
        /// </summary>
        public static CommunicationType ShortDescriptionToCommunicationType(string shortDescription)
        {
            switch (shortDescription)
            {
                case "MAL":
                    return CommunicationType.Mail;
                case "EML":
                    return CommunicationType.Email;
                case "PHN":
                    return CommunicationType.Phone;
                case "FAX":
                    return CommunicationType.Fax;
                case "OTH":
                    return CommunicationType.Other;
                default:
                    ArgumentValidation.Fail(
                        string.Format("Invalid short description [{0}] for CommunicationType.", shortDescription));
                    return CommunicationType.Mail;
            }
        }

        #endregion

        #region FilterType

        /// <summary>
        /// Says what kind of record a filter applies to: Employee is 0, Shift is 1.
        /// </summary>
        public enum FilterType
        {
            Employee = 0,
            Shift = 1
        }

        /// <summary>
        /// Only "EM" and "SH" are accepted, and they are case-sensitive.
        /// </summary>
        public static FilterType ShortDescriptionToFilterType(string shortDescription)
        {
            switch (shortDescription)
            {
                case "EM":
                    return FilterType.Employee;
                case "SH":
                    return FilterType.Shift;
                default:
                    ArgumentValidation.Fail(string.Format("Unknown FilterTyle [{0}]", shortDescription));
                    return FilterType.Employee;
            }
        }

        /// <summary>
        /// Writes "EM" or "SH". The result goes back through ShortDescriptionToFilterType to the
        /// same member.
        /// </summary>
        public static string FilterTypeToShortDescription(FilterType filterType)
        {
            switch (filterType)
            {
                case FilterType.Employee:
                    return "EM";
                case FilterType.Shift:
                    return "SH";
                default:
                    ArgumentValidation.UnexpectedEnum(typeof(FilterType), filterType);
                    return string.Empty;
            }
        }

        #endregion

        #endregion

        #region Constructors

        /// <summary>
        /// Resets every field explicitly, even though the field initializers already gave the same
        /// values. DateTime.Now is read twice, so the two timestamps can differ by a tick.
        /// </summary>
        public Definition()
        {
            id = 0;
            definitionCategoryID = 0;
            isActive = true;
            displayOrder = 0;
            description = string.Empty;
            shortDescription = string.Empty;
            value1 = string.Empty;
            value2 = string.Empty;
            value3 = string.Empty;
            value4 = string.Empty;
            colorValue = 0;
            dateCreated = DateTime.Now;
            lastUpdated = DateTime.Now;
            dBRowVersion = null;

            // SetDefaults runs before the flag is cleared, so whatever it assigns does not leave
            // the new object marked dirty.
            SetDefaults();
            base.IsDirty = false;
        }

        /// <summary>
        /// Chains to this(), so defaults and SetDefaults come first. The id is then written to the
        /// field directly, bypassing the ID setter, and the flag is cleared again.
        /// </summary>
        public Definition(int id)
            : this()
        {
            this.id = id;
            base.IsDirty = false;
        }

        /// <summary>
        /// Takes every field. The this() chain runs first, so each parameter overwrites the default
        /// or SetDefaults value. Null strings are stored as given, and the row-version array is
        /// kept by reference.
        /// </summary>
        public Definition(
            int id,
            int definitionCategoryID,
            bool isActive,
            int displayOrder,
            string description,
            string shortDescription,
            string value1,
            string value2,
            string value3,
            string value4,
            int colorValue,
            DateTime dateCreated,
            DateTime lastUpdated,
            byte[] dBRowVersion)
            : this()
        {
            // These assignments write fields, not properties, so they never touch the dirty flag.
            this.id = id;
            this.definitionCategoryID = definitionCategoryID;
            this.isActive = isActive;
            this.displayOrder = displayOrder;
            this.description = description;
            this.shortDescription = shortDescription;
            this.value1 = value1;
            this.value2 = value2;
            this.value3 = value3;
            this.value4 = value4;
            this.colorValue = colorValue;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;
            this.dBRowVersion = dBRowVersion;

            base.IsDirty = false;
        }

        #endregion

        #region Clone

        /// <summary>
        /// Copies every field into a new object, including ID, so the copy stands for the same
        /// record. DBRowVersion is an array, so the original and the copy share one array instance.
        /// </summary>
        public Definition Clone()
        {
            // Starting from new Definition() runs SetDefaults. Every field it might set is then
            // overwritten by the assignments below.
            Definition item = new Definition();
            item.ID = id;
            item.DefinitionCategoryID = definitionCategoryID;
            item.IsActive = isActive;
            item.DisplayOrder = displayOrder;
            item.Description = description;
            item.ShortDescription = shortDescription;
            item.Value1 = value1;
            item.Value2 = value2;
            item.Value3 = value3;
            item.Value4 = value4;
            item.ColorValue = colorValue;
            item.DateCreated = dateCreated;
            item.LastUpdated = lastUpdated;
            item.DBRowVersion = dBRowVersion;
            // Each property assignment above that changed a value raised the flag, so it is
            // cleared here to hand back a clean copy. IsDirty overrides only the getter, so this
            // assignment reaches BaseEntity's setter.
            item.IsDirty = false;

            return item;
        }

        /// <summary>
        /// Like Clone, but with ID 0, so the copy is not tied to this record's id. The category,
        /// texts, color, both dates and the row-version reference are still carried over.
        /// </summary>
        public Definition CopyNew()
        {
            Definition item = new Definition();
            // The new object already has id 0, so this setter sees no change and does not raise
            // the flag.
            item.ID = 0;
            item.DefinitionCategoryID = definitionCategoryID;
            item.IsActive = isActive;
            item.DisplayOrder = displayOrder;
            item.Description = description;
            item.ShortDescription = shortDescription;
            item.Value1 = value1;
            item.Value2 = value2;
            item.Value3 = value3;
            item.Value4 = value4;
            item.ColorValue = colorValue;
            item.DateCreated = dateCreated;
            item.LastUpdated = lastUpdated;
            item.DBRowVersion = dBRowVersion;
            // Cleared for the same reason as in Clone: the setters above may have raised the flag.
            item.IsDirty = false;

            return item;
        }

        #endregion

        #region Properties

        /// <summary>
        /// This and each property below follow one pattern: store the value and raise the dirty
        /// flag only when the value differs. Reassigning the current value leaves the flag as it
        /// was.
        /// </summary>
        public int ID
        {
            get { return id; }
            set
            {
                // With the equality check, an edit that restores the same number, for example from
                // 5 to 5, does not count as a change.
                if (id != value)
                {
                    id = value;
                    base.IsDirty = true;
                }
            }
        }

        public int DefinitionCategoryID
        {
            get { return definitionCategoryID; }
            set
            {
                if (definitionCategoryID != value)
                {
                    definitionCategoryID = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Changing the active state, for example from true to false, counts as an edit and raises
        /// the flag.
        /// </summary>
        public bool IsActive
        {
            get { return isActive; }
            set
            {
                if (isActive != value)
                {
                    isActive = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Sets the numeric display position of the entry, for example 3. Only a different number
        /// raises the flag.
        /// </summary>
        public int DisplayOrder
        {
            get { return displayOrder; }
            set
            {
                if (displayOrder != value)
                {
                    displayOrder = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Description
        {
            get { return description; }
            set
            {
                // String != compares content, so assigning equal text from another string instance
                // does not mark the object dirty. A switch between null and "" does mark it,
                // because they are not equal.
                if (description != value)
                {
                    description = value;
                    base.IsDirty = true;
                }
            }
        }

        public string ShortDescription
        {
            get { return shortDescription; }
            set
            {
                // Compared by content in the same way as Description. The static converters above
                // match against text of this kind exactly.
                if (shortDescription != value)
                {
                    shortDescription = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Value1 through Value4 are free text with no format enforced here. Each raises the flag
        /// only when its text changes.
        /// </summary>
        public string Value1
        {
            get { return value1; }
            set
            {
                if (value1 != value)
                {
                    value1 = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Value2
        {
            get { return value2; }
            set
            {
                if (value2 != value)
                {
                    value2 = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Value3
        {
            get { return value3; }
            set
            {
                if (value3 != value)
                {
                    value3 = value;
                    base.IsDirty = true;
                }
            }
        }

        public string Value4
        {
            get { return value4; }
            set
            {
                if (value4 != value)
                {
                    value4 = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// The Color setter stores its value through here, so both routes raise the flag in the
        /// same way.
        /// </summary>
        public int ColorValue
        {
            get { return colorValue; }
            set
            {
                if (colorValue != value)
                {
                    colorValue = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// DateTime comparison includes the ticks, so even a one-tick difference counts as a
        /// change.
        /// </summary>
        public DateTime DateCreated
        {
            get { return dateCreated; }
            set
            {
                if (dateCreated != value)
                {
                    dateCreated = value;
                    base.IsDirty = true;
                }
            }
        }

        /// <summary>
        /// Nothing in this class updates the value on edit. It changes only when a caller assigns
        /// it.
        /// </summary>
        public DateTime LastUpdated
        {
            get { return lastUpdated; }
            set
            {
                if (lastUpdated != value)
                {
                    lastUpdated = value;
                    base.IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get { return dBRowVersion; }
            set
            {
                // For arrays, != compares references. Assigning a new array with the same bytes
                // marks the object dirty, while editing the current array's bytes in place does
                // not.
                if (dBRowVersion != value)
                {
                    dBRowVersion = value;
                    base.IsDirty = true;
                }
            }
        }

        #endregion

        /// <summary>
        /// Overrides only the getter and returns BaseEntity's flag unchanged. All writes, including
        /// item.IsDirty in Clone and CopyNew, still go to the base setter.
        /// </summary>
        public override bool IsDirty
        {
            get
            {
                bool baseIsDirty = base.IsDirty;

                return baseIsDirty;
            }
        }

        /// <summary>
        /// The display text is only the description. For example, description "Night" gives
        /// "Night".
        /// </summary>
        public override string ToString()
        {
            string text = string.Empty;

            // string.Format turns a null description into an empty string, so ToString never
            // returns null.
            text += string.Format("{0}", description);

            return text;
        }
    }
}
