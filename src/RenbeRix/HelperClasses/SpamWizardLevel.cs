using System.Web;

namespace RenbeRix.HelperClasses 
{
    /// <summary>
    /// What level of spam scrubbing is being done
    /// </summary>
    public enum SpamWizardLevel
    { 
        /// <summary>
        /// Leave as is
        /// </summary>
        DoNotChange = 0,
        /// <summary>
        /// Low
        /// </summary>
        Low = 1,
        /// <summary>
        /// Med
        /// </summary>
        Med = 2,
        /// <summary>
        /// High
        /// </summary>
        High = 3,
        ///<summary>
        /// Disabled
        /// </summary>
        None = 4
    }
}
