/*
 * Holds one contact's name, job, phone, email, web, birth date and home and business address
 * fields as public strings, plus an LDAP-hiding flag and a favorite rating.
 */
namespace EvbeDex.ZallaLio.MailStore
{
  public class Contact
  {
    public bool HideFromLdap;
    /// <summary>
    /// Every string field starts empty rather than null when a contact is created.
    /// </summary>
    public string id = "";
    public string fullName = "";
    public string jobTitle = "";
    public string company = "";
    public string busPhone = "";
    public string homePhone = "";
    public string mobilePhone = "";
    public string email = "";
    public string im = "";
    public string webPage = "";
    public string birthDate = "";
    public string homeCountry = "";
    public string homeState = "";
    public string homeCity = "";
    public string homeStreet = "";
    public string homeZip = "";
    public string busCountry = "";
    public string busState = "";
    public string busCity = "";
    public string busStreet = "";
    public string busZip = "";
    /// <summary>
    /// Starts at -1 rather than the int default of 0.
    /// </summary>
    public int favoriteRating = -1;
    public Contact() { }
  }
}
