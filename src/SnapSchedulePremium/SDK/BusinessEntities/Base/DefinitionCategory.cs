/*
 * Holds one category of lookup definitions: its key, category and category-type codes,
 * description, creation and update times, a row-version byte array and a list of child Definition
 * objects. Property setters mark the entity dirty only when a value actually changes, while the
 * constructors and both copy methods clear IsDirty after filling fields, so a newly built or
 * copied object starts clean. CategoryCode and CategoryTypeCode turn the stored strings into the
 * nested enums, and GetApplicability uses CategoryCode to report which optional attributes a
 * category uses. The Find methods search the children linearly, and Sort orders them by display
 * order, then description.
 */
using System;
using System.Collections.Generic;
using System.Reflection;

using TORSATRA.Framework.SDK;

using TORSATRA.SnapSchedulePremium.SDK.BusinessEntities;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessEntities.Base
{
    /// <summary>
    /// Entity for one definition category that owns its child definitions; change tracking rests on
    /// the IsDirty state inherited from BaseEntity.
    /// </summary>
    [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
    public class DefinitionCategory : BaseEntity
    {
        #region private attributes

        // key
        private int id;

        // other
        private string category = string.Empty;
        private string categoryType = string.Empty;
        private string description = string.Empty;
        /// <summary>
        /// Both timestamps start at the current local time, and the default constructor assigns
        /// them again.
        /// </summary>
        private DateTime dateCreated = DateTime.Now;
        private DateTime lastUpdated = DateTime.Now;

        // timestamp
        private byte[] dBRowVersion;

        // children
        private List<Definition> definitions;

        #endregion

        #region constructors

        /// <summary>
        /// Sets every field to an empty value and creates an empty child list, then calls
        /// SetDefaults; IsDirty is cleared last so the new object reports clean whatever that call
        /// assigned.
        /// </summary>
        public DefinitionCategory()
        {
            // key
            this.id = 0;

            // other
            this.category = string.Empty;
            this.categoryType = string.Empty;
            this.description = string.Empty;
            this.dateCreated = DateTime.Now;
            this.lastUpdated = DateTime.Now;

            // timestamp
            this.dBRowVersion = null;

            // children
            this.definitions = new List<Definition>();

            this.SetDefaults();

            this.IsDirty = false;
        }
		
        /// <summary>
        /// Chains to the default constructor so the child list exists, then writes the field
        /// directly, bypassing the ID setter, so no dirty mark is raised.
        /// </summary>
        public DefinitionCategory(int id)
            : this()
        {
            this.id = id;

            this.IsDirty = false;
        }

        /// <summary>
        /// Rebuilds a category from stored values by writing fields directly; values are kept
        /// exactly as passed, null included, and the child list stays empty from the chained
        /// constructor.
        /// </summary>
        public DefinitionCategory(
            int id, 
            string category, 
            string categoryType, 
            string description, 
            DateTime dateCreated, 
            DateTime lastUpdated, 
            byte[] dBRowVersion)
            : this()
        {
            // key
            this.id = id;

            // other
            this.category = category;
            this.categoryType = categoryType;
            this.description = description;
            this.dateCreated = dateCreated;
            this.lastUpdated = lastUpdated;

            // timestamp
            this.dBRowVersion = dBRowVersion;

            this.IsDirty = false;
        }

        #endregion

        #region public methods

        #region clone

        /// <summary>
        /// Copies the same ID and deep-copies each child through Definition.Clone; DBRowVersion is
        /// an array reference, so the copy shares the same array rather than its own bytes.
        /// </summary>
        public DefinitionCategory Clone()
        {
            // A fresh instance already has an empty list, so the Clear below has nothing to
            // remove.
            DefinitionCategory copy = new DefinitionCategory();

            // key
            copy.ID = this.id;

            // other
            copy.Category = this.category;
            copy.CategoryType = this.categoryType;
            copy.Description = this.description;
            copy.DateCreated = this.dateCreated;
            copy.LastUpdated = this.lastUpdated;

            // timestamp
            copy.DBRowVersion = this.dBRowVersion;

            // children
            copy.Definitions.Clear();
            foreach (Definition definition in this.Definitions)
            {
                copy.Definitions.Add(definition.Clone());
            }

            // The setters used above mark the copy dirty whenever a value differs from the
            // defaults, so the flag is reset here.
            copy.IsDirty = false;

            return copy;
        }

        /// <summary>
        /// Builds a copy with ID 0 and children made through Definition.CopyNew; every other field,
        /// the row-version reference included, is carried over.
        /// </summary>
        public DefinitionCategory CopyNew()
        {
            DefinitionCategory copy = new DefinitionCategory();

            // key
            copy.ID = 0;

            // other
            copy.Category = this.category;
            copy.CategoryType = this.categoryType;
            copy.Description = this.description;
            copy.DateCreated = this.dateCreated;
            copy.LastUpdated = this.lastUpdated;

            // timestamp
            copy.DBRowVersion = this.dBRowVersion;

            // children
            foreach (Definition definition in this.Definitions)
            {
                copy.Definitions.Add(definition.CopyNew());
            }

            copy.IsDirty = false;

            return copy;
        }

        #endregion

        #endregion

        //-------------------------------------------------------------------
        // public BO properties
        //-------------------------------------------------------------------

        #region public BO properties

        #region attributes

        public int ID
        {
            get
            {
                return this.id;
            }
            set
            {
                // Each setter follows this pattern: assigning the current value leaves IsDirty
                // untouched, and only a real change sets it.
                if (this.id != value)
                {
                    this.id = value;
                    this.IsDirty = true;
                }
            }
        }

        public string Category
        {
            get
            {
                return this.category;
            }
            set
            {
                // String comparison here is by value, so assigning an equal string does not mark
                // the entity dirty.
                if (this.category != value)
                {
                    this.category = value;
                    this.IsDirty = true;
                }
            }
        }

        public string CategoryType
        {
            get
            {
                return this.categoryType;
            }
            set
            {
                if (this.categoryType != value)
                {
                    this.categoryType = value;
                    this.IsDirty = true;
                }
            }
        }

        public string Description
        {
            get
            {
                return this.description;
            }
            set
            {
                if (this.description != value)
                {
                    this.description = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime DateCreated
        {
            get
            {
                return this.dateCreated;
            }
            set
            {
                if (this.dateCreated != value)
                {
                    this.dateCreated = value;
                    this.IsDirty = true;
                }
            }
        }

        public DateTime LastUpdated
        {
            get
            {
                return this.lastUpdated;
            }
            set
            {
                if (this.lastUpdated != value)
                {
                    this.lastUpdated = value;
                    this.IsDirty = true;
                }
            }
        }

        public byte[] DBRowVersion
        {
            get
            {
                return this.dBRowVersion;
            }
            set
            {
                // Arrays compare by reference, so a new array with identical bytes still counts as
                // a change and sets IsDirty.
                if (this.dBRowVersion != value)
                {
                    this.dBRowVersion = value;
                    this.IsDirty = true;
                }
            }
        }

        #endregion

        #region children

        /// <summary>
        /// Only the list reference is exposed; adding or removing children goes straight to the
        /// list and never passes through a setter on this object.
        /// </summary>
        public List<Definition> Definitions
        {
            get { return this.definitions; }
        }

        #endregion

        #endregion
		
        //-------------------------------------------------------------------
        // public overrides
        //-------------------------------------------------------------------

        #region public overrides

        #region IsDirty

        public override bool IsDirty
        {
            // Returns only the base flag, so edits to child definitions are not reflected in this
            // category's dirty state.
            get
            {
                bool isDirty = base.IsDirty;

                return isDirty;
            }
        }

        #endregion

        /// <summary>
        /// Returns the description alone; a description of "Night Shift" yields "Night Shift".
        /// </summary>
        public override string ToString()
        {
            string result = string.Empty;

            result += string.Format("{0}", this.description);

            return result;
        }

        #endregion

        #region public properties

        #region CategoryCode
    
        /// <summary>
        /// After the CheckEnum call, Enum.IsDefined with a string matches member names exactly and
        /// case-sensitively: "Skill" gives CategoryEnum.Skill, while "skill" or "3" is not a
        /// defined name and yields None.
        /// </summary>
        public CategoryEnum CategoryCode
        {
            get
            {
                CategoryEnum enumValue = CategoryEnum.None;

                ArgumentValidation.CheckEnum(typeof(CategoryEnum), this.Category);

                if (Enum.IsDefined(typeof(CategoryEnum), this.Category))
                {
                    enumValue = (CategoryEnum) Enum.Parse(typeof(CategoryEnum), this.Category);
                }

                return enumValue;
            }
        }

        #endregion

        #region CategoryTypeCode
    
        /// <summary>
        /// Maps the one-letter stored codes; any other value, null included, reaches the default
        /// branch, and if Fail returns, System is used.
        /// </summary>
        public CategoryTypeEnum CategoryTypeCode
        {
            get
            {
                switch (this.CategoryType)
                {
                    case "S":
                        return CategoryTypeEnum.System;

                    case "P":
                        return CategoryTypeEnum.PropertyChange;

                    case "U":
                        return CategoryTypeEnum.UserDefined;

                    default:
                        ArgumentValidation.Fail(string.Format("Unknown CategoryType [{0}]", this.CategoryType));
                        return CategoryTypeEnum.System;
                }
            }
        }
        #endregion

        #endregion

        //-------------------------------------------------------------------
        // public methods
        //-------------------------------------------------------------------

        #region methods

        #region FindDefinition

        public Definition FindDefinition(int definitionID)
        {
            // Returns the first child with a matching ID, or null when none matches or the list is
            // empty.
            foreach (Definition definition in definitions)
            {
                if (definition.ID == definitionID)
                {
                    return definition;
                }
            }

            return null;
        }

        /// <summary>
        /// Uses ordinal string equality, so case and whitespace must match exactly.
        /// </summary>
        public Definition FindDefinition(string shortDescription)
        {
            foreach (Definition definition in definitions)
            {
                if (definition.ShortDescription == shortDescription)
                {
                    return definition;
                }
            }

            return null;
        }

        public Definition FindDefinitionByValue1(string value1)
        {
            foreach (Definition definition in definitions)
            {
                if (definition.Value1 == value1)
                {
                    return definition;
                }
            }

            return null;
        }

        public Definition FindDefinitionByDescription(string description)
        {
            foreach (Definition definition in definitions)
            {
                if (definition.Description == description)
                {
                    return definition;
                }
            }

            return null;
        }

        #endregion

        #region GetApplicability

        /// <summary>
        /// All outputs start false, so categories that no case names leave every flag false.
        /// </summary>
        public void GetApplicability(
            out bool isPreference, 
            out bool isColor, 
            out bool isIcon, 
            out bool isValue1, 
            out bool isValue2,
            out bool isValue3,
            out bool isValue4)
        {
            isPreference = false;
            isColor = false;
            isIcon = false;
            isValue1 = false;
            isValue2 = false;
            isValue3 = false;
            isValue4 = false;

            // No case sets isIcon or isValue1 through isValue4, so those stay false for every
            // category; Position, for example, yields only preference and color as true.
            switch (this.CategoryCode)
            {
                case CategoryEnum.AssignmentReason:
                case CategoryEnum.Position:
                case CategoryEnum.PunchReason:
                    isPreference = true;
                    isColor = true;
                    break;

                case CategoryEnum.Skill:
                case CategoryEnum.ToDoType:
                case CategoryEnum.ShiftCategory:
                case CategoryEnum.TaskCategory:
                    isPreference = true;
                    break;

                case CategoryEnum.ListGridView:
                case CategoryEnum.ToDoStatus:
                case CategoryEnum.Team:
                case CategoryEnum.CommunicationType:
                case CategoryEnum.TokenReplacement:
                    // These categories break without setting anything, giving the same all-false
                    // result as categories not listed.
                    break;

            }
        }

        #endregion

        #region Sorting

        public void Sort()
        {
            // Sorts the child list in place with List.Sort, which does not keep the existing order
            // of items that compare equal.
            this.definitions.Sort(SortByDefinitionDisplayOrder);
        }

        /// <summary>
        /// Orders by DisplayOrder, breaking ties with a culture-aware comparison of Description;
        /// two children with order 1 and descriptions "B" and "A" end up with "A" first.
        /// </summary>
        private int SortByDefinitionDisplayOrder(Definition left, Definition right)
        {
            int result = left.DisplayOrder.CompareTo(right.DisplayOrder);
            if (result == 0)
            {
                result = left.Description.CompareTo(right.Description);
            }

            return result;
        }
        #endregion

        #endregion

        #region enums

        [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
        public enum CategoryEnum
        {
            /// <summary>
            /// Default result of CategoryCode when the stored Category string is not an exact
            /// member name.
            /// </summary>
            None,
            AssignmentReason,
            Position,
            Skill,
            ListGridView,
            ToDoType,
            ToDoStatus,
            ShiftCategory,
            TaskCategory,
            Team,
            PunchReason,
            ValueFormat,
            ComputedFunction,
            AggregateVariable,
            Gender,
            TemplateType,
            ExternalSourceType,
            SynchronizationEntityType,
            SynchronizationAction,
            CommunicationType,
            FilterType,
            EmailTemplate,
            EmployeeCustomFieldTitle,
            ShiftCustomFieldTitle,
            TaskCustomFieldTitle,
            LocationCustomFieldTitle,
            EmployeeCommunicationCustomFieldTitle,
            TokenReplacement,
        };

        [Obfuscation(ApplyToMembers = true, Exclude = true, StripAfterObfuscation = true)]
        public enum CategoryTypeEnum
        {
            /// <summary>
            /// CategoryTypeCode produces these from the stored codes "S", "P" and "U" respectively.
            /// </summary>
            System,
            PropertyChange,
            UserDefined
        };

        #endregion
    }
}
