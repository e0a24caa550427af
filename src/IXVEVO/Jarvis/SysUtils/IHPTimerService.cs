namespace IXVEVO.Jarvis.SysUtils
{
    /// <summary>
    /// Owns timer activities; an activity that completes removes itself.
    /// </summary>
    public interface IHPTimerService
    {
        void RemoveActivity(IHPTimerActivity activity);
    }
}
