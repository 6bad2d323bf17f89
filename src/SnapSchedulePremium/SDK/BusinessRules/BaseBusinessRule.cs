using System;

using TORSATRA.Framework.SDK;

namespace TORSATRA.SnapSchedulePremium.SDK.BusinessRules
{
    /// <summary>
    /// The base BusinessRule
    /// </summary>
    public class BaseBusinessRule : IDisposable
    {
        #region Data...
        bool disposed;
        #endregion       

        /// <summary>
        /// Constructor
        /// </summary>
        public BaseBusinessRule() 
        {
        }

		#region AddNotes Helper...

		/// <summary>
		/// Add Notes
		/// </summary>
		protected string AddNote(string notes, string newNote)
		{
			// Throws on null notes, so callers pass an empty string for no notes yet; a blank line
			// separates a new entry from earlier text.
			if( notes.Length > 0 )
			{
				notes += Environment.NewLine;
			}

			// Each note is a timestamp line followed by the note text, both ending in a newline.
			notes += Formatter.FormatDateTime( DateTime.Now ) + Environment.NewLine;
			notes += newNote + Environment.NewLine;

			return notes;
		}

		#endregion
		
        #region IDisposable Members...

        /// <summary>
        /// Dispose Method
        /// </summary>
        public virtual void Dispose()
        {
            // Dispose of the object
            this.Dispose( true );

            // Suppresses finalization; this class declares no finalizer of its own.
            GC.SuppressFinalize( this );
        }

        #endregion

        #region Helper Methods...

        /// <summary>
        /// Dispose Method
        /// </summary>
        private void Dispose( bool disposing )
        {
            // See if we have already disposed of the object
            if( disposed )
            {
                return;
            }
        
            // Set before any cleanup so repeat Dispose calls return at once.
            disposed = true;
        }

        #endregion
    }
}
