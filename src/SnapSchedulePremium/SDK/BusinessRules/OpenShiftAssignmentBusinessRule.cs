/*
 * Checks an open shift assignment and the employee bids placed on it, and turns each result into
 * long or short localized text. Validate with only an assignment checks that a position is set.
 * Validate with a bid runs its checks in a fixed order and stops at the first failure.
 * GetValidationList gives the bid failure codes without OK. The class keeps no fields of its own,
 * so each call depends only on its arguments.
 */
namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    using System.Collections.Generic;
    using TORSATRA.Framework.SDK;
    using TORSATRA.Framework.SDK.Localization;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;
    using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.ShiftInfo;

    public class OpenShiftAssignmentBusinessRule : BaseBusinessRule
    {
        /// <summary>
        /// Result of checking an assignment on its own; OK is the only passing value.
        /// </summary>
        public enum Validation
        {
            OK,
            PositionNotSpecified
        }

        /// <summary>
        /// A position ID of 0 counts as no position, so an assignment whose Position.ID is 0 gives
        /// PositionNotSpecified.
        /// </summary>
        public Validation Validate( OpenShiftAssignment openShiftAssignment )
        {
            if( openShiftAssignment.Position.ID == 0 )
            {
                return Validation.PositionNotSpecified;
            }

            return Validation.OK;
        }

        /// <summary>
        /// Long text for an assignment result. The default branch is reached only by a value
        /// outside the enum, such as a cast integer; if UnexpectedEnum returns, the fixed
        /// unlocalized text is used.
        /// </summary>
        public string ValidationToString( Validation validation )
        {
            string description = string.Empty;

            switch( validation )
            {
                case Validation.PositionNotSpecified:
                description = Localizer.Localize( "No position was specified for this open shift assignment." );
                break;

                case Validation.OK:
                description = Localizer.Localize( "OK" );
                break;

                default:
                ArgumentValidation.UnexpectedEnum( typeof( Validation ), validation );
                description = "Internal logic error.";
                break;
            }

            return description;
        }

        /// <summary>
        /// Short text for the same results, with the same fallback for values outside the enum.
        /// </summary>
        public string ValidationToShortString( Validation validation )
        {
            string shortdescription = string.Empty;

            switch( validation )
            {
                case Validation.PositionNotSpecified:
                shortdescription = Localizer.Localize( "No position specified" );
                break;

                case Validation.OK:
                shortdescription = Localizer.Localize( "OK" );
                break;

                default:
                ArgumentValidation.UnexpectedEnum( typeof( Validation ), validation );
                shortdescription = "Internal logic error.";
                break;
            }

            return shortdescription;
        }

        /// <summary>
        /// One failure code per check in the bid Validate, listed in the order those checks run.
        /// </summary>
        public enum BidValidation
        {
            OK,
            EmployeeNotMatchPosition,
            EmployeeNotPosessSkill,
            EmployeeNotAuthorizedReason,
            EmployeeDuplicated
        }

        /// <summary>
        /// The first failing check decides the result, so a bid that fails both the position and
        /// the skill check reports only EmployeeNotMatchPosition. A skill or reason ID of 0 means
        /// the assignment asks for none, and that check is skipped.
        /// </summary>
        public BidValidation Validate( OpenShiftAssignment openShiftAssignment, OpenShiftAssignmentBid openShiftAssignmentBid )
        {
            if( openShiftAssignmentBid.Employee.Position.ID != openShiftAssignment.Position.ID )
            {
                return BidValidation.EmployeeNotMatchPosition;
            }

            if( openShiftAssignment.Skill.ID != 0 && !openShiftAssignmentBid.Employee.PosessSkill( openShiftAssignment.Skill.ID ) )
            {
                return BidValidation.EmployeeNotPosessSkill;
            }

            if( openShiftAssignment.AssignmentReason.ID != 0 && !openShiftAssignmentBid.Employee.IsAssignmentReasonAllowed( openShiftAssignment.AssignmentReason.ID ) )
            {
                return BidValidation.EmployeeNotAuthorizedReason;
            }

            // Bids marked for deletion are ignored, and so is the bid under test, compared with
            // !=. For example, if bids A and B are both for employee 5, validating B finds A and
            // returns EmployeeDuplicated. If one of the two is marked for deletion, the check
            // passes.
            foreach( OpenShiftAssignmentBid each in openShiftAssignment.OpenShiftAssignmentBids )
            {
                if( each.MarkedForDeletion )
                {
                    continue;
                }

                if( each != openShiftAssignmentBid )
                {
                    if( each.Employee.ID == openShiftAssignmentBid.Employee.ID )
                    {
                        return BidValidation.EmployeeDuplicated;
                    }
                }
            }

            return BidValidation.OK;
        }

        public string ValidationToShortString( BidValidation validation )
        {
            string shortdescription = string.Empty;

            switch( validation )
            {
                case BidValidation.EmployeeNotMatchPosition:
                shortdescription = Localizer.Localize( "Not matching position" );
                break;

                case BidValidation.EmployeeNotPosessSkill:
                shortdescription = Localizer.Localize( "Not posess skill" );
                break;

                case BidValidation.EmployeeNotAuthorizedReason:
                shortdescription = Localizer.Localize( "Not authorized reason" );
                break;

                case BidValidation.EmployeeDuplicated:
                shortdescription = Localizer.Localize( "Duplicate employee" );
                break;

                case BidValidation.OK:
                shortdescription = Localizer.Localize( "OK" );
                break;

                default:
                ArgumentValidation.UnexpectedEnum( typeof( BidValidation ), validation );
                shortdescription = "Internal logic error.";
                break;
            }

            return shortdescription;
        }

        /// <summary>
        /// The four failure codes in check order, without OK; a new list is built on each call, so
        /// callers can change it.
        /// </summary>
        public List<BidValidation> GetValidationList()
        {
            List<BidValidation> validations = new List<BidValidation>();

            validations.Add( BidValidation.EmployeeNotMatchPosition );
            validations.Add( BidValidation.EmployeeNotPosessSkill );
            validations.Add( BidValidation.EmployeeNotAuthorizedReason );
            validations.Add( BidValidation.EmployeeDuplicated );

            return validations;
        }
    }
}
