using System;
using BrataRen.Framework.Logger;

namespace BrataRen.Framework.Services
{
    public abstract class AbstractService
    {
        protected LogWriter logger;

        //
        //  @param 'i_logger' - null gives a writer named after the service's type.
        //
        protected AbstractService(LogWriter i_logger)
        {
            logger = i_logger ?? GGLogger.GetLogWriter(GetType(), false);
        }
    }

    //
    //  Life cycle run by GameServices: Awake on all services, then Start on all; Destroy on shutdown.
    //
    public interface IService
    {
        void Awake();
        void Start();
        void Destroy();
    }

    //
    //  Marks a field that GameServices fills with the created service assignable to the given type.
    //
    [AttributeUsage(AttributeTargets.Field)]
    public class ServiceDependencyAttribute : Attribute
    {
        public readonly Type ServiceType;

        public ServiceDependencyAttribute(Type i_serviceType)
        {
            ServiceType = i_serviceType;
        }
    }
}
