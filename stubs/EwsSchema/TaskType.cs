// Stands in for the EWS schema proxy classes (Exchange Web Services types): written from the callers in src/RenbeRix/EWS/ only.
namespace EWS
{
    public class TaskType : ItemType
    {
        public System.DateTime CompleteDate { get; set; }
        public bool CompleteDateSpecified { get; set; }
        public System.DateTime DueDate { get; set; }
        public bool DueDateSpecified { get; set; }
        public bool IsComplete { get; set; }
        public bool IsCompleteSpecified { get; set; }
        public bool IsRecurring { get; set; }
        public bool IsRecurringSpecified { get; set; }
        public double PercentComplete { get; set; }
        public bool PercentCompleteSpecified { get; set; }
        public System.DateTime StartDate { get; set; }
        public bool StartDateSpecified { get; set; }
        public TaskStatusType Status { get; set; }
        public bool StatusSpecified { get; set; }
    }
}
