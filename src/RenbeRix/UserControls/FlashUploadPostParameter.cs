namespace RenbeRix.UserControls
{
    /// <summary>
    /// Defines a parameter that will be posted to the upload page along with the file(s)
    /// </summary>
    public class FlashUploadPostParameter
    {
        #region Properties

        /// <summary>
        /// Key or name of the parameter
        /// </summary>
        public string Key { get; set; }

        /// <summary>
        /// Value of the parameter
        /// </summary>
        public string Value { get; set; }

        #endregion
    }
}
