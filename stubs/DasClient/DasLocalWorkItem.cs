// Stand-in for the design automation local client library: a work item runs an activity with its
// arguments on a local engine and reports back through its On* members. Plain: there is no engine
// here, so a submitted item fails at once with a message saying so.
using System.Collections.Generic;

namespace DasClientLibrary
{
    public enum WorkItemStatus { Pending, Success, Failed }

    public enum WorkItemPriority { Low, Standard }

    public class ActivityArgument
    {
        public ActivityArgument(string name, string kind, string verb, string value)
        {
        }
    }

    public abstract class DasLocalWorkItem
    {
        public virtual WorkItemStatus Status { get; set; } = WorkItemStatus.Pending;
        public string ConversationId { get; set; }
        public WorkItemPriority Priority { get; set; }

        public virtual List<ActivityArgument> Arguments() => new List<ActivityArgument>();
        public virtual string ActivityId() => "";
        public virtual int Timeout() => 600;

        public virtual void OnComplete() { }
        public virtual void OnFailure(string res) { }
        public virtual void OnOutputFileReady(string res) { }
        public virtual void OnOutputJsonReady(string res) { }
        public virtual void OnPending(string res) { }
        public virtual void OnProgress(string res) { }
        public virtual void OnSuccess(string res) { }
    }

    // The local engine's queue; MaxParallelism is how many work items it may run at once (with no
    // engine here, none runs).
    public static class DasLocalClient
    {
        public static int MaxParallelism { get; set; } = 1;

        public static void Submit(DasLocalWorkItem item)
        {
            item.Status = WorkItemStatus.Failed;
            item.OnFailure("{\"conversationId\":\"" + item.ConversationId + "\",\"action\":\"Status\",\"data\":{\"status\":\"Failed\",\"reason\":\"no local engine\"}}");
            item.OnComplete();
        }
    }
}
