namespace EvbeDex.ZallaLio.MailStore.GeoIP
{
    /// <summary>
    /// The country.
    /// </summary>
    public class Country
    {
        /// <summary>
        /// The code.
        /// </summary>
        private string code;

        /// <summary>
        /// The name.
        /// </summary>
        private string name;

        /// <summary>
        /// Initializes a new instance of the <see cref="Country"/> class.
        /// </summary>
        /// <param name="code">
        /// The code.
        /// </param>
        /// <param name="name">
        /// The name.
        /// </param>
        public Country(string code, string name)
        {
            // Code and name are kept as given and cannot change after construction.
            this.code = code;
            this.name = name;
        }

        /// <summary>
        ///     Gets Code.
        /// </summary>
        public string getCode()
        {
            return this.code;
        }

        /// <summary>
        ///     Gets Name.
        /// </summary>
        public string getName()
        {
            return this.name;
        }
    }
}
