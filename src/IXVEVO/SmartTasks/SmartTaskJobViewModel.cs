namespace IXVEVO.SmartTasks
{
    /// <summary>
    /// A Smart Task job as the app follows it.
    /// </summary>
    public class SmartTaskJobViewModel
    {
        public SmartTaskJobViewModel(SmartTaskJob job)
        {
            Id = job.Id;
            State = job.State;
        }

        public string Id { get; }

        public string State { get; set; }

        public override string ToString()
        {
            return $"job {Id} {State}";
        }
    }
}
