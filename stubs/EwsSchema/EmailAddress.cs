// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class EmailAddress
    {
        public string Address { get; set; }
        public string Name { get; set; }
        public string RoutingType { get; set; }
    }
}
