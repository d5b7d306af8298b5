using System;

namespace ZallaLio.Config.GettingStarted
{
    /// <summary>
    /// The state of one "getting started" checklist (found by its ListName): a done flag per
    /// question, in the order the page lists its items, whether the whole list is completed (or
    /// dismissed), and whether it was ever shown.
    /// </summary>
    [Serializable]
    public class GettingStartedStatus
    {
        /// <summary>
        /// Room for every item a checklist page lists; the pages read QuestionStatus by item index.
        /// </summary>
        public const int MaxQuestions = 20;

        public string ListName;
        public bool Completed;
        public bool WasShownAtLeastOnce;
        public bool[] QuestionStatus = new bool[MaxQuestions];

        public GettingStartedStatus()
        {
        }

        public GettingStartedStatus(string listName)
        {
            ListName = listName;
        }
    }
}
