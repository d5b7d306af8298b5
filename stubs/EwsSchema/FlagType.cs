// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
using System;
namespace EWS
{
    public class FlagType
    {
        public DateTime CompleteDate { get; set; }
        public bool CompleteDateSpecified { get; set; }
        public DateTime DueDate { get; set; }
        public bool DueDateSpecified { get; set; }
        public FlagStatusType FlagStatus { get; set; }
        public DateTime StartDate { get; set; }
        public bool StartDateSpecified { get; set; }
    }
}
