/*
 * Forwards each tracked event unchanged to AnalyticsBackend.Send. The service passes no logger, so
 * it logs under its own type name.
 */
using System.Collections.Generic;

namespace BrataRen.Framework.Services.Analytics
{
    public interface IAnalyticsService
    {
        void TrackEvent(string i_type, Dictionary<string, string> i_parameters);
    }

    public class AnalyticsService : AbstractService, IAnalyticsService
    {
        public AnalyticsService() : base(null) {}

        public void TrackEvent(string i_type, Dictionary<string, string> i_parameters)
        {
            AnalyticsBackend.Send(i_type, i_parameters);
        }
    }
}
